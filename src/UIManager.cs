/*
 * Updates the shared score UI: it shows or hides a modal window, animates currency labels counting
 * toward a new value, and writes the high score each frame. The first currency update after load
 * is instant and silent, and later ones roll with a sound.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public GameObject[] Score;
    public GameObject[] TotalCubes;
    public GameObject[] Highscore;
    public GameObject[] RoundCubeCount;
    public AudioClip RollupSound;
    public GameObject ModalWindow;

    public bool isFirstTime = true;

    // Use this for initialization
    void Start ()
    {
        showHideModal(false);
    }

    public void showHideModal(bool show)
    {
        if (show)
        {
            // Open is set only when showing; hiding just deactivates the window.
            ModalWindow.GetComponent<Animator>().SetBool("Open", show);

        }       
        ModalWindow.SetActive(show);
    }

    public void rollupText(TextMeshProUGUI textField, int newValue, float delay)
    {
        // The label must already hold an integer, since its text is the start value.
        int currentValue = int.Parse(textField.text);
        float ROLL_SPEED = 1.3f;
        // Takes 1.3s per 100 units, capped at 3s: a change of 40 takes 0.52s, and a change of 750
        // takes 3s.
        float rollTime = (newValue - currentValue) / 100f * ROLL_SPEED;
        rollTime = Mathf.Abs(rollTime);

        if (rollTime > 3)
        {
            rollTime = 3;
        }

        if (isFirstTime)
        {
            rollTime = 0;
            delay = 0;
            currentValue = newValue;
        }

        LeanTween.value(textField.gameObject, (float updateValue) =>
        {
            // The sound plays on each tween update while the label is visible and the value
            // differs.
            if (!isFirstTime && textField.gameObject.activeInHierarchy && currentValue != newValue)
            {
                GetComponent<AudioSource>().PlayOneShot(RollupSound, .3f);
            }
            textField.text = ((int)updateValue).ToString();
        }, currentValue, newValue, rollTime).setEase(LeanTweenType.easeOutBounce).setDelay(delay);
    }

    public void updateTotalCurrency()
    {
        updateTotalCurrency(0);
    }

    public void updateTotalCurrency(float delay)
    {
        for (int i = 0; i < TotalCubes.Length; i++)
        {
            if (TotalCubes[i].GetComponent<TextMeshProUGUI>() == null)
            {
                continue;
            }
            rollupText(TotalCubes[i].GetComponent<TextMeshProUGUI>(), GetComponent<PlayerData>().playerState.Currency, delay);
        }

        // Cleared after the first full update, so only that update is instant.
        isFirstTime = false;
    }

    // Update is called once per frame
    void Update ()
    {
        // Only the first Highscore entry is written.
        Highscore[0].GetComponent<TextMeshProUGUI>().text = "BEST " + GetComponent<PlayerData>().playerState.Highscore.ToString();
    }
}
