using UnityEngine;

// Asks the player to rate the game: rate opens the store page (and is not asked again), later just closes.
public class RateUsPopUp : BasePopUp
{
    public UITouchScale rateButton;
    public UITouchScale laterButton;
    public string storeUrl;

    void Awake()
    {
        rateButton.onTouchClick.AddListener(() =>
        {
            UnlockManager.instance.SetRateused();
            Application.OpenURL(storeUrl);
            Close();
        });
        laterButton.onTouchClick.AddListener(Close);
    }

    protected override void OnUnlockContents()
    {
    }
}
