/*
 * Plays level 5 end to end under simulated time. The test builds the level's view, UI bar and
 * page, and adds five tools with their target colliders. It then advances StandIn's clock between
 * drags, clicks and taps, and checks each step's result on slots, armatures or targets before the
 * next tool is used, since useToolInOrder makes the tools open one after another. The run ends
 * when the registered Level6 scene callback fires and the completed-level count reads 1.
 */
using Bone2D;
using UnityEngine;
using Xunit;
using Level5;

public class Level5Tests : GameTest
{
    [Fact]
    public void Level5PlaysFromItsStoryToTheFinale()
    {
        bool finale = false;
        // The flag flips only when the level loads its next scene, so it marks that the finale was
        // reached.
        StandIn.AddScene("Level6", () => finale = true);
        LockPopup();
        var ui = LevelUI<GameUIController>(5, 3, "Claw", "Bandage");
        var view = Go<GameViewController>("GameView");
        view.gameObject.SetActive(false);
        view.useToolInOrder = true;
        view.container = Go("Container", view.transform).transform;
        view.bg = Go("Bg", view.transform).transform;
        view.mainArmature = Arm("Girl", view.container, "Bandaid", "iodine", "scar_1");
        view.startStory = Story<LevelStartStory>("StartStory", view.transform, 0f, "Girl", "1talk");
        view.startStory._armatures.Add(view.mainArmature);
        var page = Go<LevelPageManager>("LevelPageManager");
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        page.quanpingsmallParticle = Go<ParticleSystem>("Particle");

        var clawTarget = Target("ClawTarget", view.container, -4, 2);
        var claw = Arm("Claw", clawTarget.transform, "claw");
        var clawTool = Tool(ToolSlot(ui, 1), "ClawTool", -6, -4, clawTarget);
        var paper = Target("Paper", view.container, -2, 2);
        var paperSlot = paper.gameObject.AddComponent<Slot>();
        var paperTool = Tool(ToolSlot(ui, 2), "PaperTool", -3, -4, paper);
        var swap = Target("Swap", view.container, 0, 2);
        var swapSlot = swap.gameObject.AddComponent<Slot>();
        // The swap target's slot starts hidden at -1, and the swap drag below is expected to show
        // it at index 0.
        swapSlot.displayIndex = -1;
        var swapTool = Tool(ToolSlot(ui, 3), "SwapTool", 0, -4, swap);
        var wound = Target("Wound", view.container, 2, 2);
        wound.gameObject.AddComponent<SpriteTouch>();
        var bandageTool = Tool(ToolSlot(ui, 4), "BandageTool", 3, -4, wound);
        var glass = Target("Glass", view.container, 4, 0);
        var dirt = Target("Dirt", view.container, 6, 0);
        var dirtSlot = dirt.gameObject.AddComponent<Slot>();
        // The flush tool has two targets: the glass is dropped after the first drag, and only the
        // dirt's erase ends the level.
        var flushTool = Tool(ToolSlot(ui, 5), "FlushWaterTool", 6, -4, glass, dirt);

        StandIn.Run(0.1f);
        // The scene lock popup from LockPopup is up before the game starts, and StartGame is then
        // called directly on the page.
        Assert.NotNull(GameObject.Find("SceneLockPopUp"));
        page.StartGame();
        StandIn.Run(2f);
        Assert.True(ui.toolBar.gameObject.activeSelf);

        // Paper is the second tool, so with the claw not yet done this short drag leaves the
        // slot's alpha at a full 1.
        DragUI(paperTool, paper.transform.position, 5, 10);
        Assert.Equal(1f, paperSlot.color.a);

        DragUI(clawTool, clawTarget.transform.position);
        StandIn.Run(1.2f);
        // Picks the second claw icon, which sets the claw slot to display index 1.
        Click(ui.secondBar.Find("ClawIcons").GetChild(1));
        Assert.Equal(1, SlotOf(claw, "claw").displayIndex);
        Click(ui.secondBar.Find("ConfirmBtn"));
        StandIn.Run(2.5f);
        Assert.False(claw.gameObject.activeSelf);

        DragUI(paperTool, paper.transform.position, 5, 210);
        StandIn.Run(1f);
        Assert.Equal(-1, paperSlot.displayIndex);

        DragUI(swapTool, swap.transform.position, 5, 210);
        StandIn.Run(1f);
        Assert.Equal(0, swapSlot.displayIndex);

        DragUI(bandageTool, wound.transform.position);
        StandIn.Run(1f);
        Click(ui.secondBar.Find("BandageIcons").GetChild(2));
        Click(ui.secondBar.Find("ConfirmBtn"));
        StandIn.Run(1.5f);
        Assert.Equal(2, SlotOf(view.mainArmature, "Bandaid").displayIndex);
        Tap(wound.transform.position);
        StandIn.Run(1.5f);

        DragUI(flushTool, glass.transform.position, 5, 20);
        StandIn.Run(1f);
        Assert.False(glass.enabled);
        DragUI(flushTool, dirt.transform.position, 5, 110);
        // The last drag alone does not load the next scene; the load comes only within the 3
        // seconds below.
        Assert.False(finale);
        StandIn.Run(3f);
        Assert.Equal(-1, dirtSlot.displayIndex);
        Assert.True(finale);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }
}
