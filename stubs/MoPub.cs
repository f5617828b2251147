// Stand-in for the MoPub ads SDK (an ad service, not rebuilt): a requested unit loads at once;
// showing a loaded rewarded unit fires its shown event; showing an interstitial fires shown, then
// dismissed; showing a unit that is not loaded fires the failure event.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPubManager
{
    public static event Action<string> onRewardedVideoLoadedEvent;
    public static event Action<string> onRewardedVideoShownEvent;
    public static event Action<string> onRewardedVideoExpiredEvent;
    public static event Action<string> onRewardedVideoFailedToPlayEvent;
    public static event Action<string> onRewardedVideoFailedEvent;
    public static event Action<string> onInterstitialLoadedEvent;
    public static event Action<string> onInterstitialFailedEvent;
    public static event Action<string> onInterstitialExpiredEvent;
    public static event Action<string> onInterstitialShownEvent;
    public static event Action<string> onInterstitialClickedEvent;
    public static event Action<string> onInterstitialDismissedEvent;

    internal static void Fire(Action<string> handler, string adUnitId)
    {
        handler?.Invoke(adUnitId);
    }

    internal static void RewardedLoaded(string id) { Fire(onRewardedVideoLoadedEvent, id); }
    internal static void RewardedShown(string id) { Fire(onRewardedVideoShownEvent, id); }
    internal static void RewardedFailedToPlay(string id) { Fire(onRewardedVideoFailedToPlayEvent, id); }
    internal static void InterstitialLoaded(string id) { Fire(onInterstitialLoadedEvent, id); }
    internal static void InterstitialFailed(string id) { Fire(onInterstitialFailedEvent, id); }
    internal static void InterstitialShown(string id) { Fire(onInterstitialShownEvent, id); }
    internal static void InterstitialDismissed(string id) { Fire(onInterstitialDismissedEvent, id); }
}

public class MoPubMediationSetting : Dictionary<string, object>
{
    public MoPubMediationSetting(string adVendor)
    {
        Add("adVendor", adVendor);
    }
}

public static class MoPub
{
    static readonly HashSet<string> loaded = new HashSet<string>();

    /// <summary>
    /// Empty body; the real SDK sets up the native ad network plugins here.
    /// </summary>
    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void initializeRewardedVideo()
    {
    }

    public static void requestRewardedVideo(string adUnitId, List<MoPubMediationSetting> mediationSettings, string keywords, double latitude, double longitude, string customerId)
    {
        // The loaded event fires synchronously inside this call, before it returns. The real SDK
        // loads over the network and fires the event later.
        loaded.Add("rewarded " + adUnitId);
        MoPubManager.RewardedLoaded(adUnitId);
    }

    public static void showRewardedVideo(string adUnitId)
    {
        if (loaded.Remove("rewarded " + adUnitId))
        {
            Debug.Log("MoPub: rewarded video " + adUnitId + " shown");
            MoPubManager.RewardedShown(adUnitId);
        }
        else
        {
            MoPubManager.RewardedFailedToPlay(adUnitId);
        }
    }

    public static void requestInterstitialAd(string adUnitId, string keywords)
    {
        loaded.Add("interstitial " + adUnitId);
        MoPubManager.InterstitialLoaded(adUnitId);
    }

    public static void showInterstitialAd(string adUnitId)
    {
        if (loaded.Remove("interstitial " + adUnitId))
        {
            Debug.Log("MoPub: interstitial " + adUnitId + " shown");
            MoPubManager.InterstitialShown(adUnitId);
            MoPubManager.InterstitialDismissed(adUnitId);
        }
        else
        {
            MoPubManager.InterstitialFailed("no interstitial loaded for " + adUnitId);
        }
    }
}
