// Stand-in for Easy Mobile's advertising (AdManager and its network, position, size and location types): every network has an ad ready, and showing one prints it and completes it at once (a test may have the player skip the next rewarded ad).
using System;
using UnityEngine;

namespace EasyMobile
{
    public enum BannerAdNetwork { None = 0, AdColony, AdMob, Chartboost, Heyzap, UnityAds }
    public enum InterstitialAdNetwork { None = 0, AdColony, AdMob, Chartboost, Heyzap, UnityAds }
    public enum RewardedAdNetwork { None = 0, AdColony, AdMob, Chartboost, Heyzap, UnityAds }

    public enum BannerAdPosition { Top, Bottom }

    public sealed class BannerAdSize
    {
        public static readonly BannerAdSize SmartBanner = new BannerAdSize("SmartBanner");
        readonly string name;
        BannerAdSize(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public sealed class AdLocation
    {
        public static readonly AdLocation Default = new AdLocation();
        AdLocation() { }
    }

    /// <summary>Ads without an ad service: None is no network and never has an ad; every other network always has one.</summary>
    public static class AdManager
    {
        static bool adRemoved, skipNextRewardedAd;

        public static event Action<InterstitialAdNetwork, AdLocation> InterstitialAdCompleted;
        public static event Action<RewardedAdNetwork, AdLocation> RewardedAdCompleted;
        public static event Action<RewardedAdNetwork, AdLocation> RewardedAdSkipped;

        static AdManager()
        {
            EngineHost.OnReset += () => { adRemoved = skipNextRewardedAd = false; InterstitialAdCompleted = null; RewardedAdCompleted = null; RewardedAdSkipped = null; };
        }

        static AdSettings.DefaultAdNetworks Defaults => EM_Settings.Advertising.AndroidDefaultAdNetworks;

        public static bool IsAutoLoadDefaultAds() => true;

        public static void LoadInterstitialAd() => Debug.Log("Ad: interstitial (" + Defaults.InterstitialAdNetwork + ") loaded");
        public static void LoadRewardedAd() => Debug.Log("Ad: rewarded (" + Defaults.RewardedAdNetwork + ") loaded");

        public static bool IsInterstitialAdReady() => IsInterstitialAdReady(Defaults.InterstitialAdNetwork, AdLocation.Default);
        public static bool IsInterstitialAdReady(InterstitialAdNetwork network, AdLocation location) => network != InterstitialAdNetwork.None;
        public static bool IsRewardedAdReady(RewardedAdNetwork network, AdLocation location) => network != RewardedAdNetwork.None;

        public static void ShowInterstitialAd(InterstitialAdNetwork network, AdLocation location)
        {
            if (adRemoved) { Debug.Log("Ad: interstitial not shown, ads were removed"); return; }
            if (network == InterstitialAdNetwork.None) { Debug.Log("Ad: interstitial not shown, no network"); return; }
            Debug.Log("Ad: interstitial (" + network + ") shown");
            InterstitialAdCompleted?.Invoke(network, location);
        }

        /// <summary>Rewarded ads are shown even after RemoveAds, as the player asks for them.</summary>
        public static void ShowRewardedAd(RewardedAdNetwork network, AdLocation location)
        {
            if (network == RewardedAdNetwork.None) { Debug.Log("Ad: rewarded not shown, no network"); return; }
            Debug.Log("Ad: rewarded (" + network + ") shown");
            if (skipNextRewardedAd) { skipNextRewardedAd = false; Debug.Log("Ad: rewarded skipped"); RewardedAdSkipped?.Invoke(network, location); return; }
            RewardedAdCompleted?.Invoke(network, location);
        }

        /// <summary>Test hook: the player skips the next rewarded ad before its end.</summary>
        public static void SkipNextRewardedAdForTest() => skipNextRewardedAd = true;

        public static void ShowBannerAd(BannerAdNetwork network, BannerAdPosition position, BannerAdSize size)
        {
            if (adRemoved) { Debug.Log("Ad: banner not shown, ads were removed"); return; }
            if (network == BannerAdNetwork.None) { Debug.Log("Ad: banner not shown, no network"); return; }
            Debug.Log("Ad: banner (" + network + ") shown at " + position + ", " + size);
        }

        public static void HideBannerAd() => Debug.Log("Ad: banner hidden");

        public static bool IsAdRemoved() => adRemoved;
        public static void RemoveAds() => adRemoved = true;
        public static void ResetRemoveAds() => adRemoved = false;
    }
}
