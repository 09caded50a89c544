using UnityEngine;
using EasyMobile;

public class RateUs : MonoBehaviour {



	/// <summary>
	/// Uses the native rating prompt when available; otherwise opens the Google Play listing on any
	/// platform.
	/// </summary>
	public void RequestRating()
	{
		// Check that rating request flow is available on the current platform.
		if (MobileNativeRatingRequest.CanRequestRating())
		{
			MobileNativeRatingRequest.RequestRating();
		}
		else
		{
			// Open app store page for user to rate the app
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.elsavan.elev8.test&hl=en");
		}
	}
}
