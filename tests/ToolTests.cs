/*
 * Exercises the tool bar and the touch components the levels are built from, each test under
 * simulated time driven by StandIn. The in-order test marks tools done by sending SetToolDone to
 * the view and watches the bar's completion checks. The CollisionTriggerTool tests drag a tool
 * over target colliders and listen to its hover, hover-out and end events. The rest cover sprite
 * drags onto targets, locked icons, line drags and trigger listeners, with Probe recording the
 * view's messages and Handle forwarding mouse messages to LineDrag.
 */
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using Xunit;

// The tool bar's order, the tools, drags and touches the levels rest on.
public class ToolTests : GameTest
{
    [Fact]
    public void ToolsOpenInOrderAndTheLastDoneStepEndsTheLevel()
    {
        bool next = false;
        StandIn.AddScene("Level6", () => next = true);
        LockPopup();
        var ui = LevelUI<Level5.GameUIController>(3);
        var view = Go<Level5.GameViewController>("GameView");
        view.gameObject.SetActive(false);
        view.useToolInOrder = true;
        view.mainArmature = Arm("Girl", view.transform);
        view.startStory = Story<Level5.LevelStartStory>("Story", view.transform);
        var page = Go<Level5.LevelPageManager>("Page");
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        var target = Target("Target", null, 0, 0);
        var tools = new List<CollisionTriggerTool>();
        // Tools sit at x = -4 + 2i, so T1 is at -2, T2 at 0 and T3 at 2, all at y -4, each on the
        // next tool slot.
        for (int i = 1; i <= 3; i++) tools.Add(Tool(ToolSlot(ui, i), "T" + i + "Tool", -4 + 2 * i, -4, target));
        StandIn.Run(0.1f);
        page.StartGame();
        StandIn.Run(1f);

        DragUI(tools[1], new Vector3(0, 2, 0));
        Assert.Equal(new Vector3(0, -4, 0), tools[1].transform.position); // not its turn: it does not move
        // SendMessage reaches the view's SetToolDone, marking the first tool done as a finished
        // use would.
        view.SendMessage("SetToolDone", tools[0].gameObject);
        StandIn.Run(0.3f);
        var checks = ui.toolBar.GetComponentsInChildren<UIToolCompleteCheck>(true);
        // The first check is complete, only the second tool becomes touchable, and the done tool's
        // dragger is switched off.
        Assert.True(checks[0].Complete);
        Assert.True(checks[1].touchEnable);
        Assert.False(checks[2].touchEnable);
        Assert.False(tools[0].drager.enabled);

        view.SendMessage("SetToolDone", tools[1].gameObject);
        StandIn.Run(0.3f);
        // Two of three done steps are not enough; the third loads Level6 within 3 seconds and
        // counts one completed level.
        Assert.False(next);
        view.SendMessage("SetToolDone", tools[2].gameObject);
        StandIn.Run(3f);
        Assert.True(next);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }

    [Fact]
    public void AToolHoversItsTargetsAndHearsWhenTheLastIsRemoved()
    {
        var a = Target("A", null, 2, 0);
        var b = Target("B", null, 4, 0);
        var tool = Tool(Ui("Slot"), "PenTool", -4, 0, a, b);
        var hovered = new List<string>();
        int outs = 0, ends = 0, removed = 0;
        tool.onHoverCollisionsEvt.AddListener(() => hovered.Add(tool.currentCollider.name));
        tool.onHoverOutCollisionsEvt.AddListener(() => outs++);
        tool.onToolEnd.AddListener(() => ends++);
        StandIn.Step();

        DragUI(tool, new Vector3(2, 0, 0), 2, 2);
        // One drag over A raises the hover event three times, then one hover-out and one tool end.
        Assert.Equal(new[] { "A", "A", "A" }, hovered);
        Assert.Equal(1, outs);
        Assert.Equal(1, ends);
        StandIn.Run(1f);
        Assert.Equal(new Vector3(-4, 0, 0), tool.transform.position);
        // Removing with true disables A, so the next drag over A adds no hover.
        tool.RemoveCurrentCollider(() => removed++, true);
        Assert.False(a.enabled);
        DragUI(tool, new Vector3(2, 0, 0), 2);
        Assert.Equal(3, hovered.Count);
        // The false last argument keeps the tool held, so B stays the current collider.
        DragUI(tool, new Vector3(4, 0, 0), 2, 0, false);
        Assert.Equal("B", tool.currentCollider.name);
        Assert.Equal(0, removed);
        // With false, B stays enabled and this callback runs at once, while the earlier removal's
        // callback still has not run.
        tool.RemoveTargetCollider(b, () => removed++, false);
        Assert.True(b.enabled);
        Assert.Equal(1, removed);
    }

