// Stand-in for the Chartboost Unity SDK (cross-promotion interstitials), which no registry serves: serves a
// blank interstitial. Answers come on a later frame through SdkDispatcher; the log says what is shown.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        readonly string m_Name;

        CBLocation(string name) { m_Name = name; }
        public override string ToString() { return m_Name; }
    }

    public enum CBImpressionError { }

#pragma warning disable 67, 414 // events a blank ad never raises
    public static class Chartboost
    {
        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial,
            didCacheInterstitial, didDisplayInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        /// <summary>
        /// Starts false, so a closed interstitial is cached again only after setAutoCacheAds(true);
        /// the Chartboost SDK caches automatically unless told not to.
        /// </summary>
        static bool s_AutoCacheAds;

        static Chartboost()
        {
            StandIn.s_ResetHooks.Add(() =>
            {
                didInitialize = null;
                didFailToLoadInterstitial = null;
                didDismissInterstitial = didCloseInterstitial = didClickInterstitial = didCacheInterstitial = didDisplayInterstitial = null;
                shouldDisplayInterstitial = null;
                s_AutoCacheAds = false;
            });
        }

        /// <summary>
        /// appSignature is ignored and didInitialize always gets true here; the Chartboost SDK
        /// reports false when setup fails.
        /// </summary>
        public static void CreateWithAppId(string appId, string appSignature)
        {
            Later("Chartboost " + appId + " initialized", () => didInitialize?.Invoke(true));
        }

        public static void cacheInterstitial(CBLocation location)
        {
            Later("Chartboost interstitial cached", () => didCacheInterstitial?.Invoke(location));
        }

        // With it on, a shown interstitial is cached again once it closes.
        public static void setAutoCacheAds(bool autoCacheAds) { s_AutoCacheAds = autoCacheAds; }

        public static void showInterstitial(CBLocation location)
        {
            SdkDispatcher.Post(() =>
            {
                if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)) return;
                Debug.Log("[Ads stand-in] Chartboost interstitial shown");
                didDisplayInterstitial?.Invoke(location);
                Later("Chartboost interstitial closed", () =>
                {
                    didCloseInterstitial?.Invoke(location);
                    if (s_AutoCacheAds) cacheInterstitial(location);
                });
            });
        }

        static void Later(string state, Action raise)
        {
            SdkDispatcher.Post(() => { Debug.Log("[Ads stand-in] " + state); raise(); });
        }
    }
}
