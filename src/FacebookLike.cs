using UnityEngine;

public class FacebookLike : MonoBehaviour {

	static string page_id_number = "FACEBOOK_PAGE_ID";

	static string facebookApp = "fb://page/"+page_id_number;
	static string facebookAppIOS = "fb://profile/" + page_id_number;
	static string facebookAddress = "https://facebook.com/" + page_id_number;


	public void OpenFacebookPage()
	{
		// Opens the app link, then also the web address if at most one second of real time passed
		// between the checks (an app that opens holds the game past that).
		float time = Time.realtimeSinceStartup;
		Application.OpenURL(facebookApp);
		if (Time.realtimeSinceStartup - time <= 1f)
			Application.OpenURL(facebookAddress);
		
	}




}
