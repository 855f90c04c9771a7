/*
 * Drives the game's AdsManager on a bare GameObject and lets the frame clock run so its staggered
 * Start finishes loading. The tests judge what happened only by the lines the game and the ad SDKs
 * write to the shared Log, by AudioListener.pause and by ShowAds' return value. Each test starts
 * from a fresh engine through GameTest, so ads loaded or destroyed in one test don't carry into
 * the next.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's AdsManager on the ad SDK stand-ins: preloading from AdIds.txt, showing each kind of ad, the
// "ad coming" overlay, the banner and removing ads.
public class AdsTests : GameTest
{
    /// <summary>
    /// The prefix of every line the banner writes; tests add the event word (loaded, shown, hidden,
    /// destroyed) and match whole lines.
    /// </summary>
    const string Banner = "[Ads stand-in] banner ca-app-pub-0000000000000000/1000000000 ";
    const string Interstitial = "[Ads stand-in] interstitial ca-app-pub-0000000000000000/2000000000 ";
    /// <summary>
    /// The ShowAds types that take the whole screen, in the order the show loop walks them; the
    /// banner has its own test.
    /// </summary>
    static readonly AdType[] FullScreen = { AdType.Admob_InterstitialId, AdType.Vungle, AdType.Crosspromotion };


    // The game's AdsManager, preloaded (its Start spreads the loads over ~3.2 s).
    static AdsManager Preloaded()
    {
        var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        // Four seconds outlast the loads spread over about 3.2 s, so every ad has answered before
        // the test looks at the log.
        StandIn.Run(4);
        return ads;
    }

    [Fact]
    public void StartLoadsEveryAdFromTheIdsInAdIds()
    {
        Preloaded();
        Assert.Contains(Banner + "loaded", Log);
        Assert.Contains(Interstitial + "loaded", Log);
        Assert.Contains("[Ads stand-in] Vungle VUNGLE_APP_ID initialized", Log);
        Assert.Contains("[Ads stand-in] Vungle ad REWARD-0000000 ready", Log);
        Assert.Contains("[Ads stand-in] Vungle ad INTERSTITIAL-0000000 ready", Log);
        Assert.Contains("[Ads stand-in] Chartboost CHARTBOOST_APP_ID initialized", Log);
        Assert.Contains("AdsManager--->CrosspromAds is ready to play! location: Default", Log);
        Assert.Contains("PluginManager--->Ads loaded: Admob_BannerId", Log);
        Assert.Contains(Banner + "hidden", Log); // nobody asked for it yet
    }

    [Fact]
    public void EachFullScreenAdShowsOnceLoadedWithTheSoundPausedWhileItIsUp()
    {
        var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        // One frame runs Start but lets no load finish, so each full-screen ShowAds below is
        // expected to refuse.
        StandIn.Step();
        foreach (var type in FullScreen) Assert.False(ads.ShowAds(type));
        StandIn.Run(4);
        foreach (var type in FullScreen)
        {
            Assert.True(ads.ShowAds(type));
            // The ad opens on this frame and closes on the next, so the sound is paused between
            // the two steps and back on after the second.
            StandIn.Step();
            Assert.True(AudioListener.pause, type + " is up");
            StandIn.Step();
            Assert.False(AudioListener.pause, type + " is closed");
        }
        StandIn.Step(); // Chartboost caches its next interstitial by itself
        Assert.True(ads.ShowAds(AdType.Crosspromotion));
        StandIn.Step();
        // Two, because Crosspromotion was shown once in the loop and once more after Chartboost
        // cached again.
        Assert.Equal(2, Log.Count(l => l == "[Ads stand-in] Chartboost interstitial shown"));
        Assert.Contains(Interstitial + "shown", Log);
        Assert.Contains("[Ads stand-in] Vungle ad REWARD-0000000 played", Log);
        Assert.Contains("didDisplayInterstitial: Default", Log); // Chartboost's display is heard
    }

    [Fact]
    public void AdsWithAnEmptyIdNeverShow()
    {
        // The keys are present but empty; a resource the host adds is found before any AdIds.txt
        // file, so these ids replace the real ones.
        StandIn.AddResource("AdIds", new TextAsset("Admob_BannerId=\nAdmob_InterstitialId=\nVungle=\nCrosspromotion=\n"));
        var ads = Preloaded();
        foreach (var type in FullScreen) Assert.False(ads.ShowAds(type));
        Assert.DoesNotContain(Log, line => line.StartsWith("[Ads stand-in] banner"));
    }

    [Fact]
    public void TheVungleRewardReachesWhoeverAskedForIt()
    {
        var ads = Preloaded();
        bool? rewarded = null;
        Action<bool> onRewarded = watched => rewarded = watched;
        PluginManager.Instance.OnRewardedEvent += onRewarded;
        // The finally unhooks the handler even if a show throws, so PluginManager.Instance keeps
        // no reference to this test.
        try
        {
            ads.ShowAds(AdType.Vungle);
            // A tenth of a second gives the rewarded ad enough frames to open, close and report.
            StandIn.Run(0.1f);
        }
        finally { PluginManager.Instance.OnRewardedEvent -= onRewarded; }
        Assert.True(rewarded);
    }

    [Fact]
    public void InterstitialsCanComeFromVungle()
    {
        var ads = Preloaded();
        // Set after preloading, so Admob_InterstitialId requests now go to the Vungle interstitial
        // placement.
        ads.defaultInterstitialAdType = AdsManager.InterstitialAdType.Vungle;
        bool rewarded = false;
        Action<bool> onRewarded = _ => rewarded = true;
        PluginManager.Instance.OnRewardedEvent += onRewarded;
        try
        {
            Assert.True(ads.ShowAds(AdType.Admob_InterstitialId));
            StandIn.Step();
            Assert.True(AudioListener.pause);
            StandIn.Step();
        }
        finally { PluginManager.Instance.OnRewardedEvent -= onRewarded; }
        Assert.Contains("[Ads stand-in] Vungle ad INTERSTITIAL-0000000 played", Log);
        Assert.False(AudioListener.pause);
        Assert.False(rewarded); // an interstitial earns nothing
    }

    [Fact]
    public void InterstitialWithLoadingShowsTheOverlayForTwoSecondsFirst()
    {
        var ads = Preloaded();
        Assert.True(ads.ShowInterstitialWithLoading());
        // 1.9 s and then 0.2 s more bracket the two-second overlay: still up and nothing shown,
        // then gone and shown.
        StandIn.Run(1.9f);
        Assert.NotNull(GameObject.Find("AdsLoadingLayer"));
        Assert.DoesNotContain(Interstitial + "shown", Log);
        StandIn.Run(0.2f);
        Assert.Null(GameObject.Find("AdsLoadingLayer"));
        Assert.Contains(Interstitial + "shown", Log);
    }

    [Fact]
    public void TheBannerShowsWhenAskedForEvenBeforeItLoads()
    {
        var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        // True before anything loaded: the request is kept, and the last banner line after four
        // seconds reads shown, not hidden.
        Assert.True(ads.ShowAds(AdType.Admob_BannerId));
        StandIn.Run(4);
        Assert.Equal(Banner + "shown", Log.Last(l => l.StartsWith(Banner)));
        ads.SetBannerVisible(false);
        Assert.Equal(Banner + "hidden", Log.Last());
        ads.SetBannerVisible(true);
        Assert.Equal(Banner + "shown", Log.Last());
    }

    [Fact]
    public void RemoveAllAdsDestroysTheBannerAndInterstitials()
    {
        var ads = Preloaded();
        ads.RemoveAllAds();
        ads.RemoveAd(AdType.Admob_BannerId); // already gone: nothing left to remove
        Assert.Contains(Banner + "destroyed", Log);
        Assert.Contains(Interstitial + "destroyed", Log);
        // After RemoveAllAds the interstitial refuses, and a frame later still nothing has been
        // shown.
        Assert.False(ads.ShowAds(AdType.Admob_InterstitialId));
        StandIn.Step();
        Assert.DoesNotContain(Interstitial + "shown", Log);
    }
}
