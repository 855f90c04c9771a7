using System;
using UnityEngine;

// The game's side of its plugins: the ad ids, what the ads report, the reward and the full-game purchase.
public class PluginManager
{
    private const string FULL_GAME_PRODUCT_ID = "full_game";
    private static PluginManager m_instance;

    public static PluginManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PluginManager();
            }
            return m_instance;
        }
    }

    public AdsPlugin adsPlugin = new AdsPlugin();

    // Raised with the rewarded ad's result, for whoever asked for it.
    public event Action<bool> OnRewardedEvent;

    public void OnAdsLoaded(AdType type)
    {
        Debug.Log("PluginManager--->Ads loaded: " + type);
    }

    public void OnAdsFailed(AdType type)
    {
        Debug.Log("PluginManager--->Ads failed: " + type);
    }

    // A full-screen ad is up: the game's sound waits for it.
    public void OnAdsExpanded(AdType type)
    {
        // AudioListener.pause stops all game audio until OnAdsCollapsed.
        AudioListener.pause = true;
    }

    public void OnAdsCollapsed(AdType type)
    {
        AudioListener.pause = false;
    }

    public void OnRewarded(bool isCompletedView)
    {
        // With no subscriber the result is dropped.
        if (OnRewardedEvent != null)
        {
            OnRewardedEvent(isCompletedView);
        }
    }

    // Buys the full game; onResult hears whether it is paid.
    public void Purchase(Action<bool> onResult)
    {
        AppStore.Billing.Purchase(FULL_GAME_PRODUCT_ID, onResult);
    }
}

// The ad ids, from the settings file Resources/AdIds.txt: one Type=id line per AdType.
public class AdsPlugin
{
    public string GetAdId(AdType type)
    {
        TextAsset settings = Resources.Load<TextAsset>("AdIds");
        if (settings == null)
        {
            // Without the file every type gets an empty id.
            return "";
        }
        // The Trim below also strips the '\r' of CRLF line ends.
        foreach (string line in settings.text.Split('\n'))
        {
            int equals = line.IndexOf('=');
            // The key must match the enum name exactly; the first such line wins, and the id keeps
            // any later '=': "Vungle=a=b" gives "a=b".
            if (equals > 0 && line.Substring(0, equals).Trim() == type.ToString())
            {
                return line.Substring(equals + 1).Trim();
            }
        }
        return "";
    }
}
