/*
 * Loads the skin list from the skinFile asset's JSON on Awake and serves definitions by list
 * position. Applying a skin paints a cube's first eight child Strips with the SkinPack colours in
 * turn and starts them. CreateGradient tints the background mesh with the skin's colours, or with
 * the locked colours when the skin is still locked. An editor-only path parses comma-separated
 * text assets into definitions and writes them to a JSON file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SkinManager : MonoBehaviour {

    /// <summary>
    /// Replaced wholesale by loadSkins; list position is the skin index that PlayerData's arrays
    /// use.
    /// </summary>
    private SkinContainer skinContainer = new SkinContainer();

    public Color lockedStartColour = Color.red;
    public Color lockedEndColour = Color.blue;

    public GameObject UIText;
    public int CurrentColour = 0;

    public GameObject Background;
    public TextAsset[] SkinFiles;

    private string saveFilepath;
    public TextAsset skinFile;

    public bool EditorMode = false;

    // Storage container class to hold the skin definitions.
    [Serializable]
    public class SkinContainer {
        public List<SkinDefinition.SkinData> skinDefinitions = new List<SkinDefinition.SkinData>();
    }

    void Awake()
    {
        // Used only by saveSkins; loading reads the skinFile asset instead.
        saveFilepath = "Assets/Skins/SkinData.json";
        // A missing asset is only logged here, and loadSkins still runs afterwards.
        if (skinFile == null)
        {
            Debug.LogError("Skin File is required, but missing!");
        }
        loadSkins();
    }

    /// <summary>
    /// Appends the parsed text assets to whatever list is currently loaded, then writes the
    /// combined list.
    /// </summary>
    private void generateDefinitionsFromUIArray() {
        initializeSkins();
        saveSkins();
    }

    // Return all skin definitions in the ui
    public List<SkinDefinition.SkinData> getAllSkinDefinitions() {
        // Returns the live list rather than a copy, so changes made by callers affect every user.
        return skinContainer.skinDefinitions;
    }

    public void setSkinById(int skinId, SkinDefinition.SkinData newDefinition) {
        skinContainer.skinDefinitions[skinId] = newDefinition;
    }

    /// <summary>
    /// An out-of-range id is logged and replaced with skin 0.
    /// </summary>
    public SkinDefinition.SkinData getSkinById(int skinId) {
        if (skinId < 0 || skinId >= skinContainer.skinDefinitions.Count) {
            Debug.LogError("SkinManager::getSkinById skin Id was out of range: " + skinId);
            skinId = 0;
        }
        return skinContainer.skinDefinitions[skinId];
    }

    // Save skin data as JSON to file.
    public void saveSkins() {
        // Renumbers skinId to match list position before writing.
        for (int i = 0; i < skinContainer.skinDefinitions.Count; i++) {
            skinContainer.skinDefinitions[i].skinId = i;
        }
        string saveData = JsonUtility.ToJson(skinContainer);
        File.WriteAllText(saveFilepath, saveData);
    }

    // Load the skin data from JSON format in the save file.
    public void loadSkins() {
        string allText = skinFile.ToString();
        skinContainer = JsonUtility.FromJson<SkinContainer>(allText);

    }

    public void applySkinToCube(GameObject cube, int skinId) {
		// The modulo wraps an id into range: with 5 skins, id 7 becomes 2. A negative id stays
		// negative and takes getSkinById's fallback to skin 0.
		SkinDefinition.SkinData skinData = getSkinById(skinId % skinContainer.skinDefinitions.Count);
		applySkinToCube (cube, skinData);
    }

	public void applySkinToStrip(Strip strip, SkinDefinition.SkinData skinData, int LayerToUse, Strip.STRIP_TYPE stripType) {
		// Only platform strips take the skin's colour settings; every strip is started and
		// enabled.
		if (stripType == Strip.STRIP_TYPE.PLATFORM) {
			strip.OriginalColour = skinData.SkinPack [LayerToUse];
			strip.HueIncrease = skinData.baseColourRange;
			strip.Range = skinData.colourShimmerRange;
			strip.Speed = skinData.shimmerSpeed;
		}
        strip.StartupStrip();
        strip.enabled = true;
    }

	public void applySkinToCube(GameObject cube, SkinDefinition.SkinData skinData) {
		int whichColour = 0;

		// Needs at least eight child Strips and a non-empty SkinPack. The colour index cycles, so
		// 3 colours give 0,1,2,0,1,2,0,1.
		for (int x = 0; x < 8; x++) {
			applySkinToStrip (cube.transform.GetChild (x).gameObject.GetComponent<Strip> (), skinData, whichColour, Strip.STRIP_TYPE.PLATFORM);

			if (whichColour < skinData.SkinPack.Length - 1) {
				whichColour++;
			} else {
				whichColour = 0;
			}
		}
    }

    public void doUpdate(GameObject cube, bool doUpdate) {
        for (int x = 0; x < 8; x++) {
            // Sets the update flag on the same eight strips that applySkinToCube paints.
            cube.transform.GetChild(x).gameObject.GetComponent<Strip>().doUpdate = doUpdate;
        }
    }

    public void CreateGradient(int ID) {
        SkinDefinition.SkinData skinData = getSkinById(ID);
        
        // Needs a GameManager on the same object unless in editor mode.
        if (EditorMode || GetComponent<GameManager>().playerData.isSkinUnlocked(ID)) {
            // Writes to the shared mesh, so every renderer using it changes. Only the first four
            // vertex colours are set; the rest stay at the default colour.
            Mesh mesh = Background.GetComponent<MeshFilter>().sharedMesh;
            Color[] colors = new Color[mesh.vertices.Length];

            colors[0] = skinData.startColour;
            colors[1] = skinData.endColour;
            colors[2] = skinData.startColour;
            colors[3] = skinData.endColour;

            mesh.colors = colors;
        } else {
            Mesh mesh = Background.GetComponent<MeshFilter>().sharedMesh;
            Color[] colors = new Color[mesh.vertices.Length];

            colors[0] = lockedStartColour;
            colors[1] = lockedEndColour;
            colors[2] = lockedStartColour;
            colors[3] = lockedEndColour;

            mesh.colors = colors;
        }
    }

    // Update is called once per frame
    void Update() {
    }

    // EDITOR ONLY - Create the initial Skin files from the hard coded data.
    private void initializeSkins() {
        // Each asset is read by comma position: 0 name, 1 description, 2 random order (1 means
        // true), 4 cost, 5 to 10 floats, 16 and 17 the start and end colours, and 18 onward the
        // SkinPack. Fields 3 and 11 to 15 are not read.
        for (int i = 0; i < SkinFiles.Length; i++) {
            try {
                SkinDefinition.SkinData skinData = new SkinDefinition.SkinData();

                skinData.skinId = i;

                string[] allText = SkinFiles[i].text.Split(',');
                for (int x = 0; x < allText.Length; x++) {
                    allText[x] = allText[x].Trim();
                }

                skinData.Name = allText[0];
                skinData.Description = allText[1];

                skinData.randomColourOrder = (int.Parse(allText[2]) == 1);
                skinData.Cost = int.Parse(allText[4]);
                skinData.baseColourRange = float.Parse(allText[5]);
                skinData.colourShimmerRange = float.Parse(allText[6]);
                skinData.border = float.Parse(allText[7]);
                skinData.cameraEffect = float.Parse(allText[8]);
                skinData.backgroundEffect = float.Parse(allText[9]);
                skinData.shimmerSpeed = float.Parse(allText[10]);

                // Fewer than 18 fields make the array size negative; the exception is caught and
                // that skin is skipped.
                skinData.SkinPack = new Color[allText.Length - 18];

                for (int x = 18; x < allText.Length; x++) {
                    Color tempColour;
                    // A string that fails to parse leaves the colour at its default without an
                    // error.
                    ColorUtility.TryParseHtmlString(allText[x], out tempColour);
                    skinData.SkinPack[(x - 18)] = tempColour;
                }

                Color skinStartColour;
                Color skinEndColour;
                ColorUtility.TryParseHtmlString(allText[16], out skinStartColour);
                ColorUtility.TryParseHtmlString(allText[17], out skinEndColour);

                skinData.startColour = skinStartColour;
                skinData.endColour = skinEndColour;

                skinContainer.skinDefinitions.Add(skinData);
            } catch (Exception e) {
				Debug.LogError ("error loading skin: " + i);
                Debug.LogError(e);
            }
        }
    }
}
