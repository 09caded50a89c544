/*
 * Opens the device's mail app through a mailto URL with a support address, a subject and a
 * template body.
 */
using UnityEngine;

public class SupportEmail : MonoBehaviour
{
    public void SendSupportEmail()
    {
        string email = "support@gamestudio.example";
        string subject = MyEscapeURL("Subject Here");
        string body = MyEscapeURL("Thank you for taking the time to contact us.  If you are reporting an issue with the app Elev8, please include the following information. \r\r\nDevice make and model: \r\nOS version number: \r\nDetailed description of problem: \r\r\nWe hope you enjoy the game!\r\r\n");

        // use Application.OpenURL to launch email
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    // http://answers.unity3d.com/questions/581582/how-can-you-use-spaces-in-ios-application-openurl.html
    private string MyEscapeURL (string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }
}
