// Stand-in for the Google Mobile Ads Unity plugin (v3-5 API), which no registry serves: serves a blank ad.
// Loads and shows answer on a later frame through SdkDispatcher; the log says what a player would see.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

#pragma warning disable 67 // events a blank ad never raises
    public class BannerView
    {
        readonly string m_Id;
        bool m_Destroyed;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Size and position are ignored here; the plugin draws the banner at them.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { m_Id = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            SdkDispatcher.Post(() => { if (State("loaded") && OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
        }

        public void Show() { State("shown"); }
        public void Hide() { State("hidden"); }
        public void Destroy() { if (State("destroyed")) m_Destroyed = true; }

        bool State(string state)
        {
            if (!m_Destroyed) Debug.Log("[Ads stand-in] banner " + m_Id + " " + state);
            return !m_Destroyed;
        }
    }

    public class InterstitialAd
    {
        readonly string m_Id;
        bool m_Destroyed;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { m_Id = adUnitId; }

        /// <summary>
        /// Loading always succeeds here; the plugin may raise OnAdFailedToLoad instead.
        /// </summary>
        public void LoadAd(AdRequest request) { Later("loaded", () => OnAdLoaded); }

        public void Show()
        {
            Later("shown", () => OnAdOpening, () => Later("closed", () => OnAdClosed));
        }

        public void Destroy()
        {
            if (!m_Destroyed) Debug.Log("[Ads stand-in] interstitial " + m_Id + " destroyed");
            m_Destroyed = true;
        }

        // On a later frame, unless destroyed by then: logs the state, raises the event, then runs next.
        void Later(string state, Func<EventHandler<EventArgs>> handler, Action next = null)
        {
            SdkDispatcher.Post(() =>
            {
                if (m_Destroyed) return;
                Debug.Log("[Ads stand-in] interstitial " + m_Id + " " + state);
                handler()?.Invoke(this, EventArgs.Empty);
                next?.Invoke();
            });
        }
    }
}
