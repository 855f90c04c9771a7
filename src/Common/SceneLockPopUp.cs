using System;
using UnityEngine;

// The scene lock: its buy button asks the store; paid, the purchase is kept and OnPurchased runs (the page
// unlocks and the open popups, this one among them, unlock their contents). Its close button goes to the map.
public class SceneLockPopUp : BasePopUp
{
    public UITouchScale buyButton;
    public UITouchScale closeButton;

    public event Action OnPurchased;

    void Awake()
    {
        buyButton.onTouchClick.AddListener(() => PluginManager.Instance.Purchase(paid =>
        {
            if (!paid)
                return;
            UnlockManager.instance.SetPurchased();
            if (OnPurchased != null)
                OnPurchased();
        }));
        closeButton.onTouchClick.AddListener(() => Loading.Create("MapPage"));
    }

    protected override void OnUnlockContents()
    {
        Close();
    }
}
