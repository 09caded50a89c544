using UnityEngine;

/// <summary>
/// Keeps one panel open at a time: opening a panel closes the one that was opened before it.
/// </summary>
public class ScreenManager : MonoBehaviour {

	private Animator m_Open;
	private int m_OpenParameterId;

	private const string k_OpenTransitionName = "Open";

	public void OnEnable()
	{
		m_OpenParameterId = Animator.StringToHash (k_OpenTransitionName);
	}

	public void OpenPanel (Animator anim) {

		if (m_Open == anim)
			return;

		anim.gameObject.SetActive(true);
		// Puts the panel on top of its siblings.
		anim.transform.SetAsLastSibling();

		CloseCurrent();

		m_Open = anim;
		m_Open.SetBool(m_OpenParameterId, true);
	}

	private void CloseCurrent () {

		if (m_Open == null)
			return;

		m_Open.SetBool(m_OpenParameterId, false);
		m_Open.gameObject.SetActive(false);
		m_Open = null;
	}
}