    [Fact]
    public void ErasingFadesTheSlotPerHoverAndEndsOnceTheToolIsBack()
    {
        var target = Target("Stain", null, 2, 0);
        var slot = target.gameObject.AddComponent<Slot>();
        var tool = Tool(Ui("Slot"), "PaperTool", -4, 0, target);
        tool.tool_use_go = Go("Use", tool.transform);
        bool done = false;
        // Each hover fades the slot by 0.25 through the shared erase handler.
        tool.onHoverCollisionsEvt.AddListener(() => CommonToolLogicManager.Instance.HandleEraseSlot(tool, () => done = true, 0.25f, true));
        StandIn.Step();

        DragUI(tool, new Vector3(2, 0, 0), 1, 1);
        // Alpha 0.5 is two 0.25 fades from a full 1.
        Assert.Equal(0.5f, slot.color.a, 3);
        StandIn.Run(0.6f);
        DragUI(tool, new Vector3(2, 0, 0), 1, 1, false);
        // The held second drag finishes the erase: the slot hides at -1, the target is disabled
        // and the use object is hidden.
        Assert.Equal(-1, slot.displayIndex);
        Assert.False(target.enabled);
        Assert.False(tool.tool_use_go.activeSelf); // still held over the target, but done with it
        // The done callback waits for the tool to travel home, which the next 0.6s allows.
        Assert.False(done);
        StandIn.Run(0.6f);
        Assert.True(done);
        Assert.Equal(new Vector3(-4, 0, 0), tool.transform.position);
    }

    [Fact]
    public void ADraggedSpriteEntersItsTargetOrGoesBackHome()
    {
        var cart = Target("Cart", null, 4, 0, 2);
        var product = At(Go("Product", null, typeof(BoxCollider2D), typeof(SpriteDrag)), -4, 0);
        var listener = product.AddComponent<SpriteDragHoverListener>();
        var arrow = Go("Arrow");
        listener.AddSpecifiedTarget(cart, arrow.transform);
        var entered = new List<GameObject>();
        // Pausing the drag state on enter keeps the product on the cart instead of sending it
        // home.
        listener.callBack.OnHoverEnterEvent.AddListener((dragged, target) => { entered.Add(target); listener.dragger.PauseDragState(); });
        StandIn.Step();

        MouseDrag(new Vector3(-4, 0, 0), new Vector3(0, 3, 0));
        StandIn.Run(0.5f);
        // A drop at (0,3) misses the cart, so nothing is entered, the product returns to (-4,0)
        // and the arrow stays hidden.
        Assert.Empty(entered);
        Assert.Equal(new Vector3(-4, 0, 0), product.transform.position);
        Assert.False(arrow.activeSelf);

        MouseDrag(new Vector3(-4, 0, 0), new Vector3(4, 0, 0));
        StandIn.Run(0.5f);
        Assert.Equal(new[] { cart.gameObject }, entered);
        Assert.Equal(new Vector3(4, 0, 0), product.transform.position);
    }

