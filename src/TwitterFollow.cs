/*
 * Opens the Twitter follow page for one account through Application.OpenURL.
 */
using UnityEngine;

public class TwitterFollow : MonoBehaviour
{
    // REFERENCE: https://dev.twitter.com/web/follow-button/web-intent
    public void GoToTwitter()
    {
        Application.OpenURL("https://twitter.com/intent/follow?user_id=YOUR_TWITTER_USER_ID");
    }
}
