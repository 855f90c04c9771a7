/*
 * Drives the map scene and the lock flow under simulated time. The first test loads the map
 * through Loading and taps a level entry. The rate-us test reloads the map after each batch of
 * completed levels. The two lock tests share LockedLevel, which leaves a level page behind its
 * scene lock, and they differ only in the billing answer set before the buy click.
 */
using UnityEngine;
using Xunit;

// The map page as the start builds it, the rate-us prompt, and the scene lock with its purchase.
public class MapTests : GameTest
{
    [Fact]
    public void TheMapStartsFromItsSceneAndATappedEntryLoadsItsLevel()
    {
        bool level = false;
        StandIn.AddScene("Level2", () => level = true);
        StandIn.AddScene("MapPage", Program.BuildMapPage);
        Loading.Create("MapPage");
        StandIn.Step();
        // The loading object exists after one step and is gone by the end of the 3 seconds below,
        // once the map is built.
        Assert.NotNull(GameObject.Find("Loading"));
        StandIn.Run(3f);

        Assert.Null(GameObject.Find("Loading"));
        foreach (var entry in GameObject.Find("MapView").GetComponentsInChildren<SpriteTouch>())
            Assert.Equal(Vector3.one, entry.transform.localScale);
        Assert.True(GameObject.Find("TopBar").activeSelf);
        // The ads manager's initialization line must reach the log while the map starts.
        Assert.Contains("AdsManager--->Vungle SDK initialized!", Log);
        Program.Tap(GameObject.Find("Level2").transform.position);
        StandIn.Run(0.5f);
        Assert.True(level);
    }

    [Fact]
    public void RateUsShowsAfterEveryThirdLevelUntilRated()
    {
        var prefab = Popup<RateUsPopUp>("RateUsPopUp", p =>
        {
            p.rateButton = Go<UITouchScale>("Rate", p.container);
            p.laterButton = Go<UITouchScale>("Later", p.container);
            p.storeUrl = "market://details?id=kids.game";
        });
        StandIn.AddScene("MapPage", Program.BuildMapPage);
        int completed = 0;
        // Saves completions until the running total reaches levels, so the calls add up: 2, then 1
        // more to 3, 3 more to 6 and 3 more to 9. It then reloads the map and returns the popup,
        // or null if none is found.
        System.Func<int, RateUsPopUp> mapAfter = levels =>
        {
            for (; completed < levels; completed++) UnlockManager.instance.SaveLvCompleteCount();
            Loading.Create("MapPage");
            StandIn.Run(3f);
            var popup = GameObject.Find("RateUsPopUp");
            // Unity's bool conversion of the found object yields null when no popup exists.
            return popup ? popup.GetComponent<RateUsPopUp>() : null;
        };

        // The popup shows at 3 and 6 completions but not at 2, and it stays away at 9 once Rate
        // was pressed.
        Assert.Null(mapAfter(2));
        Click(mapAfter(3).laterButton);
        StandIn.Run(0.5f);
        Assert.Null(GameObject.Find("RateUsPopUp"));
        Click(mapAfter(6).rateButton);
        Assert.Contains("Application.OpenURL: market://details?id=kids.game", Log);
        Assert.Null(mapAfter(9));
    }

    // Level5's page behind its scene lock, with a locked icon and a level lock mark in its UI.
    Level5.GameViewController LockedLevel(out ToolIconButton icon, out GameObject levelLock)
    {
        LockPopup();
        var page = Go<Level5.LevelPageManager>("Page");
        var ui = page.baseGameUIController = LevelUI<Level5.GameUIController>(0, 1, "Claw");
        icon = ui.secondBar.GetComponentInChildren<ToolIconButton>();
        icon.isLocked = true;
        // The assignment inside the array sets the out parameter and the UI's only level lock in
        // one step.
        ui.levelLocks = new[] { levelLock = Go("LevelLock") };
        var view = Go<Level5.GameViewController>("GameView");
        view.gameObject.SetActive(false);
        view.startStory = Story<Level5.LevelStartStory>("Story", view.transform);
        page.baseGameViewController = view;
        StandIn.Run(1f);
        return view;
    }

    [Fact]
    public void TheLockStaysShutOnTheUnpaidAnswerAndItsCloseGoesBackToTheMap()
    {
        bool map = false;
        StandIn.AddScene("MapPage", () => map = true);
        var view = LockedLevel(out var icon, out var levelLock);
        var popup = GameObject.Find("SceneLockPopUp").GetComponent<SceneLockPopUp>();

        Click(popup.buyButton);
        // A second click while the button pops must still leave it at unit scale after a second.
        Click(popup.buyButton); // again while it pops
        StandIn.Run(1f);
        Assert.Equal(Vector3.one, popup.buyButton.transform.localScale);
        // Unity's bool check means the popup was not destroyed by the unpaid answer.
        Assert.True(popup);
        Assert.False(view.gameObject.activeSelf);
        Assert.True(icon.isLocked);
        Click(popup.closeButton);
        StandIn.Run(0.5f);
        Assert.True(map);
    }

    [Fact]
    public void APaidAnswerUnlocksTheLevelAndStartsIt()
    {
        AppStore.Billing.SetPaidForTests(true);
        var view = LockedLevel(out var icon, out var levelLock);
        var popup = GameObject.Find("SceneLockPopUp").GetComponent<SceneLockPopUp>();

        Click(popup.buyButton);
        StandIn.Run(1f);
        // Here the popup is destroyed, the view goes active, and both the icon and the level lock
        // are cleared.
        Assert.False(popup);
        Assert.True(view.gameObject.activeSelf);
        Assert.False(icon.isLocked);
        Assert.False(levelLock.activeSelf);
        Assert.True(UnlockManager.instance.GetPurchased());
    }
}
