using UnityEngine;
using UnityEngine.Advertisements;


public class Options : MonoBehaviour {

    public GameObject[] MuteToggleBtns; //OBJINDEX0 == MuteBtnON and OBJINDEX1 == MuteBtnOFF
    public GameObject[] GuideToggle; //OBJINDEX0 == hideGuide and OBJINDEX1 == showGuide

    // Use this for initialization
    void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// True fills the toggles from the saved state; false saves the state. Needs PlayerData on this
    /// same object.
    /// </summary>
    public void showHide(bool show)
    {
        if (show) {
            //set the buttons
            PlayerState currentState = GetComponent<PlayerData>().playerState;

            //fill mute btn
            MuteToggleBtns[0].SetActive(currentState.isMuted);
            // Exactly one button of each pair is active at a time.
            MuteToggleBtns[1].SetActive(!currentState.isMuted);

            // filll guide toggle
            GuideToggle[0].SetActive(!currentState.showGuides);
            GuideToggle[1].SetActive(currentState.showGuides);

        } else {
            //Save Options in player state, and fire save.
            GetComponent<PlayerData>().SavePlayerState();
        }

    }





}