    [Fact]
    public void ALockedIconIgnoresClicksUntilTheLevelUnlocksIt()
    {
        LockPopup();
        var page = Go<Level3.LevelPageManager>("Page");
        var ui = LevelUI<Level3.GameUIController>(0, 2, "Claw");
        var view = Go<Level3.GameViewController>("GameView");
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        var heard = view.gameObject.AddComponent<Probe>();
        var icon = ui.secondBar.Find("ClawIcons").GetChild(1).GetComponent<ToolIconButton>();
        icon.isLocked = true;
        StandIn.Step();

        Click(icon);
        // A locked icon's click sends nothing to the view.
        Assert.Empty(heard.Got);
        page.SendMessage("OnUnlockContents");
        ui.ShowSecondBar(0);
        StandIn.Step();
        // The second call during the slide must not stop the bar from settling at the anchored
        // zero position.
        ui.ShowSecondBar(0); // again while it slides in
        StandIn.Run(1f);
        Assert.Equal(Vector2.zero, ui.secondBar.anchoredPosition);
        Click(icon);
        Click(ui.secondBar.Find("ConfirmBtn"));
        // After the unlock, the icon click and the confirm reach the view in this order.
        Assert.Equal(new object[] { icon.gameObject, "confirmed" }, heard.Got);
    }

    /// <summary>
    /// Receives the view's claw messages by name and records them in arrival order.
    /// </summary>
    class Probe : MonoBehaviour
    {
        public List<object> Got = new List<object>();
        void OnChangeClaw(GameObject icon) { Got.Add(icon); }
        void OnClawConfirmed() { Got.Add("confirmed"); }
    }

    // A prefab's pointer wiring: the handle's mouse messages drive its LineDrag.
    class Handle : MonoBehaviour
    {
        void OnMouseDown() { GetComponent<LineDrag>().OnDown(); }
        void OnMouseDrag() { GetComponent<LineDrag>().OnMove(); }
        void OnMouseUp() { GetComponent<LineDrag>().OnUp(); }
    }

    [Fact]
    public void ALineDraggedAlongItsLineFinishes()
    {
        var mask = Go<SpriteMask>("Mask");
        var line = Go<LineDrag>("Line", mask.transform, typeof(BoxCollider2D), typeof(Handle));
        line.finishTransform = At(Go("End", mask.transform), 3, 0).transform;
        bool finished = false;
        line.OnFinished += () => finished = true;
        StandIn.Step();

        MouseDrag(Vector3.zero, new Vector3(3, 1, 0), 6);
        Assert.True(finished);
        // The drag ends at (3,1), but the line stops at its finish point (3,0), and the mask
        // follows it.
        Assert.Equal(new Vector3(3, 0, 0), line.transform.position);
        Assert.Equal(new Vector2(3, 0), mask.maskSize.position);
    }

    [Fact]
    public void ATriggerListenerHearsItsCollidersOnceWhenAskedTo()
    {
        var zone = Go<BoxCollider2D>("Zone");
        zone.isTrigger = true;
        var listener = zone.gameObject.AddComponent<TriggerListener>();
        var ball = At(Go("Ball", null, typeof(BoxCollider2D)), 5, 0);
        listener.targetListenColliders = new Collider2D[] { ball.GetComponent<Collider2D>() };
        listener.triggerOnce = true;
        var heard = new List<string>();
        listener.callBack.onTriggerEnter2D.AddListener(() => heard.Add("enter"));
        listener.callBack.onTriggerStay2D.AddListener(() => heard.Add("stay"));
        listener.callBack2O.onTriggerExit2D.AddListener((other, self) => heard.Add("exit " + other.name));
        var cube = At(Go("Cube", null, typeof(BoxCollider2D)), 5, 0).GetComponent<Collider2D>();
        listener.addCollider(ball.GetComponent<Collider2D>()); // as another component's Awake would
        listener.addCollider(cube);
        StandIn.Step();

        // Twice moves the ball into the zone for two steps and then back out.
        for (int i = 0; i < 2; i++)
        {
            ball.transform.position = Vector3.zero;
            StandIn.Step();
            StandIn.Step();
            ball.transform.position = new Vector3(5, 0, 0);
            StandIn.Step();
        }
        cube.transform.position = Vector3.zero;
        StandIn.Step();
        // The ball's first entry gives enter, stay and exit; its second gives only stay and exit,
        // with triggerOnce holding back a repeat enter; the cube's entry then gives its own enter.
        Assert.Equal(new[] { "enter", "stay", "exit Ball", "stay", "exit Ball", "enter" }, heard);
    }
}
