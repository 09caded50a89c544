/*
 * Runs the falling-strip game loop: it picks lanes, spawns platforms and traps below the player,
 * raises them each frame, and settles whether the player catches a platform or hits a trap. Start
 * fetches tuning values from a server, with built-in odds as a fallback. resetGame must run before
 * spawning, since it builds the trap pool and the 16 reusable platform strips. Update counts down
 * SpawnTimer and calls SpawnStrip, which asks getPlatformsToSpawn what to place and creates each
 * piece with SpawnIndividualStrip. StripsSpawned is the shared list that Update walks to move,
 * shrink, recycle and resolve strips, while GameManager state is read and written throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StripSpawner : MonoBehaviour
{
    public GameObject SpawnableStripPrefab;
    public GameObject SpawnableTrapStrip;

    public GameObject CutoutEffect;

    public bool RespawnStrips = false;
    public float AdjustedTimer = 0;
    public float SpawnTimer = 0;
    private float SpeedModifier = 0;
	/// <summary>
	/// Speed recorded by ResetSpawningElements; after a continue, Update climbs back toward it at
	/// the fast rate of 1.6 per second.
	/// </summary>
	private float SpeedModifierAtContinue = NORMAL_SPEED_MODIFIER;
    /// <summary>
    /// Indexed by lane 0–3, the same numbers stored in Strip.Position.
    /// </summary>
    public GameObject[] SpawnPlanes = new GameObject[4];
    public ParticleSystem[] m_PlaneParticle = new ParticleSystem[4];

    public Color DeactivatedColor;

    public AudioClip[] ChargeAudio;
    public AudioClip[] AdditionalLayerSound;
    public AudioClip m_PlatformClick;

    /// <summary>
    /// Plane fade state read by Update: 1 fades the lane planes in to alpha 0.4, 2 fades them out
    /// to 0, and 0 means the fade is done and the per-frame fade to 0.15 runs. At -1 neither the
    /// reset fade nor that per-frame fade runs until ResetPlatforms is called.
    /// </summary>
    private int ResetPlanes = -1;
    public GameObject[] Guides;
    public GameObject lastActivatedGuide;
    /// <summary>
    /// Lane 0–3 the player sits in, or -1 for the middle; compared against each strip's Position.
    /// </summary>
    public int currentPlayerLocation;
    public float FadeTimer = 0.8f;
    public float BaseTransparency = 1;

    /// <summary>
    /// Seconds between spawns and base rise speeds; the guides values spawn slower and move slower
    /// for the tutorial mode.
    /// </summary>
    private static readonly float NORMAL_SPAWN_TIMER = 2.50f;
    private static readonly float GUIDES_SPAWN_TIMER = 3.50f;
    private static readonly float NORMAL_SPEED_MODIFIER = 18.0f;
    private static readonly float GUIDES_SPEED_MODIFIER = 12.0f;

    /// <summary>
    /// One spawnOdds entry: k is the weight added per acquired layer and v is the layer count at
    /// which the entry starts to count. It is serializable so JsonUtility can fill it from the
    /// server data.
    /// </summary>
    [Serializable]
    private class KeyValue
    {
        public float k;
        public float v;

        public KeyValue(float k, float v)
        {
            this.k = k;
            this.v = v;
        }
    }

    public float TOP_SPEED = 60.0f;
    /// <summary>
    /// Percent chance that a spawn tick actually spawns; SpawnStrip spawns when a roll of 1–100 is
    /// at most this value.
    /// </summary>
    public float MinPercent = 60.0f;

    /// <summary>
    /// Difficulty tuning, replaced wholesale when the server JSON parses. In spawnOdds, the entry's
    /// position is its meaning: indices 0–3 are one to four traps, 4 is the middle trap and 5 is a
    /// platform.
    /// </summary>
    private class SpawnerValues
    {
        public float initialSpeedModifier = 22.0f;
        public float increaseSpeed = 0.11f;
        public float maxSpeed = 60.0f;

        public float decreaseSpawnTimer = 0.018f;
        public float minSpawnTimer = 0.82f;

        public List<KeyValue> spawnOdds = new List<KeyValue>();
    }

    /// <summary>
    /// One spawn tick's decision: whether a platform goes out and where, and the list of trap
    /// locations, with -1 meaning the middle.
    /// </summary>
    private class SpawnAction
    {
        public bool spawnMiddleTrap;
        public bool spawnPlatform;
        public int locationToSpawnPlatform = -1;
        public List<int> trapsToSpawn = new List<int>();
        private List<int> validTrapsToSpawn = new List<int>();

        public SpawnAction(int locationToSpawnPlatform)
        {
            this.updateValidTrapsToSpawn(locationToSpawnPlatform);
        }

        public void updateValidTrapsToSpawn(int locationToSpawnPlatform)
        {
            this.trapsToSpawn.Clear();
            this.validTrapsToSpawn.Clear();
            // Passing -1 means no platform lane, so all four lanes stay free for traps.
            this.spawnPlatform = locationToSpawnPlatform != -1;
            this.locationToSpawnPlatform = locationToSpawnPlatform;

            // Every location except the platform one can hold a trap.
            for (int location = 0; location <= 3; location++)
            {
                if (location == locationToSpawnPlatform)
                {
                    continue;
                }
                this.validTrapsToSpawn.Add(location);
            }

            // Shuffle the valid trap locations.
            this.validTrapsToSpawn.Sort((x, y) => UnityEngine.Random.value > 0.5f ? 1 : -1);
        }

        /// <summary>
        /// Appends the first howManyTraps shuffled lanes, capped by how many are free: 3 when a
        /// platform lane is reserved, 4 otherwise. Zero adds nothing.
        /// </summary>
        public void addTraps(int howManyTraps)
        {
            for (int i = 0; i < howManyTraps && i < this.validTrapsToSpawn.Count; i++)
            {
                this.trapsToSpawn.Add(this.validTrapsToSpawn[i]);
            }
        }
    }

    private SpawnerValues spawnerValues = new SpawnerValues();

    public List<GameObject> cachedStrips = new List<GameObject>();

    public List<GameObject> StripsSpawned = new List<GameObject>();
    /// <summary>
    /// Indexes into spawnOdds, matching the order of the fallback odds in Start.
    /// </summary>
    private int IDX_SPAWN_TRAP_1 = 0;
    private int IDX_SPAWN_TRAP_2 = 1;
    private int IDX_SPAWN_TRAP_3 = 2;
    private int IDX_SPAWN_TRAP_4 = 3;
    private int IDX_SPAWN_TRAP_MIDDLE = 4;
    private int IDX_SPAWN_PLATFORM = 5;

    /// <summary>
    /// Next cached strip used when skin colours go in order; it starts at 1 because the player's
    /// own strip took skin index 0.
    /// </summary>
    private int nextLayerToSpawn = 1;
    private GameObjectPool trapPool = new GameObjectPool();

    /// <summary>
    /// spawnChances is a list of indexes.
    /// </summary>
    /// <param name="spawnChances"></param>
    /// <param name="maxRollRangeIdx"></param>
    /// <returns></returns>
    private int getSpawnIdx(List<int> spawnChances, int maxRollRangeIdx)
    {
        // The integer Random.Range excludes its upper bound, so only slots 0 to maxRollRangeIdx-1
        // can be picked. An empty list cannot be indexed.
        int idx = UnityEngine.Random.Range(0, maxRollRangeIdx);
        return spawnChances[idx];
    }

    private SpawnAction lastSpawnAction;

    /// <summary>
    /// Builds a weighted table with one slot per unit of weight and then rolls in it. Example with
    /// the fallback odds at 0 layers: entry 0 gives 1*(0+10)=10 slots, entries 1–4 give negative
    /// weights clamped to 0, and entry 5 gives 8*(0+20)=160 slots. A roll over 170 slots then
    /// yields a platform with probability 160/170 and a single trap with probability 10/170.
    /// </summary>
    private SpawnAction getPlatformsToSpawn(float numPlatformsSpawned, int decidedPlatformSpawnLocation)
    {
        // Find out the maximum range of odds of spawning any strip.
        int numTrapsMax = 0;

        // List of indexes representing platforms or traps odds.
        List<int> spawnChances = new List<int>();

        // Calculate spawn chances depending on score.
        int idx = 0;
        foreach (KeyValue keyValue in spawnerValues.spawnOdds)
        {
            // The cast truncates, so 1.5*(21-20)=1.5 gives one slot.
            int adjustedScoreOdds = (int)Mathf.Max(0, keyValue.k * (numPlatformsSpawned - keyValue.v));
            for (int j = 0; j < adjustedScoreOdds; j++)
            {
                spawnChances.Add(idx);
            }
            // This is a trap, add it to the traps list.
            if (idx < IDX_SPAWN_TRAP_MIDDLE)
            {
                // Trap entries come first, so after the loop this counts every trap slot, and
                // rolls below it always land on indices 0–3. At 30 layers with the fallback odds
                // it is 40+15=55.
                numTrapsMax = spawnChances.Count;
            }
            idx++;
        }

        // Prepare our spawnAction, setting the location for the platform
        SpawnAction spawnAction = new SpawnAction(decidedPlatformSpawnLocation);

        // Calculate if we should proceed with spawning anything based on luck.
        int sizeSpawnChances = spawnChances.Count;
        int spawnIdx = this.getSpawnIdx(spawnChances, sizeSpawnChances);

        // For the middle trap, a second roll among trap slots yields 0–3, and that many lane
        // traps, not plus one, join the middle one. The platform lane stays excluded from those
        // traps.
        if (spawnIdx == IDX_SPAWN_TRAP_MIDDLE)
        {
            // Only this, the middle trap.
            int trap = this.getSpawnIdx(spawnChances, numTrapsMax);
            spawnAction.addTraps(trap);
            spawnAction.trapsToSpawn.Add(-1);
            spawnAction.spawnMiddleTrap = true;
        }
        else if (spawnIdx == IDX_SPAWN_PLATFORM)
        {
            spawnAction.spawnPlatform = true;
            spawnAction.locationToSpawnPlatform = decidedPlatformSpawnLocation;

            // Let's consider any additional trap.
            int extraTrap = this.getSpawnIdx(spawnChances, sizeSpawnChances);
            if (extraTrap < IDX_SPAWN_TRAP_4)
            {
                spawnAction.addTraps(extraTrap + 1);
            }
        }
        else
        {
            // This is a trap
            spawnAction.spawnPlatform = false;
            // Trap index 0–3 asks for 1–4 traps, but only three lanes are free. Index 3 therefore
            // adds three, and the line below fills the reserved lane, so all four lanes hold
            // traps.
            spawnAction.addTraps(spawnIdx + 1);

            // If this last trap, we can repeat decidedPlatformSpawnLocation
            if (spawnIdx == IDX_SPAWN_TRAP_4)
            {
                // In this case, repeat the same location.
                spawnAction.trapsToSpawn.Add(spawnAction.locationToSpawnPlatform);
            }
        }

        return spawnAction;
    }

    private float cameraViewHeight;

    /// <summary>
    /// Unity runs this as a coroutine and resumes it when the download finishes. Until then
    /// spawnOdds is empty and getPlatformsToSpawn has nothing to roll from.
    /// </summary>
    private IEnumerator Start()
    {
        // Orthographic size is half the view height; Update drops strips whose y passes this
        // value.
        this.cameraViewHeight = GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize * 2f;

        // Json with adjusted values from the server
        WWW spawnerWww = new WWW("http://game-data.example/game_data/elev8/spawner.json?r=" + System.DateTime.Now.ToFileTime());
        yield return spawnerWww;

        bool loadedJson = false;
        // The JSON is used only when the request reports no error and parsing does not throw;
        // otherwise the fallback odds are added below.
        if (string.IsNullOrEmpty(spawnerWww.error))
        {
            try
            {
                this.spawnerValues = JsonUtility.FromJson<SpawnerValues>(spawnerWww.text);
                loadedJson = true;
            }
            catch (Exception)
            {
                loadedJson = false;
            }
        }

        if (!loadedJson)
        {
            // Weights and start layers for indices 0–5 in order; negative v values make single
            // traps and platforms possible from layer 0.
            spawnerValues.spawnOdds.Add(new KeyValue(1.0f, -10.00f));
            spawnerValues.spawnOdds.Add(new KeyValue(1.5f, 20.0f));
            spawnerValues.spawnOdds.Add(new KeyValue(2.0f, 30.0f));
            spawnerValues.spawnOdds.Add(new KeyValue(2.5f, 100.0f));
            spawnerValues.spawnOdds.Add(new KeyValue(1.5f, 40.0f));
            spawnerValues.spawnOdds.Add(new KeyValue(8.0f, -20.0f));
        }
    }

    /// <summary>
    /// Rebuilds reusable objects for a new run: 10 pooled traps under this object's parent and 16
    /// inactive platform strips. Strip i gets skin index i % SkinPack.Length, so a pack of 5 gives
    /// 0,1,2,3,4,0,… Old cached strips are destroyed and both random-index lists restart with all
    /// 16 available.
    /// </summary>
    public void resetGame(SkinDefinition.SkinData skinData)
    {
        // Clean any traps previously used.
        this.trapPool.destroyPool();
        // Create traps for all inner strips (traps in platforms will be cloned)
        this.trapPool.createPool(10, SpawnableTrapStrip, gameObject.transform.parent);

        foreach (GameObject go in this.cachedStrips)
        {
            Destroy(go);
        }
        cachedStrips.Clear();
        randomStripsAvailable.Clear();
        randomStripsInUse.Clear();

        nextLayerToSpawn = 1;
        // Create all the game objects.
        for (int i = 0; i < 16; i++)
        {
            GameObject cachedStrip = Instantiate(this.SpawnableStripPrefab, transform.position, transform.rotation);
            cachedStrip.SetActive(false);
            SkinManager skinManager = this.GetComponent<SkinManager>();
            skinManager.applySkinToStrip(cachedStrip.GetComponent<Strip>(), skinData, i % skinData.SkinPack.Length, Strip.STRIP_TYPE.PLATFORM);
            cachedStrips.Add(cachedStrip);
            this.randomStripsAvailable.Add(i);
        }
    }

    private List<int> randomStripsAvailable = new List<int>();
    private List<int> randomStripsInUse = new List<int>();

    /// <summary>
    /// Picks a random unused cached index and moves it from available to in use, so each strip is
    /// handed out at most once until putBackAvailableRandomStrips runs. With all 16 in use the
    /// available list is empty.
    /// </summary>
    private int getAvailableRandomStripIdx()
    {
        int idxRandomStripsAvailable = UnityEngine.Random.Range(0, this.randomStripsAvailable.Count);
        int stripIdx = this.randomStripsAvailable[idxRandomStripsAvailable];
        this.randomStripsInUse.Add(stripIdx);
        this.randomStripsAvailable.Remove(stripIdx);
        return stripIdx;
    }

    public void putBackAvailableRandomStrips()
    {
        foreach (int stripIdx in this.randomStripsInUse)
        {
            this.randomStripsAvailable.Add(stripIdx);
        }
        this.randomStripsInUse.Clear();
    }

    /// <summary>
    /// Returns a cached strip ready to fall again. A caught strip is parented to the player stack,
    /// so it is first removed from CubeManager, then reparented, moved back to the spawner's pose
    /// and rescaled before activation.
    /// </summary>
    public GameObject getCachedStrip(int idx)
    {
        GameObject cachedStrip = this.cachedStrips[idx];
        cachedStrip.GetComponent<Strip>().reset();
        this.GetComponent<GameManager>().PlayerStrip.GetComponent<CubeManager>().removeIfAdded(cachedStrip);
        cachedStrip.transform.localScale = new Vector3(1f, 1f, 1f);
        cachedStrip.transform.parent = this.transform;
        cachedStrip.transform.position = this.transform.position;
        cachedStrip.transform.rotation = this.transform.rotation;
        cachedStrip.SetActive(true);
        return cachedStrip;
    }

    /// <summary>
    /// Marks every live strip invalid; Update then shrinks each by 4 per second, about 0.25 s from
    /// scale 1, and deactivates it at 0.01.
    /// </summary>
    public void InvalidateStrips()
    {
        for (int i = this.StripsSpawned.Count - 1; i >= 0; --i)
        {
            if (this.StripsSpawned[i] == null)
            {
                continue;
            }
            Strip stripScript = this.StripsSpawned[i].GetComponent<Strip>();
            stripScript.ValidStrip = false;
        }
    }

    /// <summary>
    /// Hides the active guide and chooses the plane fade that Update performs: fade in while a run
    /// is going, fade out otherwise.
    /// </summary>
    public void ResetPlatforms()
    {
        if (lastActivatedGuide != null)
        {
            lastActivatedGuide.SetActive(false);
        }

        if (GetComponent<GameManager>().GameRunning == true)
        {
            ResetPlanes = 1;
        }
        else
        {
            ResetPlanes = 2;
        }
    }

    public void setInitialValues(bool showGuides)
    {
        this.SpeedModifier = showGuides ? GUIDES_SPEED_MODIFIER : spawnerValues.initialSpeedModifier;
        this.AdjustedTimer = this.SpawnTimer = showGuides ? GUIDES_SPAWN_TIMER : NORMAL_SPAWN_TIMER;
    }

    /// <summary>
    /// Creates a fresh strip rather than taking one from the cache and installs it as layer 0 of
    /// the player's stack. In ordered skin mode it uses skin index 0, which is why nextLayerToSpawn
    /// starts at 1.
    /// </summary>
    public void SpawnPlayerStrip(SkinDefinition.SkinData skinData)
    {
        GameObject RandomAvailableStrip = Instantiate(SpawnableStripPrefab, transform.position, transform.rotation);
        if (skinData.randomColourOrder)
        {
            SkinManager skinManager = this.GetComponent<SkinManager>();
            skinManager.applySkinToStrip(RandomAvailableStrip.GetComponent<Strip>(), skinData, UnityEngine.Random.Range(0, skinData.SkinPack.Length), Strip.STRIP_TYPE.PLATFORM);
        }
        else
        {
            SkinManager skinManager = this.GetComponent<SkinManager>();
            skinManager.applySkinToStrip(RandomAvailableStrip.GetComponent<Strip>(), skinData, 0, Strip.STRIP_TYPE.PLATFORM);
        }
        RandomAvailableStrip.GetComponent<Strip>().Charging = true;
        RandomAvailableStrip.transform.parent = GetComponent<GameManager>().PlayerStrip.transform;
        GetComponent<GameManager>().PlayerStrip.GetComponent<CubeManager>().Layer[0] = RandomAvailableStrip;
    }

    /// <summary>
    /// A middle strip has Position -1; it counts only until Update flags it as having passed the
    /// player.
    /// </summary>
    public bool isMiddleTrapSpawned()
    {
        for (int i = this.StripsSpawned.Count - 1; i >= 0; --i)
        {
            GameObject stripGo = this.StripsSpawned[i];
            if (stripGo == null)
            {
                continue;
            }

            Strip stripScript = stripGo.GetComponent<Strip>();
            if (stripScript.Position == -1 && !stripScript.passedPlayer)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when no middle strip is still below the player and no listed strip shares the
    /// player's lane.
    /// </summary>
    public bool shouldBounceBack()
    {
        if (this.isMiddleTrapSpawned())
        {
            return false;
        }
        if (this.isPlayerOverStrip())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks every listed strip, including those already flagged as having passed the player.
    /// </summary>
    public bool isPlayerOverStrip()
    {
        for (int i = this.StripsSpawned.Count - 1; i >= 0; --i)
        {
            GameObject stripGo = this.StripsSpawned[i];
            if (stripGo == null)
            {
                continue;
            }

            Strip stripScript = stripGo.GetComponent<Strip>();
            if (this.currentPlayerLocation == stripScript.Position)
            {
                return true;
            }
        }
        return false;
    }

    public void SpawnIndividualStrip(SkinDefinition.SkinData skinData, Strip.STRIP_TYPE stripType, int Position)
    {
        this.SpawnIndividualStrip(skinData, stripType, Position, 0, 0);
    }

    /// <summary>
    /// Traps come from the pool. Platforms come from the cache, either at a random unused index or
    /// cycling in order, where nextLayerToSpawn 17 maps to strip 1. Lanes sit 8 units out on +z,
    /// +x, -z and -x, and the middle at the origin, all at y -36.75.
    /// </summary>
    public void SpawnIndividualStrip(SkinDefinition.SkinData skinData, Strip.STRIP_TYPE stripType, int Position, float velocityBoost, float acceleration)
    {
        GameObject RandomAvailableStrip;

        if (stripType == Strip.STRIP_TYPE.TRAP)
        {
            RandomAvailableStrip = trapPool.get();
            RandomAvailableStrip.GetComponent<Strip>().reset();
        }
        else
        {
            if (skinData.randomColourOrder)
            {
                int idx = this.getAvailableRandomStripIdx();
                RandomAvailableStrip = this.getCachedStrip(idx);
                RandomAvailableStrip.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                RandomAvailableStrip = this.getCachedStrip(this.nextLayerToSpawn % 16);
            }
            this.nextLayerToSpawn++;
        }

        RandomAvailableStrip.transform.localScale = new Vector3(1f, 1f, 1f);
        // Update does not move a strip while Charging is set.
        RandomAvailableStrip.GetComponent<Strip>().Charging = true;
        RandomAvailableStrip.GetComponent<Strip>().stripType = stripType;
        RandomAvailableStrip.GetComponent<Strip>().Position = Position;
        RandomAvailableStrip.GetComponent<Strip>().accelerationModifier = acceleration;
        RandomAvailableStrip.GetComponent<Strip>().velocityBoost = velocityBoost;
        float yPos = -36.75f;
        if (Position == -1)
        {
            RandomAvailableStrip.transform.position = new Vector3(0f, yPos, 0f);
        }

        if (Position == 0)
        {
            RandomAvailableStrip.transform.position = new Vector3(0f, yPos, 8f);
        }

        if (Position == 1)
        {
            RandomAvailableStrip.transform.position = new Vector3(8f, yPos, 0f);
        }

        if (Position == 2)
        {
            RandomAvailableStrip.transform.position = new Vector3(0f, yPos, -8f);
        }

        if (Position == 3)
        {
            RandomAvailableStrip.transform.position = new Vector3(-8f, yPos, 0f);
        }

        // Lights the lane's plane to BaseTransparency and plays its particles; Update fades the
        // plane back toward 0.15 later.
        if (Position > -1)
        {
            SpawnPlanes[Position].GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, BaseTransparency);
            this.m_PlaneParticle[Position].Play();
        }

        this.StripsSpawned.Add(RandomAvailableStrip);
    }

    /// <summary>
    /// The guide is hidden only when the player moves into the lane it was pointing at.
    /// </summary>
    public void setPlayerPosition(int DirectionToMove)
    {
        currentPlayerLocation = DirectionToMove;
        if (DirectionToMove > -1)
        {
            if (lastActivatedGuide == Guides[DirectionToMove])
            {
                Guides[DirectionToMove].SetActive(false);
            }
        }
    }

    public void SpawnStrip(SkinDefinition.SkinData skinData)
    {
        // Range with integer bounds gives 1–100, so MinPercent 60 spawns on rolls 1–60, a 60%
        // chance.
        int Percent = UnityEngine.Random.Range(1, 101);

        if (lastActivatedGuide != null)
        {
            lastActivatedGuide.SetActive(false);
        }

        if (MinPercent >= Percent)
        {
            int PositionToSpawn = UnityEngine.Random.Range(0, 4);
            if (PositionToSpawn == 0)
            {
                GetComponent<AudioSource>().PlayOneShot(ChargeAudio[0], 0.2f);
            }

            if (PositionToSpawn == 1)
            {
                GetComponent<AudioSource>().PlayOneShot(ChargeAudio[1], 0.2f);
            }

            if (PositionToSpawn == 2)
            {
                GetComponent<AudioSource>().PlayOneShot(ChargeAudio[2], 0.2f);
            }

            if (PositionToSpawn == 3)
            {
                GetComponent<AudioSource>().PlayOneShot(ChargeAudio[3], 0.2f);
            }

            bool showGuides = GetComponent<GameManager>().showGuides;
            if (showGuides && GetComponent<GameManager>().LayersAcquired < 15)
            {
                // The guide fades as layers are acquired: 10 layers give (15-10)/10 = 0.5, and 14
                // layers give 0.1.
                Guides[PositionToSpawn].transform.GetChild(0).GetComponent<CanvasGroup>().alpha = (15 - GetComponent<GameManager>().LayersAcquired) / 10f;
                Guides[PositionToSpawn].SetActive(true);
                lastActivatedGuide = Guides[PositionToSpawn];
            }

            SpawnAction spawnAction = this.getPlatformsToSpawn(GetComponent<GameManager>().LayersAcquired, PositionToSpawn);
            // && binds tighter than ||, so in guide mode below 15 layers a platform goes out even
            // when the roll picked traps. It is skipped whenever the middle trap was chosen.
            if (spawnAction.spawnPlatform || showGuides && GetComponent<GameManager>().LayersAcquired < 15)
            {
                if (!spawnAction.spawnMiddleTrap)
                {
                    // This value becomes the strip's acceleration, with starting velocityBoost 0;
                    // guide mode uses a near-constant 0.01.
                    float boost = UnityEngine.Random.Range(0.11f, 0.33f);
                    if (showGuides)
                    {
                        boost = 0.01f;
                    }
                    this.SpawnIndividualStrip(skinData, Strip.STRIP_TYPE.PLATFORM, PositionToSpawn, 0, boost);
                }
            }

            // Includes -1 for the middle trap, which SpawnIndividualStrip places at the origin.
            foreach (int trap in spawnAction.trapsToSpawn)
            {
                float trapBoost = (UnityEngine.Random.Range(0.11f, 0.50f));
                this.SpawnIndividualStrip(skinData, Strip.STRIP_TYPE.TRAP, trap, 0, trapBoost);
            }

            lastSpawnAction = spawnAction;
        }
    }

    /// <summary>
    /// Adds 1–3 and wraps once past 3, so any lane 0–3 maps to a different lane; for example 2 plus
    /// 3 gives 5, which wraps to 1.
    /// </summary>
    public int OverFlow(int Position)
    {
        Position = Position + UnityEngine.Random.Range(1, 4);
        if (Position > 3)
        {
            Position = Position - 4;
        }
        return Position;
    }

    /// <summary>
    /// Prepares a continued run: keeps the current speed for the catch-up ramp, restores starting
    /// speed and timers, and sets MinPercent to 100 so every tick spawns until it decays.
    /// </summary>
    public void ResetSpawningElements()
    {
		SpeedModifierAtContinue = SpeedModifier;
        SpeedModifier = this.GetComponent<GameManager>().showGuides ? GUIDES_SPEED_MODIFIER : spawnerValues.initialSpeedModifier;
        AdjustedTimer = SpawnTimer = this.GetComponent<GameManager>().showGuides ? GUIDES_SPAWN_TIMER : NORMAL_SPAWN_TIMER;
        MinPercent = 100f;
    }

    void Update()
    {
        int i;
        int r = 0;
        // A plane counts toward r only once its fade target is reached. When all four count, the
        // reset fade ends: 0 to 0.4 at 1.25 per second takes 0.32 s, and 1 to 0 at 0.4 per second
        // takes 2.5 s.
        for (i = 0; i < 4; i++)
        {
            if (ResetPlanes == 1)
            {
                if (SpawnPlanes[i].GetComponent<Renderer>().material.color.a < 0.4f)
                {
                    SpawnPlanes[i].GetComponent<Renderer>().material.color += new Color(0, 0, 0, 1.25f) * Time.deltaTime;
                    continue;
                }
            }
            if (ResetPlanes == 1)
            {
                r++;
            }
            if (ResetPlanes == 2)
            {
                if (SpawnPlanes[i].GetComponent<Renderer>().material.color.a > 0f)
                {
                    SpawnPlanes[i].GetComponent<Renderer>().material.color -= new Color(0, 0, 0, 0.4f) * Time.deltaTime;
                    continue;
                }
            }
            if (ResetPlanes == 2)
            {
                r++;
            }
        }

        if (r == 4)
        {
            ResetPlanes = 0;
        }
        // Difficulty ramps only while running. With defaults the spawn interval falls from 2.5 to
        // 0.82 in about 93 s at 0.018 per second, and speed rises from 22 to 60 in about 345 s at
        // 0.11 per second.
        if (GetComponent<GameManager>().GameRunning == true)
        {
            if (AdjustedTimer >= spawnerValues.minSpawnTimer)
            {
                AdjustedTimer -= spawnerValues.decreaseSpawnTimer * Time.deltaTime;
            }
            if (SpeedModifier <= spawnerValues.maxSpeed)
            {
                // After a continue, speed climbs at 1.6 per second until it passes the speed saved
                // at the continue, then returns to the normal rate.
                if (GetComponent<GameManager>().PlayerHasContinued && SpeedModifier <= SpeedModifierAtContinue)
                    SpeedModifier += 1.6f * Time.deltaTime;
                else
                    SpeedModifier += spawnerValues.increaseSpeed * Time.deltaTime;
            }

            // MinPercent drifts from 100 to about 86 in roughly 47 s at 0.3 per second.
            if (MinPercent >= 86)
            {
                MinPercent -= 0.3f * Time.deltaTime;
            }
        }
        if (GetComponent<GameManager>().GameRunning == true && ResetPlanes == 0)
        {
            for (i = 0; i < SpawnPlanes.Length; i++)
            {
                if (SpawnPlanes[i].GetComponent<Renderer>().material.color.a > 0.15f)
                {
                    SpawnPlanes[i].GetComponent<Renderer>().material.color -= new Color(0, 0, 0, FadeTimer * Time.deltaTime);
                }
            }
        }
        // The countdown runs even when the game is stopped; once it is negative it waits there and
        // spawns as soon as the run resumes. The next interval gets a jitter of -0.075 to +0.225
        // s.
        if (SpawnTimer >= 0)
        {
            SpawnTimer -= Time.deltaTime;
        }
        else if (GetComponent<GameManager>().GameRunning == true)
        {
            SpawnTimer = AdjustedTimer + UnityEngine.Random.Range(-0.075f, 0.225f);
            SkinDefinition.SkinData Skin = GetComponent<SkinManager>().getSkinById(GetComponent<GameManager>().playerData.playerState.SkinSelected);
            SpawnStrip(Skin);
        }

        GameObject PlayerStrip = GetComponent<GameManager>().PlayerStrip;
        // The loop runs backwards so removals inside it do not skip the next strip.
        for (i = StripsSpawned.Count - 1; i >= 0; --i)
        {
            GameObject StripObject = StripsSpawned[i];
            if (StripObject == null)
            {
                StripsSpawned.RemoveAt(i);
                continue;
            }
            Strip StripScript = StripObject.GetComponent<Strip>();
            // Strips above the view leave the list; traps return to the pool, while platforms stay
            // in the cache for reuse.
            if (StripScript.transform.position.y > this.cameraViewHeight)
            {
                StripsSpawned.Remove(StripObject);
                if (StripScript.stripType == Strip.STRIP_TYPE.TRAP)
                {
                    this.trapPool.putBack(StripObject);
                }
                continue;
            }

            // Evaluated before this frame's movement and used both for locking and for the catch
            // test.
            bool canHitPlayer = this.currentPlayerLocation == StripScript.Position;

            //Invalidate strips in re-spawning algorithm
            if (!StripScript.ValidStrip)
            {
                StripObject.transform.localScale -= (new Vector3(4, 4, 4) * Time.deltaTime);
            }
            // Restored to full scale and valid state before deactivation so the cache or pool can
            // hand the strip out again.
            if (StripObject.transform.localScale.x <= 0.01f)
            {
                this.StripsSpawned.Remove(StripObject);
                StripObject.transform.localScale = new Vector3(1f, 1f, 1f);
                StripScript.ValidStrip = true;
                StripObject.SetActive(false);
                if (StripScript.stripType == Strip.STRIP_TYPE.TRAP)
                {
                    this.trapPool.putBack(StripObject);
                }
                continue;
            }
            if (!StripScript.Charging)
            {
                float prevStripY = this.StripsSpawned[i].transform.position.y;
                //Apply strip movement comming down
                StripScript.velocityBoost = StripScript.velocityBoost + (StripScript.accelerationModifier * Time.deltaTime);
                // velocityBoost grows with acceleration per second but is added every frame
                // without deltaTime. An acceleration of 0.2 therefore adds 0.2 units per frame
                // after one second.
                float stripY = this.StripsSpawned[i].transform.position.y + (this.SpeedModifier * Time.deltaTime) + StripScript.velocityBoost;

                //If yPos is lower than the player LOCK IT.
                if (canHitPlayer)
                {
                    // When a step would carry the strip from below the player to above it in the
                    // player's lane, it is pinned to the player's height so the catch test below
                    // sees matching heights.
                    if (stripY > PlayerStrip.transform.position.y)
                    {
                        if (prevStripY < PlayerStrip.transform.position.y)
                        {
                            stripY = PlayerStrip.transform.position.y; //Lock player on this strip
                        }
                    }
                }

                this.StripsSpawned[i].transform.position = new Vector3(this.StripsSpawned[i].transform.position.x, stripY, this.StripsSpawned[i].transform.position.z);
            }

            if (StripScript.stripType == Strip.STRIP_TYPE.PLATFORM)
            {
                if (StripScript.ValidStrip)
                {
                    // A valid platform reaching 8 above the player ends the run. Clearing
                    // GameRunning first keeps later strips in the same frame from triggering
                    // again. The first failure without guides or an earlier continue offers the
                    // continue screen; any other failure explodes the player.
                    if (StripObject.transform.position.y >= PlayerStrip.transform.position.y + 8f && GetComponent<GameManager>().GameRunning == true)
                    {
                        GetComponent<GameManager>().GameRunning = false;
                        if (GetComponent<GameManager>().PlayerHasContinued == false && GetComponent<GameManager>().showGuides == false)
                        {
                            nextLayerToSpawn = GetComponent<GameManager>().LayersAcquired + 1;
                            GetComponent<GameManager>().OpenContinueScreen();
                        }
                        else
                        {
                            StartCoroutine(GetComponent<GameManager>().ExplodePlayer(false, 11));
                        }

                        StripScript.DestroyTimer = 10f;
                    }
                }
            }

            // A strip counts as passed once it is 1 above the player. Passing the middle strip
            // resets the timer and puts the player in the middle.
            if (StripScript.transform.position.y >= PlayerStrip.GetComponent<CubeManager>().transform.position.y + 1f && !StripScript.passedPlayer)
            {
                StripScript.passedPlayer = true;

                //Position -1 == middle platform
                if (StripScript.Position == -1)
                {
                    GetComponent<GameManager>().Timer = 0f;
                    this.setPlayerPosition(-1);
                }
            }

            if (canHitPlayer)
            {
                // Heights are compared in buckets of 3: a player at 0 matches a strip at 1.4,
                // since both round to 0, but not one at 1.6, which rounds to 1.
                if (Mathf.Round(PlayerStrip.transform.position.y / 3) == Mathf.Round(StripObject.transform.position.y / 3))
                {
                    if (StripScript.stripType == Strip.STRIP_TYPE.PLATFORM)
                    {
                        // The caught platform leaves the list, is placed 1 below the player, adds
                        // a layer and is reparented to the player's stack, which getCachedStrip
                        // later undoes when reusing it.
                        StripsSpawned.Remove(StripObject);
                        StripObject.transform.position = PlayerStrip.transform.position - new Vector3(0f, 1f, 0f);
                        StripScript.middleActive(false);
                        GetComponent<AudioSource>().PlayOneShot(m_PlatformClick, 0.33f);
                        this.setPlayerPosition(-1);
                        GetComponent<GameManager>().Timer = 0.18f;
                        GetComponent<GameManager>().LayersAcquired = GetComponent<GameManager>().LayersAcquired + 1;
                        PlayerStrip.GetComponent<CubeManager>().addLayer(StripObject);
                        StripObject.transform.parent = PlayerStrip.transform;
                    }
                    else
                    {
                        // A trap in the player's lane at the same height ends the run and explodes
                        // the player.
                        GetComponent<GameManager>().GameRunning = false;
                        StartCoroutine(GetComponent<GameManager>().ExplodePlayer(false, 12));
                        StripScript.DestroyTimer = 10f;
                    }
                }
            }
        }
    }
}
