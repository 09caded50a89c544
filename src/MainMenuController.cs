/*
 * Drives the main menu presentation: a spinning display cube in the selected skin, a piggybank
 * gain label, the collection button's pulse, and an ad panel. resetMainMenuCube refreshes all of
 * these, keeping the last piggybank total and skin index between calls. That lets it show only the
 * gain since the previous call and replay the fly-up animation when the skin has changed. Start
 * caches PlayerData from GameManager, sets the baseline and runs the first reset with fly-up.
 */
using UnityEngine;
using UnityEngine.UI;
using SgLib.UI;

public class MainMenuController : MonoBehaviour
{
    private static readonly float mainMenuCubeEndY = 1f;
    private static readonly Vector3 mainMenuCubeStart = new Vector3(0f, -76f, 0f);
    private static readonly Vector3 mainMenuCubeScale = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// Starts at -1, so the first reset always counts as a skin change.
    /// </summary>
    private int lastSeenCubeIdx = -1;

    public GameObject MainMenuCube;
    public GameObject CollectionButton;
    public GameObject PiggybankFlyUp;
    public GameObject PiggybankFlyUpText;
    private PlayerData playerData;
    private float previousPiggybankAmount;
    public GameObject AdFlyinPanel;
    private SkinManager skinManager;
    /// <summary>
    /// Passed to UIManager when updating the total currency display.
    /// </summary>
    float delayRollup = 2f;

    void Start()
    {
        skinManager = GetComponent<SkinManager>();
        GameManager gameManager = GetComponent<GameManager>();
        playerData = gameManager.playerData;
        MainMenuCube.transform.localScale = mainMenuCubeScale;

        // Baseline for the gain shown on the next reset.
        previousPiggybankAmount = playerData.playerState.PiggybankTotal;
        resetMainMenuCube(true);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void hideMainMenuCube() {
        MainMenuCube.SetActive(false);
    }
    public void updateCollectionButtonAnimationState()
    {
        Animator CollectionButtonAnimator = CollectionButton.GetComponent<Animator>();
        // Pulses while the player has new skins, otherwise shows the normal state.
        if (playerData.hasNewSkins())
        {
            CollectionButtonAnimator.SetBool("Pulse", true);
            CollectionButtonAnimator.SetBool("Normal", false);
        }
        else
        {
            CollectionButtonAnimator.SetBool("Pulse", false);
            CollectionButtonAnimator.SetBool("Normal", true);
        }


    }

    public void resetMainMenuCube() {
        resetMainMenuCube(false);
    }

    public void disablePiggybankFlyUp() {
        PiggybankFlyUp.SetActive(false);
    }

    public void resetMainMenuCube(bool flyup)
    {
        // A different skin since the last reset forces the fly-up even when the caller asked for
        // none.
        if (lastSeenCubeIdx != playerData.playerState.SkinSelected) {
            flyup = true;
        }

        // GameObject.Find returns only active objects, so a missing or inactive panel is skipped.
        if (GameObject.Find("MainMenuPanel") != null) { 
            GetComponent<UIManager>().updateTotalCurrency(delayRollup);
        }
        GetComponent<AdvertisementManager>().updateEarningsText();

        // The cast truncates, so a total going from 10 to 12.7 shows +2.
        int diffTotal =(int) (playerData.playerState.PiggybankTotal - previousPiggybankAmount);
        PiggybankFlyUpText.GetComponent<TMPro.TextMeshProUGUI>().text = "+" + diffTotal.ToString();
        // The label is shown only for a positive gain.
        PiggybankFlyUp.SetActive(diffTotal > 0);
        updateCollectionButtonAnimationState();

        int secondsToWatchNextAd = playerData.getSecondsRemainingToWatchNextAd();
        // Zero seconds left means an ad can be watched, and the panel slides in after two seconds.
        if (secondsToWatchNextAd == 0)
        {
            LeanTween.delayedCall(2f, delegate ()
            {
                AdFlyinPanel.GetComponent<Animator>().SetBool("Enable", true);
            });
        }
        else
        {
            AdFlyinPanel.GetComponent<Animator>().SetBool("Enable", false);
        }
        MainMenuCube.SetActive(true);
        skinManager.applySkinToCube(MainMenuCube, playerData.playerState.SkinSelected);
        skinManager.CreateGradient(playerData.playerState.SkinSelected);

        // Stops any running move or spin so the new tweens do not stack on old ones.
        LeanTween.cancel(MainMenuCube);
        if (flyup)
        {
            MainMenuCube.transform.position = mainMenuCubeStart;
            // Rises from y -76 to 1 over 3.3 seconds after a one second delay, then snaps to
            // exactly 1 on completion.
            LeanTween.moveY(MainMenuCube, mainMenuCubeEndY, 3.3f).setEase(LeanTweenType.easeOutExpo).setDelay(1f).setOnComplete(()=> {
                MainMenuCube.transform.position = new Vector3(MainMenuCube.transform.position.x, mainMenuCubeEndY, MainMenuCube.transform.position.z);
            });
            // The earlier move and rotation tweens were cancelled above, so only this one spins.
            LeanTween.rotateAround(MainMenuCube, Vector3.up, 360f, 18f).setLoopClamp().setDelay(1.5f);

        }
        else
        {
            // Without fly-up the cube is placed straight at its rest height and spins at once.
            MainMenuCube.transform.position = new Vector3(mainMenuCubeStart.x, mainMenuCubeEndY, mainMenuCubeStart.z);
            LeanTween.rotateAround(MainMenuCube, Vector3.up, 360f, 18f).setLoopClamp();
        }
    // Updating both baselines makes the next reset show only new gains and skip the fly-up unless
    // the skin changes.
    previousPiggybankAmount = playerData.playerState.PiggybankTotal;
        lastSeenCubeIdx = playerData.playerState.SkinSelected;
    }
}
