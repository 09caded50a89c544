/*
 * Plays UI sound effects through one AudioSource and fades the two theme music sources in at
 * start. It mutes and unmutes everything through the master mixer's exposed "masterVolume"
 * parameter. Update ties mute state to pausing via Time.timeScale, and isMutedByPause records
 * whether the current mute came from a pause.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour{
	private enum Fade {In,Out};
	public AudioMixer m_MasterMixer;
	public AudioSource m_Source;
    public AudioClip m_Hover;
    public AudioClip m_Hover2;
    public AudioClip m_Click;
	public AudioClip m_ClickBackground, m_PlayBtn, m_Back, m_Help, m_Confirm, m_Toggle;
	public AudioSource m_MainThemeSource, m_MelodyThemeSource;

	private bool isMuted = false;
	private bool isMutedByPause = false;
	private float fadeTime = 5f;

    void Start()
	{
		StartCoroutine(FadeAudio(fadeTime, Fade.In));
	}

	/// <summary>
	/// Progress i rises by deltaTime / timer on each pass, so with timer 5 both sources reach full
	/// volume after about 5 seconds; Lerp clamps any i above 1.
	/// </summary>
	IEnumerator FadeAudio(float timer,Fade fadeType){
		float start = fadeType == Fade.In ? 0f : 1.0f;
		float end = fadeType == Fade.In ? 1.0f : 0.0f;
		float i = 0.0f;
		float step = 1.0f / timer;

		while(i <= 1.0f)
		{
			i += step * Time.deltaTime;
			m_MainThemeSource.volume = Mathf.Lerp(start, end, i);
			m_MelodyThemeSource.volume = Mathf.Lerp(start, end, i);
			yield return new WaitForSeconds(step * Time.deltaTime);
		}
	}

	void Update()
    {
		// Pausing (timeScale 0) mutes. On resume, audio that the pause muted is unmuted only if the
		// player's saved setting is not muted; a mute for an ad is left to the ad's result.
		if (Time.timeScale == 0.0f && !isMuted) {
			MuteAudio();
			isMutedByPause = true;
		}

		// Reads the player's saved mute flag from the PlayerData on the GameObject named
		// "Command".
		if (Time.timeScale != 0.0f && isMutedByPause && isMuted && !GameObject.Find("Command").GetComponent<PlayerData>().playerState.isMuted) {
			UnmuteAudio();
		}

    }

    public void OnHover() {
        m_Source.PlayOneShot(m_Hover);
    }

    public void OnHover2() {
        m_Source.PlayOneShot(m_Hover2);
    }

    public void OnClick() {
        m_Source.PlayOneShot(m_Click);
    }
	public void OnPlay() {
        m_Source.PlayOneShot(m_PlayBtn);
    }
	public void OnBack() {
        m_Source.PlayOneShot(m_Back);
    }
	public void OnHelp() {
        m_Source.PlayOneShot(m_Help);
    }
	public void OnConfirm() {
        m_Source.PlayOneShot(m_Confirm);
    }
	public void OnToggle() {
        m_Source.PlayOneShot(m_Toggle);
    }

	public void OnTapBackground() {
        m_Source.PlayOneShot(m_ClickBackground, 0.7f);
    }
    
	public void MuteAudio() {
        // -80 dB is the mixer's lowest volume setting, and UnmuteAudio's 0 dB restores the
        // unattenuated level.
        m_MasterMixer.SetFloat("masterVolume", -80.0f);
		isMuted = true;
    }
    
    public void UnmuteAudio() {
        m_MasterMixer.SetFloat("masterVolume", 0.0f);
		isMuted = false;
		isMutedByPause = false;
    }
}
