/*
 * Keeps one persistent ad controller that loads Admob banner and interstitial ads, Vungle reward
 * and interstitial placements and Chartboost cross-promotion interstitials, using ids read from
 * PluginManager.Instance.adsPlugin. Loading starts either from Start through a staggered coroutine
 * or all at once through PreloadAllAds, and a shared flag lets only the first of these run. SDK
 * callbacks set readiness flags or fill the interstitial list, and each load, failure, show, close
 * and reward is forwarded to PluginManager. Callers then use ShowAds, ShowInterstitialWithLoading,
 * SetBannerVisible and the removal methods, which check those flags before acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Chooses which SDK serves interstitials in ShowAds and ShowInterstitialWithLoading: Admob
    /// shows from the loaded list, and Vungle plays the second placement.
    /// </summary>
    public enum InterstitialAdType { Admob, Vungle }
    public AdsLoadingLayer.AdsLoadingStudio studio;
    public InterstitialAdType defaultInterstitialAdType;
    /// <summary>
    /// Holds Admob interstitials that reported loaded, oldest first. An ad is appended in its
    /// OnAdLoaded handler, and it is removed and destroyed in its OnAdClosed handler, so a shown ad
    /// stays in the list until it is closed.
    /// </summary>
    private List<InterstitialAd> _interstitials = new List<InterstitialAd>();
    private static AdsManager m_instance;
    /// <summary>
    /// Set by whichever of _PreloadAllAds or PreloadAllAds runs first, so the SDKs are set up and
    /// their event handlers attached only once.
    /// </summary>
    private bool _isPreloaded;

    // Banner
    private BannerView _bannerView;
    /// <summary>
    /// Remembers a ShowAds request for the banner, so a banner that finishes loading later is shown
    /// instead of hidden.
    /// </summary>
    private bool _isNeedBannerShow;

    // RewardAd
    private bool _isRewardAdsReady;

    //Vungle
    private bool _isVungleIntertitialAdsReady;
    /// <summary>
    /// Holds the Vungle placement ids in their configured order, with empty entries dropped. Index
    /// 0 is played as the reward ad and index 1 as the Vungle interstitial.
    /// </summary>
    private string[] _vunglePlacementArray;

    //Crosspromotion
    private bool _isCrosspromAdsReady;
    
    /// <summary>
    /// Returns the live instance, or creates a new GameObject with the component. Unity runs Awake
    /// inside AddComponent, so m_instance is already set when the new component is returned.
    /// </summary>
    public static AdsManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject g = new GameObject("[AdsManager]");
                return g.AddComponent<AdsManager>();
            }
            return m_instance;
        }
    }

    void Awake()
    {
        // A second copy destroys its own GameObject, keeping the first as the singleton; the kept
        // one is marked to survive scene loads.
        if (m_instance)
        {
            Destroy(gameObject);
            return;
        }

        name = "[AdsManager]";
        m_instance = this;

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        StartCoroutine(_PreloadAllAds());
    }

    /// <summary>
    /// Sets the flag before the first wait, so a PreloadAllAds call during the delays returns at
    /// once. The waits space out the SDK starts: 0.2 s before Vungle, then 2 s, 0.5 s and 0.5 s
    /// before the banner, the Admob interstitial and Chartboost. The last one therefore starts
    /// about 3.2 s after Start.
    /// </summary>
    IEnumerator _PreloadAllAds()
    {
        if (_isPreloaded)
        {
            yield return null;
        }
        else
        {
            _isPreloaded = true;
            yield return new WaitForSeconds(0.2f);
            PreloadVungleAds();
            yield return new WaitForSeconds(2f);
            PreLoadBannerAds();
            yield return new WaitForSeconds(0.5f);
            PreloadAdmobInterintialAds();
            yield return new WaitForSeconds(0.5f);
            PreloadCrosspromAds();
        }
    }

    /// <summary>
    /// Starts every SDK in the same frame, in a different order from the coroutine, and does
    /// nothing once either path has run.
    /// </summary>
    public void PreloadAllAds()
    {
        if (_isPreloaded)
        {
            return;
        }
        _isPreloaded = true;
        PreLoadBannerAds();
        PreloadAdmobInterintialAds();
        PreloadVungleAds();
        PreloadCrosspromAds();
    }

    #region Admob
    /// <summary>
    /// Creates a bottom smart banner and loads it. An empty banner id skips the banner and leaves
    /// _bannerView null, so later show and hide calls do nothing. The handlers are attached after
    /// LoadAd, in the same call.
    /// </summary>
    private void PreLoadBannerAds()
    {
        string id = PluginManager.Instance.adsPlugin.GetAdId(AdType.Admob_BannerId);
        if (string.IsNullOrEmpty(id)) {
            return;
        }
        _bannerView = new BannerView(id, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        _bannerView.LoadAd(request);

        // On load, the banner is shown only if ShowAds asked for it and is hidden otherwise, so it
        // never appears on its own.
        _bannerView.OnAdLoaded += delegate(object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->BannerView loaded! ");

            if(_isNeedBannerShow)
            {
                _bannerView.Show();
                Debug.Log("---OnAdLoaded ShowBanner");
            }
            else
            {
                _bannerView.Hide();
                Debug.Log("---OnAdLoaded HideBanner");
            }
            OnAdsLoaded(AdType.Admob_BannerId);
        };

        _bannerView.OnAdFailedToLoad += delegate(object sender, AdFailedToLoadEventArgs e)
        {
            Debug.Log("AdsManager--->BannerView Failed to load: " + e.Message);
            OnAdsLoadFailed(AdType.Admob_BannerId);
        };

        _bannerView.OnAdClosed += delegate(object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->BannerView closed");
            OnAdsClose(AdType.Admob_BannerId);
        };

        _bannerView.OnAdOpening += delegate(object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->BannerView opening");
        };

        _bannerView.OnAdLeavingApplication += delegate(object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->BannerView LeavingApplication");
        };
    }

    /// <summary>
    /// Each call creates and loads one new InterstitialAd. The show paths call it after every show,
    /// so the next ad loads while the current one is on screen. The ad joins _interstitials only
    /// after it loads, and a failed load is only reported, not retried here.
    /// </summary>
    private void PreloadAdmobInterintialAds()
    {
        string interstitialId = PluginManager.Instance.adsPlugin.GetAdId(AdType.Admob_InterstitialId);
        if(string.IsNullOrEmpty(interstitialId)){
            return;
        }
        Debug.Log("AdsManager--->PreloadInterintialAds: " + interstitialId);
        InterstitialAd interstitial = new InterstitialAd(interstitialId);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);

        interstitial.OnAdLoaded += delegate(object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial loaded!!! ");
            OnAdsLoaded(AdType.Admob_InterstitialId);
            _interstitials.Add(interstitial);
        };
        interstitial.OnAdFailedToLoad += delegate(object sender, AdFailedToLoadEventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial failed loaded!!! " + e.Message);
            OnAdsLoadFailed(AdType.Admob_InterstitialId);
        };
        // Closing removes this particular ad from the list and destroys it before the close is
        // reported.
        interstitial.OnAdClosed += delegate(object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial Closed");
            _interstitials.Remove(interstitial);
            interstitial.Destroy();
            OnAdsClose(AdType.Admob_InterstitialId);
        };
        interstitial.OnAdOpening += delegate(object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial AdOpening");
            OnAdsShow(AdType.Admob_InterstitialId);
        };
        interstitial.OnAdLeavingApplication += delegate(object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial LeavingApplication");
        };
    }
    #endregion

    #region Vungle
    /// <summary>
    /// Reads the Vungle setting as comma-separated fields, with the app id first and the placements
    /// after it. For example, "A,P0,,P1" gives app id A and placements [P0, P1] because the empty
    /// field is skipped, so P1 becomes the interstitial placement.
    /// </summary>
    private void PreloadVungleAds()
    {
        string[] appIds = PluginManager.Instance.adsPlugin.GetAdId(AdType.Vungle).Split(',');
        // Split always returns at least one element, so index 0 exists even for a string without a
        // comma.
        string vungleAppId = appIds[0];

        List<string> vunglePlacementIds = new List<string>();
        for (int i = 1; i < appIds.Length; i++)
        {
            string vunglePlacement = appIds[i];
            Debug.Log("AdsManager--->Vungle ID: " + vunglePlacement);
            if (vunglePlacement != string.Empty)
            {
                vunglePlacementIds.Add(vunglePlacement);
            }
        }

        _vunglePlacementArray = vunglePlacementIds.ToArray();

        Vungle.init(vungleAppId, _vunglePlacementArray);

        string vungleIntertitialPlacement = string.Empty;
        // With fewer than two placements the interstitial placement stays empty, so events for the
        // configured placements all take the reward branch.
        if (_vunglePlacementArray.Length > 1)
        {
            vungleIntertitialPlacement = _vunglePlacementArray[1];
        }

        // The Vungle interstitial is reported under the Admob interstitial type, so PluginManager
        // receives the same type whichever SDK serves interstitials.
        Vungle.onAdStartedEvent += delegate(string placementID)
        {
            if (vungleIntertitialPlacement == placementID)
            {
                Debug.Log("AdsManager--->Vungle Interstitial start");
                OnAdsShow(AdType.Admob_InterstitialId);
            }
            else
            {
                OnAdsShow(AdType.Vungle);
                Debug.Log("AdsManager--->RewardAds start! placementID: " + placementID);
            }
        };

        // For reward placements, the reward is reported together with whether the video was
        // watched to the end, before the close is reported.
        Vungle.onAdFinishedEvent += delegate(string placementID, AdFinishedEventArgs arg2)
        {
            if (vungleIntertitialPlacement == placementID)
            {
                Debug.Log("AdsManager--->Vungle Interstitial Closed");
                OnAdsClose(AdType.Admob_InterstitialId);
            }
            else
            {
                Debug.Log("AdsManager--->RewardAds Finished: " + arg2.IsCompletedView + " placementID: " + placementID);
                OnAdsReward(placementID, arg2.IsCompletedView);
                OnAdsClose(AdType.Vungle);
            }
        };

        // Readiness is set only on a playable report; a not-playable report leaves the flags
        // unchanged. The show paths clear the flags after playing.
        Vungle.adPlayableEvent += delegate(string placementID, bool adPlayable)
        {
            if (vungleIntertitialPlacement == placementID)
            {
                if (adPlayable)
                {
                    Debug.Log("AdsManager--->Vungle Interstitial loaded!!! ");
                    OnAdsLoaded(AdType.Admob_InterstitialId);
                    _isVungleIntertitialAdsReady = true;
                }
            }
            else
            {
                if (adPlayable)
                {
                    _isRewardAdsReady = adPlayable;
                    Debug.Log("AdsManager--->RewardAds is ready to play! placementID: " + placementID);
                }
            }
        };
        Vungle.onLogEvent += delegate(string obj)
        {

        };

        // Placements are requested only after the SDK reports it is initialized, and each one in
        // the placement array is loaded.
        Vungle.onInitializeEvent += delegate()
        {
            Debug.Log("AdsManager--->Vungle SDK initialized!");
            foreach (string placementId in _vunglePlacementArray)
            {
                Vungle.loadAd(placementId);
            }
        };

        Debug.Log("AdsManager--->Vungle.VersionInfo: " + Vungle.VersionInfo);
    }
    #endregion

    #region Crosspromotion
    /// <summary>
    /// Needs at least two comma-separated fields, which are passed in that order to
    /// Chartboost.CreateWithAppId; with fewer fields, cross-promotion is skipped. It caches one
    /// interstitial at the default location, turns on automatic caching and then attaches the
    /// delegates.
    /// </summary>
    private void PreloadCrosspromAds()
    {
        string[] CPappIds = PluginManager.Instance.adsPlugin.GetAdId(AdType.Crosspromotion).Split(',');
        if(CPappIds.Length < 2)
        {
            Debug.Log("AdsManager--->Error crossprom ads id!");
            return;
        }

        Debug.Log(string.Format("AdsManager--->PreloadCrosspromAds {0}, {1}", CPappIds[0], CPappIds[1]));
        ChartboostSDK.Chartboost.CreateWithAppId(CPappIds[0], CPappIds[1]);

        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        ChartboostSDK.Chartboost.setAutoCacheAds(true);

        SetupDelegates();
    }

    private void SetupDelegates()
    {
        ChartboostSDK.Chartboost.didInitialize += cbDidInitialize;

        // Interstitial
        ChartboostSDK.Chartboost.didFailToLoadInterstitial += cbDidFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial += cbDidDismissInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial += cbDidCloseInterstitial;
        ChartboostSDK.Chartboost.didClickInterstitial += cbDidClickInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial += cbDidCacheInterstitial;
        ChartboostSDK.Chartboost.shouldDisplayInterstitial += cbShouldDisplayInterstitial;
        ChartboostSDK.Chartboost.didDisplayInterstitial += cbDidDisplayInterstitial;
    }

    private void cbDidInitialize(bool status)
    {
        Debug.Log("AdsManager--->cbDidInitialize !!! " + status);
    }

    private void cbDidFailToLoadInterstitial(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Debug.Log("AdsManager--->CrosspromAds failed loaded!!! " + error);
        OnAdsLoadFailed(AdType.Crosspromotion);
    }
    private void cbDidDismissInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("didDismissInterstitial: " + location);
    }
    private void cbDidCloseInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("didCloseInterstitial: " + location);
        OnAdsClose(AdType.Crosspromotion);
    }

    private void cbDidClickInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("didClickInterstitial: " + location);
    }

    /// <summary>
    /// Caching sets the flag that ShowAds checks. ShowAds clears it after showing, and the next
    /// cache event sets it again.
    /// </summary>
    private void cbDidCacheInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("AdsManager--->CrosspromAds is ready to play! location: " + location);
        _isCrosspromAdsReady = true;
    }
    private bool cbShouldDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("shouldDisplayInterstitial @" + location + " : " + false);
        return true;
    }
    private void cbDidDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("didDisplayInterstitial: " + location);
        OnAdsShow(AdType.Crosspromotion);
    }
    #endregion

    /// <summary>
    /// Returns true as soon as an ad is ready, before the ad is shown, because the show happens
    /// later in the callback handed to AdsLoadingLayer.ShowAdsBlock together with 2 and studio.
    /// Returns false when the chosen SDK has nothing ready.
    /// </summary>
    public bool ShowInterstitialWithLoading()
    {
        if (defaultInterstitialAdType == InterstitialAdType.Admob)
        {
            if (_interstitials.Count > 0)
            {
                var interstitial = _interstitials[0];
                AdsLoadingLayer.ShowAdsBlock(() =>
                {
                    interstitial.Show();
                    // The replacement load starts right after the show, so the list gains a new ad
                    // for the next call.
                    PreloadAdmobInterintialAds();
                }, 2, studio);
                return true;
            }
        }
        else if (defaultInterstitialAdType == InterstitialAdType.Vungle)
        {
            if (_isVungleIntertitialAdsReady)
            {
                AdsLoadingLayer.ShowAdsBlock(() =>
                {
                    // Clearing the flag and loading again right after playing lets the
                    // adPlayableEvent handler set the flag again once the placement is ready.
                    Vungle.playAd(_vunglePlacementArray[1]);
                    _isVungleIntertitialAdsReady = false;
                    Vungle.loadAd(_vunglePlacementArray[1]);
                }, 2, studio);
                return true;
            }
        }
        return false;
    }

    //显示广告
    public bool ShowAds(AdType type)
    {
        Debug.Log("---ShowAds: " + type);
        // Returns true when an ad was shown or, for the banner, requested, and false otherwise.
        // The banner case returns true even with no banner loaded, because the request flag makes
        // OnAdLoaded show it later.
        switch (type)
        {
            case AdType.Admob_BannerId:
                {
                    _isNeedBannerShow = true;
                    if (_bannerView != null)
                    {
                        _bannerView.Show();
                    }
                }
                return true;

            case AdType.Admob_InterstitialId:
                {
                    if (defaultInterstitialAdType == InterstitialAdType.Admob)
                    {
                        if (_interstitials.Count > 0)
                        {
                            var interstitial = _interstitials[0];
                            interstitial.Show();
                            PreloadAdmobInterintialAds();
                            return true;
                        }
                    }
                    else if (defaultInterstitialAdType == InterstitialAdType.Vungle)
                    {
                        if (_isVungleIntertitialAdsReady)
                        {
                            Vungle.playAd(_vunglePlacementArray[1]);
                            _isVungleIntertitialAdsReady = false;
                            Vungle.loadAd(_vunglePlacementArray[1]);
                            return true;
                        }
                    }
                }
                break;

            case AdType.Vungle:
                {
                    if (_isRewardAdsReady)
                    {
                        var options = new Dictionary<string, object>
						{
							{"alertText", "You will lose the reward if you didn't watch the full video."},
							{"closeText", "Stop"},
							{"continueText", "Continue"}
						};

                        // The reward ad is placement index 0. Its flag is cleared and a fresh load
                        // is requested right after play starts.
                        Vungle.playAd(options, _vunglePlacementArray[0]);
                        _isRewardAdsReady = false;
                        Vungle.loadAd(_vunglePlacementArray[0]);
                        return true;
                    }
                }
                break;

            case AdType.Crosspromotion:
                {
                    if (_isCrosspromAdsReady)
                    {
                        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
                        _isCrosspromAdsReady = false;
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    //移除廣告
    public void RemoveAd(AdType type)
    {
        // Banner removal destroys and forgets the banner, so later show calls only set the request
        // flag. Interstitial removal destroys the oldest loaded ad. The Vungle and cross-promotion
        // types change nothing.
        switch (type)
        {
            case AdType.Admob_BannerId:
                if (_bannerView != null)
                {
                    _bannerView.Destroy();
                }
                _bannerView = null;
                break;

            case AdType.Admob_InterstitialId:
                if (_interstitials.Count > 0)
                {
                    var interstitial = _interstitials[0];
                    interstitial.Destroy();
                    _interstitials.RemoveAt(0);
                }
                break;

            case AdType.Vungle:
                break;

            case AdType.Crosspromotion:
                break;
        }
    }

    /// <summary>
    /// Destroys each loaded interstitial and the banner, then empties the list and clears the
    /// reference. Show calls find nothing afterward, and because _isPreloaded stays set, the
    /// preload paths do not run again.
    /// </summary>
    public void RemoveAllAds()
    {
        foreach (var interstitial in _interstitials)
        {
            interstitial.Destroy();
        }
        if (_bannerView != null)
        {
            _bannerView.Destroy();
        }
        _interstitials.Clear();
        _bannerView = null;
    }

    /// <summary>
    /// Does nothing until a banner exists. Unlike ShowAds, it does not set the request flag, so it
    /// has no effect on what happens when a banner finishes loading.
    /// </summary>
    public void SetBannerVisible(bool visiable)
    {
        Debug.Log("---SetBannerVisible");
        if (_bannerView == null)
        {
            return;
        }
        if(visiable)
        {
            _bannerView.Show();
        }
        else
        {
            _bannerView.Hide();
        }
    }

    /// <summary>
    /// These helpers forward SDK events to PluginManager: a show maps to OnAdsExpanded, a close to
    /// OnAdsCollapsed, and a reward passes on only whether the view was completed.
    /// </summary>
    private void OnAdsLoaded(AdType type)
    {
        PluginManager.Instance.OnAdsLoaded(type);
    }

    private void OnAdsLoadFailed(AdType type)
    {
        PluginManager.Instance.OnAdsFailed(type);
    }

    private void OnAdsShow(AdType type)
    {
        PluginManager.Instance.OnAdsExpanded(type);
    }

    private void OnAdsClose(AdType type)
    {
        PluginManager.Instance.OnAdsCollapsed(type);
    }

    private void OnAdsReward(string placementID, bool isCompletedView)
    {
        PluginManager.Instance.OnRewarded(isCompletedView);
    }
}
