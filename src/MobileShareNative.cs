/*
 * Button handlers for native sharing through EasyMobile: plain text, a fixed URL, and screenshots.
 * Two-step sharing first runs SaveScreenshot, which stores the returned path. ShareScreenshot can
 * send that file only afterwards; until then it shows an alert. One-step sharing captures and
 * shares in one call. Both screenshot coroutines wait for the end of the frame, so the capture
 * holds the fully rendered frame.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using EasyMobile;

public class MobileShareNative : MonoBehaviour
{


	/// <summary>
	/// Null until CRSaveScreenshot finishes; ShareScreenshot tests it before sharing.
	/// </summary>
	private string TwoStepScreenshotPath;          // Path of the saved screenshot
	private string TwoStepScreenshotName = "Ev8_Screenshot";
	private string OneStepScreenshotName = "Ev8_OneStepScreenshot";

	private string sampleMessage = "Can you beat this score? #Elev8";
	private string sampleText = "Hello from zalbeNo Games!";
	private string sampleURL = "http://zalbenogames.com/";

	//
	// Button Listeners
	//

	public void ShareText()
	{
		MobileNativeShare.ShareText(sampleText);
	}

	public void ShareURL()
	{
		MobileNativeShare.ShareURL(sampleURL);
	}

	//
	// Two-Step Screenshot Sharing
	// 

	public IEnumerator SaveScreenshot(float startX, float startY, float width, float height)
	{
		yield return StartCoroutine(CRSaveScreenshot(startX, startY, width, height));
	}

	public void ShareScreenshot()
	{
		if (!(string.IsNullOrEmpty(TwoStepScreenshotPath)))
		{
			MobileNativeShare.ShareImage(TwoStepScreenshotPath, sampleMessage);
		}
		else
		{
			MobileNativeUI.Alert("Alert", "No saved screenshot was found.");
		}
	}

	public Texture2D loadSavedScreenshot()
	{
		string myPath = Application.persistentDataPath;
		byte[] fileData;
		// File.ReadAllBytes throws if no file with the two-step name exists yet in
		// persistentDataPath.
		fileData = File.ReadAllBytes (myPath + Path.DirectorySeparatorChar + TwoStepScreenshotName + ".png");
		// LoadImage replaces this starting size with the PNG's own dimensions.
		Texture2D myTexture = new Texture2D (73, 73);
		myTexture.LoadImage(fileData);
		return myTexture;
	}



	//
	// One-Step Screenshot Sharing
	//

	public void OneStepSharing()
	{
		StartCoroutine(CROneStepSharing());
	}



	//
	// Coroutines
	//

	IEnumerator CRSaveScreenshot(float startX, float startY, float width, float height)
	{
		yield return new WaitForEndOfFrame();
		TwoStepScreenshotPath = MobileNativeShare.SaveScreenshot(startX, startY, width, height, TwoStepScreenshotName);
	}



	IEnumerator CROneStepSharing()
	{
		yield return new WaitForEndOfFrame();
		// Share screenshot
		string savedFilepath = MobileNativeShare.ShareScreenshot(OneStepScreenshotName, sampleMessage);
		Debug.Log(savedFilepath);
	}

}
