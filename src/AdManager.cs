/*
 * Shows rewarded videos and interstitials through MoPub. For rewarded video it prefers the Unity
 * Ads placement "rewardedVideo" when that is ready. Start merges the ad unit IDs, loads the
 * plugins, builds mediation settings and requests ads. MoPub load events then push unit IDs into
 * the loaded lists, and those lists are the readiness check. Showing takes the first loaded ID and
 * clears the list, while expiry and failure handlers empty it and request again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null before the first frame and points at the last AdManager to
    /// start.
    /// </summary>
    public static AdManager instance;
    /// <summary>
    /// Filled by onRewardedVideoLoadedEvent. A non-empty list means a MoPub rewarded video can be
    /// shown, and it keeps FetchVideos from sending new requests.
    /// </summary>
    public List<string> rewardedVideoAdUnitsLoaded;
    public List<string> interstitialAdUnitsLoaded;

    /// <summary>
    /// Null until Start fills them, so FetchVideos and FetchInterstitials need Start to have run
    /// first.
    /// </summary>
    private string[] allRewardedVideoAdUnits;
    private string[] allInterstitialAdUnits;
    private List<MoPubMediationSetting> mediationSettings;
    private Dictionary<string, string[]> _rewardedVideoDict;
    private Dictionary<string, string[]> _interstitialDict;

    /// <summary>
    /// Creating the collections in the constructor means they already exist when Start and the
    /// event handlers first use them.
    /// </summary>
    public AdManager()
    {
        rewardedVideoAdUnitsLoaded = new List<string>();
        interstitialAdUnitsLoaded = new List<string>();
        mediationSettings = new List<MoPubMediationSetting>();
        _rewardedVideoDict = new Dictionary<string, string[]>
        {
            { "Rewarded", new string[] { "YOUR_REWARDED_AD_UNIT_ID" } }
        };
        _interstitialDict = new Dictionary<string, string[]>
        {
            { "Interstitial", new string[] { "YOUR_INTERSTITIAL_AD_UNIT_ID" } }
        };
    }

    void Start()
    {
        instance = this;
        
        MoPubManager.onRewardedVideoLoadedEvent += onRewardedVideoLoadedEvent;
        MoPubManager.onRewardedVideoShownEvent += onRewardedVideoSucceed;
        MoPubManager.onRewardedVideoExpiredEvent += onRewardedVideoExpired;
        MoPubManager.onRewardedVideoFailedToPlayEvent += onRewardedVideoFailedToPlay;

        MoPubManager.onRewardedVideoFailedEvent += onRewardedVideoFailedEvent;

        MoPubManager.onInterstitialLoadedEvent += onInterstitialLoaded;
        MoPubManager.onInterstitialFailedEvent += onInterstitialFailed;
        MoPubManager.onInterstitialExpiredEvent += onInterstitialExpired;
        MoPubManager.onInterstitialShownEvent += onInterstitialShown;
        MoPubManager.onInterstitialClickedEvent += onInterstitialClicked;
        MoPubManager.onInterstitialDismissedEvent += onInterstitialDismissed;
        allRewardedVideoAdUnits = new string[0];
        allInterstitialAdUnits = new string[0];
        // Union drops duplicates across the groups: values {"A","B"} and {"B","C"} give
        // {"A","B","C"}.
        foreach (var adUnits in _rewardedVideoDict.Values)
        {
            allRewardedVideoAdUnits = allRewardedVideoAdUnits.Union(adUnits).ToArray();
        }
        foreach (var adUnits in _interstitialDict.Values)
        {
            allInterstitialAdUnits = allInterstitialAdUnits.Union(adUnits).ToArray();
        }
        
        // Plugins are loaded first, and SetMediationSettings runs before FetchVideos, which passes
        // the settings with each request.
        MoPub.loadRewardedVideoPluginsForAdUnits(allRewardedVideoAdUnits);
        MoPub.loadInterstitialPluginsForAdUnits(allInterstitialAdUnits);
        SetMediationSettings();

        // Rewarded video is initialized only when at least one rewarded unit exists.
        if (!IsAdUnitArrayNullOrEmpty(allRewardedVideoAdUnits))
        {
            MoPub.initializeRewardedVideo();
        }

        // Both loaded lists are still empty here, so each fetch sends a request for every unit.
        FetchVideos();
        FetchInterstitials();
    }

    // The MoPub events are static, so a destroyed AdManager, such as the one of a scene that was
    // loaded again, must stop handling them.
    void OnDestroy()
    {
        MoPubManager.onRewardedVideoLoadedEvent -= onRewardedVideoLoadedEvent;
        MoPubManager.onRewardedVideoShownEvent -= onRewardedVideoSucceed;
        MoPubManager.onRewardedVideoExpiredEvent -= onRewardedVideoExpired;
        MoPubManager.onRewardedVideoFailedToPlayEvent -= onRewardedVideoFailedToPlay;
        MoPubManager.onRewardedVideoFailedEvent -= onRewardedVideoFailedEvent;
        MoPubManager.onInterstitialLoadedEvent -= onInterstitialLoaded;
        MoPubManager.onInterstitialFailedEvent -= onInterstitialFailed;
        MoPubManager.onInterstitialExpiredEvent -= onInterstitialExpired;
        MoPubManager.onInterstitialShownEvent -= onInterstitialShown;
        MoPubManager.onInterstitialClickedEvent -= onInterstitialClicked;
        MoPubManager.onInterstitialDismissedEvent -= onInterstitialDismissed;
    }

    private void SetMediationSettings()
    {
        var chartboostSettings = new MoPubMediationSetting("Chartboost");
        chartboostSettings.Add("customId", "the-user-id");

        var vungleSettings = new MoPubMediationSetting("Vungle");
        vungleSettings.Add("userId", "the-user-id");
        vungleSettings.Add("cancelDialogBody", "Cancel Body");
        vungleSettings.Add("cancelDialogCloseButton", "Shut it Down");
        vungleSettings.Add("cancelDialogKeepWatchingButton", "Watch On");
        vungleSettings.Add("cancelDialogTitle", "Cancel Title");

        mediationSettings.Add(chartboostSettings);
        mediationSettings.Add(vungleSettings);
    }

    /// <summary>
    /// Checks the Unity Ads placement first, then whether any MoPub rewarded unit has loaded.
    /// </summary>
    public bool HasRewardedVideoReady()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            return true;
        }

        return (rewardedVideoAdUnitsLoaded.Count > 0);
    }
    public bool HasIntersitialReady()
    {
        return (interstitialAdUnitsLoaded.Count > 0);
    }

    public void ShowRewardedVideo()
    {
        // Logged on every call, whether or not an ad is then shown.
        AnalyticsManager.LogGAetMX("WatchVideo", 1f);
        if (HasRewardedVideoReady())
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                
                // The result comes back through HandleShowResult, which routes it into the same
                // handlers the MoPub events use.
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResult;
                Advertisement.Show("rewardedVideo",options);
            }
            else if (rewardedVideoAdUnitsLoaded.Count > 0)
            {
                // Only the first loaded unit is shown and the whole list is cleared. With
                // ["A","B"] loaded, "A" plays and the list becomes empty, so the next FetchVideos
                // requests every unit again.
                string moPubKey = rewardedVideoAdUnitsLoaded[0];
                rewardedVideoAdUnitsLoaded.Clear();
                MoPub.showRewardedVideo(moPubKey);
            }
        }
        else
        {
            if (rewardedVideoAdUnitsLoaded.Count > 0)
            {
                string moPubKey = rewardedVideoAdUnitsLoaded[0];
                rewardedVideoAdUnitsLoaded.Clear();
                MoPub.showRewardedVideo(moPubKey);
            }
            else
            {
                AnalyticsManager.LogGAetMX("NoVideoFound",1f);
            }
               
        }
    }
    public void showInterstitial()
    {
        if(HasIntersitialReady())
        {
            // Shows the first loaded unit and drops the rest; no new request is made here.
            MoPub.showInterstitialAd(interstitialAdUnitsLoaded[0]);
            interstitialAdUnitsLoaded.Clear();
        }
    }

    public void FetchVideos()
    {
        // Requests go out only when nothing is loaded, so a ready ad is never replaced. Results
        // arrive later through onRewardedVideoLoadedEvent.
        if (rewardedVideoAdUnitsLoaded.Count <= 0)
        {
            rewardedVideoAdUnitsLoaded = new List<string>();
            foreach (var item in allRewardedVideoAdUnits)
            {
                MoPub.requestRewardedVideo(item, mediationSettings, null, 99999, 99999, null);
            }
        }
    }
    public void FetchInterstitials()
    {
        // Same rule as FetchVideos: no requests while an interstitial is loaded, and loads arrive
        // through onInterstitialLoaded.
        if(interstitialAdUnitsLoaded.Count <= 0)
        {
            interstitialAdUnitsLoaded = new List<string>();
            foreach (var item in allInterstitialAdUnits)
            {
                MoPub.requestInterstitialAd(item, string.Empty);
            }
        }
    }

    private static bool IsAdUnitArrayNullOrEmpty(string[] adUnitArray)
    {
        return (adUnitArray == null || adUnitArray.Length == 0);
    }

    void onRewardedVideoLoadedEvent(string adUnitId)
    {
        rewardedVideoAdUnitsLoaded.Add(adUnitId);
    }

    /// <summary>
    /// Finished grants the reward. Skipped and Failed both go to onRewardedVideoFailedToPlay, so a
    /// skipped Unity Ads video also empties the MoPub list and requests every unit again.
    /// </summary>
    public void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                onRewardedVideoSucceed(String.Empty);
                break;
            case ShowResult.Skipped:
                onRewardedVideoFailedToPlay(String.Empty);
                break;
            case ShowResult.Failed:
                onRewardedVideoFailedToPlay(String.Empty);
                break;
        }
    }

    /// <summary>
    /// Needs GameManager.instance to exist, and adUnitId is empty when the video came from Unity
    /// Ads. The extra life is saved before mode 0 spawns the player or any other mode shows the
    /// menu.
    /// </summary>
    public void onRewardedVideoSucceed(string adUnitId)
    {
        Debug.Log("onRewardedVideoSucceed " + adUnitId);
        GameManager.instance.extralife = true;
        GameManager.instance.SaveProgress();
        if (GameManager.instance.rewardedVideoMode == 0)
        {
            GameManager.instance.SpawnPlayer();
        }
        else
        {
            GameManager.instance.ShowMenu();
        }
    }

    public void onRewardedVideoExpired(string adUnitId)
    {
        // Replacing the list leaves it empty, which lets FetchVideos pass its guard and request
        // every unit again.
        rewardedVideoAdUnitsLoaded = new List<string>();
        FetchVideos();
    }

    public void onRewardedVideoFailedToPlay(string adUnitId)
    {
        rewardedVideoAdUnitsLoaded = new List<string>();
        FetchVideos();
    }

    public void onRewardedVideoFailed(string error)
    {
        Debug.Log("Failed");
    }

    void onRewardedVideoFailedEvent(string errorMsg)
    {
    }

    void onInterstitialLoaded(string adUnitId)
    {
        interstitialAdUnitsLoaded.Add(adUnitId);
    }
    void onInterstitialFailed(string errorMsg)
    {
        // Emptying the list before fetching means each failure sends a new round of requests for
        // every interstitial unit.
        interstitialAdUnitsLoaded = new List<string>();
        FetchInterstitials();
    }
    void onInterstitialExpired(string adUnitId)
    {
        interstitialAdUnitsLoaded = new List<string>();
        FetchInterstitials();
    }
    /// <summary>
    /// These three handlers only log to analytics and leave the loaded list unchanged.
    /// </summary>
    void onInterstitialShown(string adUnitId)
    {
        AnalyticsManager.LogGAetMX("InterstitialShown", 1f);
    }
    void onInterstitialClicked(string adUnitId)
    {
        AnalyticsManager.LogGAetMX("InterstitialClicked", 1f);
    }
    void onInterstitialDismissed(string adUnitId)
    {
        AnalyticsManager.LogGAetMX("InterstitialDismissed", 1f);
    }
}
