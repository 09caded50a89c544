/*
 * After a one-second wait, shows a loading screen and loads build scene 1 in the background. A
 * slider shows the load progress, and a fade takes over once loading reaches its held point.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadSceneControl : MonoBehaviour {

    public GameObject LoadingScreenObj;
    public Slider slider;
    AsyncOperation async;

    // Use this for initialization
    public void Start () {
        StartCoroutine(LoadingScreen(1));
    }
	
	IEnumerator LoadingScreen(int sceneId)
    {
        yield return new WaitForSeconds(1);
        //Activate The Loading Screen
        LoadingScreenObj.SetActive(true);



        async = SceneManager.LoadSceneAsync(sceneId);
        // Holds the loaded scene inactive, so progress stops at 0.9 and isDone stays false while
        // this is off.
        async.allowSceneActivation = false;

        while (!async.isDone)
        {
            slider.value = async.progress;
            if (async.progress == 0.9f)
            {
                slider.value = 1f;
                yield return new WaitForSeconds(0.33f);
                AutoFade.LoadLevel(1, 0.5f, 0.5f, Color.black);
            }
            yield return null;
        }
    }

}
