using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour {
    public GameObject[] UIScenes;
    public GameObject LastEnabledScene;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Enables one UI scene, remembers it, and disables another; if both indexes are equal the
    /// scene ends up disabled.
    /// </summary>
    private void EnableScreen(int sceneToEnable, int sceneToDisable)
    {
        UIScenes[sceneToEnable].active = true;
        LastEnabledScene = UIScenes[sceneToEnable];
        UIScenes[sceneToDisable].active = false;
    }
}
