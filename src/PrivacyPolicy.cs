/*
 * Opens the privacy policy web page when GoToPrivacyPolicy is called.
 */
using UnityEngine;

public class PrivacyPolicy : MonoBehaviour {

	public PrivacyPolicy() {
    }

    public void GoToPrivacyPolicy() {
        Application.OpenURL("http://studio.example/privacy-policy.html");
    }
}
