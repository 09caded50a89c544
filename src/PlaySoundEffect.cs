/*
 * Plays one of two assigned clips through one AudioSource; PlayOneShot lets the clips overlap.
 */
using UnityEngine;

public class PlaySoundEffect : MonoBehaviour {

	public AudioSource m_Source;
	public AudioClip m_Sound1;
	public AudioClip m_Sound2;

	// Use this for initialization
	void Start () {
	}

	public void PlaySound1()
	{
		m_Source.PlayOneShot (m_Sound1);
	}

	public void PlaySound2()
	{
		m_Source.PlayOneShot (m_Sound2);
	}
}
