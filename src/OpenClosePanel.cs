/*
 * Opens and closes animated popup panels by flipping the Animator's "Open" bool. Opening activates
 * the panel before setting the bool. Closing clears the bool, then deactivates the panel after a
 * quarter of the current clip's length via LeanTween. Each call moves the panel to the front of
 * its siblings. OnEnable must run before these methods, because it caches the parameter hash they
 * use.
 */
using UnityEngine;


public class OpenClosePanel : MonoBehaviour {



	private Animator m_Open;
	private int m_OpenParameterId;

	private const string k_OpenTransitionName = "Open";
	private const string k_ClosedStateName = "Closed";


	public void OnEnable()
	{
		m_OpenParameterId = Animator.StringToHash (k_OpenTransitionName);

	}


	public void OpenClosePopup (Animator anim) {

		bool isOpen = anim.GetBool(m_OpenParameterId);

		if (!isOpen)
		{
			anim.gameObject.SetActive(true);

			GameObject currentButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

			anim.transform.SetAsLastSibling();

			m_Open = anim;
			m_Open.SetBool(m_OpenParameterId, true);

		}
		else if ( isOpen)
		{

			GameObject currentButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

			anim.transform.SetAsLastSibling();


			anim.SetBool(m_OpenParameterId, false);

			AnimatorClipInfo[] clips = anim.GetCurrentAnimatorClipInfo (0);
			float clipLength = clips [0].clip.length;


			// Example: with a 1 s current clip, the panel is deactivated 0.25 s after closing
			// starts.
			LeanTween.delayedCall (clipLength * 0.25f, () => {

				anim.gameObject.SetActive(false); 

			});

			m_Open = null;

		}

	}

	public void JustClosePopup (Animator anim) {

		bool isOpen = anim.GetBool(m_OpenParameterId);

		if(isOpen)
		{
			GameObject currentButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

			anim.transform.SetAsLastSibling();

			anim.SetBool(m_OpenParameterId, false);

			AnimatorClipInfo[] clips = anim.GetCurrentAnimatorClipInfo (0);
			float clipLength = clips [0].clip.length;


			LeanTween.delayedCall (clipLength * 0.25f, () => {

				anim.gameObject.SetActive(false); 

			});

			m_Open = null;
		}


	}


}
