/*
 * Reads the reference canvas size once at startup and sets the clamp panel's aspect ratio, the
 * canvas scaler's width/height match and the camera's field of view from its width-to-height
 * ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioExtended : MonoBehaviour
{
    public GameObject clampPanel;
    public Canvas refCanvas;
    public Camera mainCamera;

    void Start()
    {
        float refW = refCanvas.GetComponent<RectTransform>().rect.width;
        float refH = refCanvas.GetComponent<RectTransform>().rect.height;

        Debug.Log("CanvasWidth = " + refW);
        Debug.Log("CanvasHeight = " + refH);

        float Aspect = refW / refH;
        Debug.Log("Aspect = " + Aspect);

        // A ratio of exactly 0.5 (e.g. 1080x2160) takes this branch; narrower screens get a fixed
        // 0.5 panel ratio instead of their own.
        if (Aspect <= 0.5f)
        {
            clampPanel.GetComponent<AspectRatioFitter>().aspectRatio = 0.5f;
            refCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 0.66f;
            mainCamera.fieldOfView = 25;
        }

        else if (Aspect >= 0.5f)
        {
            clampPanel.GetComponent<AspectRatioFitter>().aspectRatio = Aspect;
            refCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
            mainCamera.fieldOfView = 24;
        }

    }
}
