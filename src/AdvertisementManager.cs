/*
 * Chooses and shows banner, interstitial and rewarded ads through EasyMobile's AdManager. It reads
 * per-format lists of network ids from JSON fetched in Start, and falls back to built-in lists
 * when the download or parse fails. Show requests record adPurpose. When EasyMobile later raises a
 * rewarded-ad event, the handlers pass the result to HandleShowResult, which reads adPurpose to
 * either continue or end the game or grant currency, then resets it. GameManager, UIManager and
 * MainMenuController on this GameObject, plus the AudioManager on GameManager's audio object,
 * supply player data, UI and muting.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using EasyMobile;
using TMPro;

public class AdvertisementManager : MonoBehaviour {
	public GameObject curtain;
	public GameObject isAutoLoadInfo;
	public Text defaultBannerAdNetwork;
	public Text defaultInterstitialAdNetwork;
	public Text defaultRewardedAdNetwork;
	/// <summary>
	/// Each element needs a TextMeshProUGUI component, because updateEarningsText writes the
	/// current reward amount into every one of them.
	/// </summary>
	public GameObject[] AdEarningsText;
	
	/// <summary>
	/// Null until the Start coroutine finishes the download and fallback; after that it is always
	/// set, and the Show methods read it.
	/// </summary>
	private AdNetworkConfig adConfig;

	/// <summary>
	/// Tuning for getCurrencyToRewardFromAd: the reward is floor(base + sqrt(lifetime earned) ×
	/// factor), capped at the max amount.
	/// </summary>
	public float AD_REWARD_BASE_CURRENCY_AMOUNT = 10;
	public float AD_REWARD_CURRENCY_FACTOR = 0.33f;
	public int AD_REWARD_MAX_AMOUNT = 20;

	public enum AD_PURPOSE {CONTINUE_GAME, EARN_CURRENCY};
	
	/// <summary>
	/// Kept between the show call and EasyMobile's completion event, because the event does not
	/// carry the purpose; HandleShowResult resets it afterwards.
	/// </summary>
	private AD_PURPOSE adPurpose = AD_PURPOSE.EARN_CURRENCY;

	/// <summary>
	/// Ordered lists of ad network ids, each cast to the matching EasyMobile network enum;
	/// JsonUtility fills them from JSON keys with the same field names. Interstitial and rewarded
	/// lists are tried in order as a priority, while the banner list is sampled at random.
	/// </summary>
	private class AdNetworkConfig {
		public int[] bannerAds = new int[]{2, 1, 0};
		public int[] interstitialAdNetwork = new int[]{3, 5, 2, 1, 0};
		public int[] rewardedAdNetwork = new int[]{5, 3, 2, 1, 0};
	}
	
	
	/// <summary>
	/// Subscribes to the static AdManager events while enabled; OnDisable removes the same
	/// handlers, so a disabled component is not called.
	/// </summary>
	void OnEnable()
    {
        AdManager.RewardedAdCompleted += AdManager_RewardedAdCompleted;
        AdManager.RewardedAdSkipped += AdManager_RewardedAdSkipped;
        AdManager.InterstitialAdCompleted += AdManager_InterstitialAdCompleted;
    }

    void OnDisable()
    {
        AdManager.RewardedAdCompleted -= AdManager_RewardedAdCompleted;
        AdManager.RewardedAdSkipped -= AdManager_RewardedAdSkipped;
        AdManager.InterstitialAdCompleted -= AdManager_InterstitialAdCompleted;
    }

	/// <summary>
	/// Only restores audio, and skips that when the player's saved setting is muted.
	/// </summary>
	void AdManager_InterstitialAdCompleted (EasyMobile.InterstitialAdNetwork arg1, EasyMobile.AdLocation arg2)
	{
        Debug.Log ("Interstitial ad completed!");
		if (!this.gameObject.GetComponent<GameManager>().playerData.playerState.isMuted) {
			this.gameObject.GetComponent<GameManager>().AudioGameObject.GetComponent<AudioManager>().UnmuteAudio();
        }
	}

    /// <summary>
    /// Both rewarded events are mapped onto Unity Advertisements' ShowResult, so a single handler
    /// covers them.
    /// </summary>
    void AdManager_RewardedAdCompleted(RewardedAdNetwork arg1, AdLocation arg2)
    {
        HandleShowResult(UnityEngine.Advertisements.ShowResult.Finished);
    }

    void AdManager_RewardedAdSkipped(RewardedAdNetwork arg1, AdLocation arg2)
    {
        HandleShowResult(UnityEngine.Advertisements.ShowResult.Skipped);
    }

	/// <summary>
	/// Runs as a coroutine that waits for the config download and then parses it; the time-based
	/// query value makes each request URL different.
	/// </summary>
	IEnumerator Start() {
		WWW adsWww = new WWW("http://adconfig.example/game_data/elev8/ads.json?r=" + System.DateTime.Now.ToFileTime());
		yield return adsWww;
		
		Debug.Log("Got ads: " + adsWww.text);
		
		bool loadedJson = false;
		
		if (string.IsNullOrEmpty(adsWww.error)) {
			try {
				// A parse exception or a download error leaves loadedJson false, so the default
				// lists below are used.
				adConfig = JsonUtility.FromJson<AdNetworkConfig>(adsWww.text);
				loadedJson = true;
			} catch (Exception){
				loadedJson = false;
			}
		}
		
		if (!loadedJson) {
			adConfig = new AdNetworkConfig();
		}
		
		AdSettings.DefaultAdNetworks defaultNetworks = new AdSettings.DefaultAdNetworks(BannerAdNetwork.None, InterstitialAdNetwork.None, RewardedAdNetwork.None);
		defaultNetworks = EM_Settings.Advertising.AndroidDefaultAdNetworks;
	}
	
	void Update () {
		
	}
	
	
	public void ShowBannerAd() {
		if (AdManager.IsAdRemoved()) {
			Debug.Log ("Ads were removed.");
			return;
		}
		
		if (adConfig.bannerAds.Length == 0) {
			Debug.Log("No banner ads in config.");
			return;
		}
		
		// Random.Range with int arguments excludes the upper bound, so with three ids the index is
		// 0, 1 or 2.
		int rndIndex = UnityEngine.Random.Range(0, adConfig.bannerAds.Length);
		int adId = adConfig.bannerAds[rndIndex];
		BannerAdNetwork chosenBannerAdNetwork = (BannerAdNetwork)Enum.ToObject(typeof(BannerAdNetwork), adId);

		AdManager.ShowBannerAd(chosenBannerAdNetwork, BannerAdPosition.Bottom, BannerAdSize.SmartBanner);
	}
	
	public void HideBannerAd() {
		AdManager.HideBannerAd();
	}
	
	public void LoadInterstitialAd(){		
		if (AdManager.IsAutoLoadDefaultAds())
		{
            Debug.Log("AutoLoadDefaultAds is currently enabled. Ads will be loaded automatically in background without you having to do anything.");
		}
		
		// Explicitly load the default interstitial ad.
		AdManager.LoadInterstitialAd();
	}
	
	public void ShowInterstitialAd() {
		adPurpose = AD_PURPOSE.EARN_CURRENCY;
		if (AdManager.IsAdRemoved()) {
			Debug.Log ("Ads were removed.");
			return;
		}
		
		if (adConfig.interstitialAdNetwork.Length == 0) {
			Debug.Log("Interstitials are removed in config!");
			return;
		}
		

		// Walks the list in order and shows the first network that reports a ready ad; if none is
		// ready, nothing is shown.
		for (int index=0; index<adConfig.interstitialAdNetwork.Length; index++) {
			int adId = adConfig.interstitialAdNetwork[index];
			EasyMobile.InterstitialAdNetwork chosenInterstitialAdNetwork = (EasyMobile.InterstitialAdNetwork)Enum.ToObject(typeof(EasyMobile.InterstitialAdNetwork), adId);
			if (AdManager.IsInterstitialAdReady(chosenInterstitialAdNetwork, AdLocation.Default)) {
				AdManager.ShowInterstitialAd(chosenInterstitialAdNetwork, AdLocation.Default);
				return;
			}
		}
	}
	
	public void ShowInterstitialAdInterval(){
		int t = this.gameObject.GetComponent<GameManager>().playerData.playerState.NumberOfPlayThroughs;
		if (AdManager.IsAdRemoved()) {
			Debug.Log ("Ads were removed.");
			return;
		}
		if (AdManager.IsInterstitialAdReady()) {
			// Shows an ad only on play-through counts that are non-zero multiples of three: counts
			// 3 and 6 show one, while 0, 4 and 5 do not.
			if((t!=0)&(t%3==0)){
				ShowInterstitialAd();
			}
			else{
				Debug.Log("No ad shown this round");
				return;
			}
		} else {
			Debug.Log("Interstitial ad is not loaded.");
			return;			
		}
	}

	public void LoadRewardedAd() {		
		if (AdManager.IsAutoLoadDefaultAds())
		{
            Debug.Log("AutoLoadDefaultAds is currently enabled. Ads will be loaded automatically in background without you having to do anything.");
		}
		// Explicitly load the default rewarded ad.
		AdManager.LoadRewardedAd();
	}
	
	/// <summary>
	/// When no rewarded ad can be started, the game continues at once with continueOrEndGame(true),
	/// as if the ad had finished.
	/// </summary>
	public void ShowRewardedAdInGame() {
		adPurpose = AD_PURPOSE.CONTINUE_GAME;
		if (!showRewardedAd()) {
			this.gameObject.GetComponent<GameManager>().continueOrEndGame(true);
		} 
	}
	
	/// <summary>
	/// Returns true only after starting an ad. Before showing, it mutes audio, which
	/// HandleShowResult restores, and records the view in player data. Returns false for an empty
	/// list or when no listed network is ready.
	/// </summary>
	private bool showRewardedAd() {
		if (adConfig.rewardedAdNetwork.Length == 0) {
			Debug.Log("Rewarded ads are removed in config!");
			return false;
		}

		for (int index=0; index<adConfig.rewardedAdNetwork.Length; index++) {
			int adId = adConfig.rewardedAdNetwork[index];
			RewardedAdNetwork chosenRewardedAdNetwork = (RewardedAdNetwork)Enum.ToObject(typeof(RewardedAdNetwork), adId);
			
			if (AdManager.IsRewardedAdReady(chosenRewardedAdNetwork, AdLocation.Default)) {
				this.gameObject.GetComponent<GameManager>().AudioGameObject.GetComponent<AudioManager>().MuteAudio();
				this.gameObject.GetComponent<GameManager>().playerData.watchedAd();
				AdManager.ShowRewardedAd(chosenRewardedAdNetwork, AdLocation.Default);
				return true;
			}

		}
		return false;
	}
	
	public void ShowRewardedAdOutOfGame() {
		adPurpose = AD_PURPOSE.EARN_CURRENCY;

		// Hides the fly-in panel by clearing its Animator's Enable flag; the result of
		// showRewardedAd is ignored here, so nothing else happens when no ad is ready.
		this.gameObject.GetComponent<MainMenuController>().AdFlyinPanel.GetComponent<Animator>().SetBool("Enable", false);
		showRewardedAd();
	}

	public void RemoveAds()
	{
		AdManager.RemoveAds();
        Debug.Log ("Ads were removed. Future ads won't be shown except rewarded ads.");
	}

	public void ResetRemoveAds()
	{
		AdManager.ResetRemoveAds();
		Debug.Log ("Remove Ads status was reset. Ads will be shown normally.");
	}
	
	public int getCurrencyToRewardFromAd() {

		float lifetimeCurrencyEarned = gameObject.GetComponent<GameManager>().playerData.playerState.lifetimeCurrencyEarned;
		
		// Example with the default fields: 900 lifetime currency gives floor(10 + 30 × 0.33) =
		// floor(19.9) = 19, while 1600 gives floor(23.2) = 23, which is capped to 20.
		int currencyToReward = (int)(Mathf.Floor(AD_REWARD_BASE_CURRENCY_AMOUNT + Mathf.Sqrt(lifetimeCurrencyEarned) * AD_REWARD_CURRENCY_FACTOR));

		if(currencyToReward > AD_REWARD_MAX_AMOUNT){
            currencyToReward = AD_REWARD_MAX_AMOUNT;
		}

		return currencyToReward;
	}
	
	
	public void updateEarningsText() {
		foreach(GameObject goText in AdEarningsText) {
			// Recomputes the reward for each text object, so all of them show the same value taken
			// from current player data.
			goText.GetComponent<TextMeshProUGUI>().text = getCurrencyToRewardFromAd().ToString();
		}
		
	}


	void HandleShowResult(UnityEngine.Advertisements.ShowResult result)
	{
        //Only if the game was muted because of sdk, only then unmute audio on ad complete. 
        //Otherwise, if the player denvr wanted to get the game muted, he shall not be forced to be listening to the audio.
		if (!this.gameObject.GetComponent<GameManager>().playerData.playerState.isMuted) {
			this.gameObject.GetComponent<GameManager>().AudioGameObject.GetComponent<AudioManager>().UnmuteAudio();
        }
		
		// For an in-game continue, Finished and Failed both pass true to continueOrEndGame and
		// Skipped passes false. For currency, only Finished grants anything.
		switch (result)
		{
		case UnityEngine.Advertisements.ShowResult.Finished:
			Debug.Log("The ad was successfully shown.");
			if (adPurpose == AD_PURPOSE.CONTINUE_GAME)
				this.gameObject.GetComponent<GameManager>().continueOrEndGame(true);
			else if (adPurpose == AD_PURPOSE.EARN_CURRENCY) {
				// Currency is added and the player state saved immediately; the on-screen total is
				// refreshed only when a MainMenuPanel object exists in the scene.
				this.gameObject.GetComponent<GameManager>().playerData.updateCurrency(getCurrencyToRewardFromAd());
				this.gameObject.GetComponent<GameManager>().playerData.SavePlayerState();
				if (GameObject.Find("MainMenuPanel") != null)
					this.gameObject.GetComponent<UIManager>().updateTotalCurrency();
			}
			break;
		case UnityEngine.Advertisements.ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			if (adPurpose == AD_PURPOSE.CONTINUE_GAME)
				this.gameObject.GetComponent<GameManager>().continueOrEndGame(false);
				
			break;
		case UnityEngine.Advertisements.ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			if (adPurpose == AD_PURPOSE.CONTINUE_GAME)
				this.gameObject.GetComponent<GameManager>().continueOrEndGame(true);
				
			break;
		}

		// Resetting here means a later event with no new show request grants currency by default.
		adPurpose = AD_PURPOSE.EARN_CURRENCY;
	}				
}
