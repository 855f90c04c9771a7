// Stand-in for the Vungle Unity plugin (v5 API), which no registry serves: every placement plays a blank
// video that counts as watched to the end. Answers come on a later frame through SdkDispatcher.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
}

#pragma warning disable 414 // onLogEvent: a blank ad has nothing to log
public static class Vungle
{
    public static event Action<string> onAdStartedEvent, onLogEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action onInitializeEvent;

    static Vungle()
    {
        StandIn.s_ResetHooks.Add(() =>
        {
            onAdStartedEvent = onLogEvent = null;
            onAdFinishedEvent = null;
            adPlayableEvent = null;
            onInitializeEvent = null;
        });
    }

    /// <summary>
    /// A fixed text here; the plugin reports the version of the SDK it wraps.
    /// </summary>
    public static string VersionInfo { get { return "Vungle stand-in 5.x"; } }

    public static void init(string appId, string[] placements)
    {
        Later("Vungle " + appId + " initialized", () => onInitializeEvent?.Invoke());
    }

    public static void loadAd(string placementID)
    {
        Later("Vungle ad " + placementID + " ready", () => adPlayableEvent?.Invoke(placementID, true));
    }

    public static void playAd(string placementID) { playAd(null, placementID); }

    /// <summary>
    /// options are ignored here; the plugin applies them to the ad it plays.
    /// </summary>
    public static void playAd(Dictionary<string, object> options, string placementID)
    {
        Later("Vungle ad " + placementID + " played", () =>
        {
            onAdStartedEvent?.Invoke(placementID);
            Later("Vungle ad " + placementID + " finished",
                () => onAdFinishedEvent?.Invoke(placementID, new AdFinishedEventArgs { IsCompletedView = true }));
        });
    }

    static void Later(string state, Action raise)
    {
        SdkDispatcher.Post(() => { Debug.Log("[Ads stand-in] " + state); raise(); });
    }
}
