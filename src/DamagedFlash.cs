/*
 * Flashes the screen by drawing a 1x1 texture stretched over the whole screen. When TookDamage is
 * called, LeanTween tweens the texture's alpha. Start must run first so that pixel exists.
 */
using UnityEngine;

public class DamagedFlash : MonoBehaviour {

    private Texture2D pixel;

    public float startAlpha = 0f;
    public Color color = Color.white;
    public float maxAlpha = 1f;
    public float rampUpTime = 0.5f;
    public float holdTime = 0.5f;
    public float rampDownTime = 0.5f;

    void Start()
    {
        pixel = new Texture2D(1, 1);
        color.a = startAlpha;
        pixel.SetPixel(0, 0, color);
        pixel.Apply();
    }

    void SetPixelAlpha( float a )
    {
        color.a = a;
        pixel.SetPixel(0, 0, color);
        pixel.Apply();
    }

    public void OnGUI()
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), pixel);
    }

    public void TookDamage()
    {
        // With the 0.5 defaults, alpha peaks at 0.5 s, holds until 1.0 s through the delay, and is
        // back at startAlpha at 1.5 s.
        LeanTween.value(startAlpha, maxAlpha, rampUpTime).setOnUpdate(SetPixelAlpha);
        LeanTween.value(maxAlpha, startAlpha, rampDownTime).setDelay(rampUpTime + holdTime).setEase(LeanTweenType.easeOutQuad).setOnUpdate(SetPixelAlpha);
    }
}
