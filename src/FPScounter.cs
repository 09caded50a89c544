/*
 * Shows on screen a smoothed frame time and frame rate, plus an average rate that is recomputed
 * every ten seconds.
 */
using UnityEngine;

public class FPScounter : MonoBehaviour
{
    private static readonly float AVG_OVER_TIME = 10f;
    private float deltaTime = 0.0f;
    private float fpsLastAvg = 0.0f;
    private float frameTimeAccumulator = 0.0f;
    private int avgFrameCount = 0;
    private float avgTimeRemaining = AVG_OVER_TIME;


    void Update()
    {
        // Exponential smoothing: each frame moves the estimate 10% of the way toward the latest
        // frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        frameTimeAccumulator += Time.deltaTime;
        avgTimeRemaining -= Time.deltaTime;
        avgFrameCount++;


        if (avgTimeRemaining <= 0f)
        {
            // The average is frames divided by elapsed time; for example, 600 frames in 10.02 s
            // gives about 59.9.
            fpsLastAvg = avgFrameCount / frameTimeAccumulator;
            avgFrameCount = 0;
            avgTimeRemaining = AVG_OVER_TIME;
            frameTimeAccumulator = 0f;
        }
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperRight;
        // Font size and label height are 2% of screen height using integer division, for example
        // 38 px on a 1920 px screen.
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(1.0f, 0f, 0.2f, 0.5f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)\nfps avg: {2:0.}", msec, fps, fpsLastAvg);
        GUI.Label(rect, text, style);
    }
}
