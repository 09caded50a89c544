using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar)), RequireComponent(typeof(CanvasGroup))]
public class ShowHideScroll : MonoBehaviour
{
    [Range(.1f, 10f)]
    public float fadeTimeInSeconds;

    [Range(.1f, 10f)]
    public float fadeDelayInSeconds;

    private float lastUpdateTime;
    private bool fadeTriggered;
    private Scrollbar scrollBar;
    private CanvasGroup fadeTarget;

    private void Awake()
    {
        scrollBar = GetComponent<Scrollbar>();
        fadeTarget = GetComponent<CanvasGroup>();
    }
    // Use this for initialization
    void OnEnable()
    {
        // Fully shown on a scroll or touch, faded out over fadeTimeInSeconds after fadeDelayInSeconds without one.
        this.lastUpdateTime = Time.time; // fade starts from now
        fadeTriggered = false;

        scrollBar.onValueChanged.AddListener(OnScrollUpdated);
    }

    /// <summary>
    /// Removed on disable and added again on enable, so a re-enabled bar tracks scrolling again.
    /// </summary>
    private void OnDisable()
    {
        scrollBar.onValueChanged.RemoveListener(OnScrollUpdated);
    }

    public void OnScrollUpdated(float scrollValue)
    {
        this.lastUpdateTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        float newOpacity;

        if (Input.touchSupported && Input.touchCount != 0)
        {
            this.lastUpdateTime = Time.time;
            newOpacity = 1;
        }
        else
        {
            newOpacity = 1 - (Time.time - lastUpdateTime - fadeDelayInSeconds) / fadeTimeInSeconds;
        }
        fadeTarget.alpha = Mathf.Clamp01(newOpacity);
    }
}
