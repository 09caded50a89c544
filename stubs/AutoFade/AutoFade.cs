// Stand-in for the AutoFade helper script: fades the screen out to a colour, loads the level through
// SceneManager and fades back in. It lives across the load; a call while a fade runs is ignored.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoFade : MonoBehaviour
{
    static AutoFade instance;
    Texture2D overlay;
    Color colour;
    float alpha;
    bool fading;

    static bool Fading => instance != null && instance.fading;

    public static void LoadLevel(int level, float fadeOutTime, float fadeInTime, Color color)
    {
        if (Fading) return;
        if (instance == null)
        {
            var go = new GameObject("AutoFade");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<AutoFade>();
        }
        instance.StartCoroutine(instance.Fade(level, fadeOutTime, fadeInTime, color));
    }

    IEnumerator Fade(int level, float fadeOutTime, float fadeInTime, Color color)
    {
        fading = true;
        colour = color;
        overlay = new Texture2D(1, 1);
        for (float t = 0f; t < fadeOutTime; t += Time.deltaTime)
        {
            alpha = t / fadeOutTime;
            yield return null;
        }
        alpha = 1f;
        SceneManager.LoadScene(level);
        yield return null;
        for (float t = 0f; t < fadeInTime; t += Time.deltaTime)
        {
            alpha = 1f - t / fadeInTime;
            yield return null;
        }
        alpha = 0f;
        fading = false;
    }

    void OnGUI()
    {
        if (alpha <= 0f) return;
        overlay.SetPixel(0, 0, new Color(colour.r, colour.g, colour.b, alpha));
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), overlay);
    }
}
