/*
 * Runs two tests of Level 4 that share Build and Begin, which wire a game view with a girl
 * armature, a page manager and a five-slot UI, then start the game. The first plays all five tools
 * in order: bag, broom, table decoration, juice with its lemon game and plane touch, then plane
 * decoration and folding. It ends on the Level5 callback. The second opens three UI popups through
 * ui and checks, through a Probe added to the view, that each popup's done message reaches the
 * view. Decorate serves both decorating steps and needs a popup built by DecoPopup.
 */
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Level4;

public class Level4Tests : GameTest
{
    // Hears the UI popups' done messages.
    public class Probe : MonoBehaviour
    {
        public List<string> heard = new List<string>();
        void OnKillMouseBugDone() => heard.Add("Bug");
        void OnMakeToothpasteDone() => heard.Add("Paste");
        void OnJigsawToothDone() => heard.Add("Jigsaw");
    }

    /// <summary>
    /// Set by Build; T reads ui, so Build must run before any tool is made.
    /// </summary>
    GameUIController ui;
    GameViewController view;

    static bool Done(Component t) => t.GetComponent<UIToolCompleteCheck>().Complete;
    static bool On(Component c) => c.gameObject.activeSelf;
    static void R(float s) => StandIn.Run(s);
    static GameObject F(string n) => GameObject.Find(n);
    static Vector3 P(Component c) => c.transform.position;
    static SpriteTouch Touch(string n, Transform p, float x, float y) => At(Go(n, p, typeof(BoxCollider2D)), x, y).AddComponent<SpriteTouch>();
    /// <summary>
    /// Tool-bar slot n sits at x 3n - 9: slot 1 at -6, slot 3 at 0, slot 5 at 6.
    /// </summary>
    CollisionTriggerTool T(int n, string name, params Collider2D[] t) => Tool(ToolSlot(ui, n), name, 3 * n - 9, -4, t);
    /// <summary>
    /// Marks a tool as clicked rather than dragged and returns its check, so touchEnable can be
    /// read later.
    /// </summary>
    static UIToolCompleteCheck Clicked(Component t) { var k = t.GetComponent<UIToolCompleteCheck>(); k.clickTool = true; return k; }

    void Build()
    {
        LockPopup();
        ui = LevelUI<GameUIController>(5, 0);
        view = Go<GameViewController>("GameView");
        var v = view.transform;
        view.gameObject.SetActive(false);
        view.useToolInOrder = true;
        view.container = Go("Container", v).transform;
        view.mainArmature = Arm("Girl", view.container, "Jplane");
        view.startStory = Story<LevelStartStory>("StartStory", v, 0f, "Girl", "1talk");
        view.startStory._armatures.Add(view.mainArmature);
        var page = Go<LevelPageManager>("LevelPageManager");
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        page.quanpingsmallParticle = Go<ParticleSystem>("Particle");
    }

    void Begin()
    {
        R(0.1f);
        // The scene lock popup must be up before LevelPageManager.Instance, the page made in
        // Build, starts the game.
        Assert.NotNull(F("SceneLockPopUp"));
        LevelPageManager.Instance.StartGame();
        R(2f);
        Assert.True(On(ui.toolBar));
    }

    /// <summary>
    /// on sets whether the item starts active; Decorate asserts it is active after the popup
    /// closes.
    /// </summary>
    static BaseDecorateItem Deco(string name, Transform parent, bool on = true)
    {
        var d = Go<BaseDecorateItem>(name, parent);
        d.gameObject.SetActive(on);
        var t = d.transform;
        d.stickerContainer = Go("StickerContainer", t).transform;
        d.pattern = Go<SpriteRenderer>("Pattern", t);
        d.baseDisplay = Go<SpriteRenderer>("BaseDisplay", t);
        d.mainPaint = Go<RenderTexturePainter>("Paint", t);
        d.patternSlot = Go<Slot>("PatternSlot", t);
        d.colorSlot = Go<Slot>("ColorSlot", t);
        return d;
    }

    static void DecoPopup(string name)
    {
        Popup<BaseDecoratePopupController>(name, p =>
        {
            p.iconsParent = Ui("Icons", p.container);
            foreach (var b in new[] { "Pattern", "Color", "Sticker" })
            {
                var bar = Ui(b + "Icons", p.iconsParent);
                // Each sprite is named from its bar and index, such as Pattern2, so Decorate can
                // assert by name which icon reached the item.
                for (int i = 0; i < 3; i++) Go<Image>("Icon", bar, typeof(ToolIconButton)).sprite = new Sprite { name = b + i };
            }
            p.closeButton = Go<UITouchScale>("Close", p.container);
            p.baseDecorateItem = Deco("Item", p.container);
        });
    }

    // Picks pattern 2, colour 1, sticker 0 in the tool's popup; the item gets them.
    static void Decorate(Component tool, string name, BaseDecorateItem d)
    {
        Click(tool);
        R(1f);
        var p = F(name).GetComponent<BaseDecoratePopupController>();
        foreach (var (b, i) in new[] { ("Pattern", 2), ("Color", 1), ("Sticker", 0) })
            Click(p.iconsParent.Find(b + "Icons").GetChild(i));
        // The sticker is dragged from its spawn point to (1.2, 0.6).
        MouseDrag(P(p.baseDecorateItem.stickerContainer.GetChild(0)), new Vector3(1.2f, 0.6f, 0));
        R(0.5f);
        Click(p.closeButton);
        R(0.5f);
        Assert.Null(F(name));
        Assert.True(On(d));
        // Pattern icon 2 must set both the pattern slot index and the pattern sprite.
        Assert.Equal(2, d.patternSlot.displayIndex);
        Assert.Equal("Pattern2", d.pattern.sprite.name);
        Assert.Equal("Color1", d.baseDisplay.sprite.name);
        var sticker = d.stickerContainer.GetComponentInChildren<SpriteRenderer>();
        Assert.Equal("Sticker0", sticker.sprite.name);
        Assert.True(Vector2.Distance(P(sticker), new Vector2(1.2f, 0.6f)) < 1e-4f); // where it was dropped, not the centre
    }

    [Fact]
    public void Level4PlaysFromTheBagToLevel5()
    {
        bool next = false;
        StandIn.AddScene("Level5", () => next = true);
        Build();
        var c = view.container;
        view.finishStory = Story<LevelFinishStory>("FinishStory", view.transform, 0f, "Girl", "4fly");
        DecoPopup("DecorateTablePopup");
        DecoPopup("DecoratePlanePopup");
        var table = Arm("Table", c, "s0", "s1");
        var bagTarget = Target("Bag", c, -4, 1);
        var bagTool = T(1, "BagTool", bagTarget);
        var bag = Arm("Bag", bagTool.transform, "s0", "s1");
        for (int i = 0; i < 2; i++)
        {
            var ts = SlotOf(table, "s" + i);
            // Table slots start hidden; each must show index 0 once its bag item is dragged onto
            // it.
            ts.displayIndex = -1;
            var it = Go<SpriteDragHoverListener>("Item", SlotOf(bag, "s" + i).transform, typeof(BoxCollider2D), typeof(SpriteDrag));
            // Bag items sit at x -1 and 1 and target spots at x 1 and 3 on their table slots.
            it.transform.localPosition = new Vector3(2 * i - 1, 0, 0);
            it.specifiedTargets.Add(Target("Spot", ts.transform, 1 + 2 * i, 2));
        }
        var leaves = Go("Leaves", c).transform;
        var pile = At(Go("Pile", leaves), 1.7f, -1).transform;
        // The pile and the broom's target both start at (1.7, -1); after sweeping the pile must be
        // past x 5.
        var dirt = Target("Dirt", leaves, 1.7f, -1);
        var broom = T(2, "BroomTool", dirt);
        // The table tool has no collider, since it is only clicked.
        var tableTool = Clicked(T(3, "TableTool"));
        var td = view.tableBaseDecorateItem = Deco("TableDeco", c, false);
        var mouth = Target("Mouth", c, 0, 3);
        var juiceTool = T(4, "JuiceTool", mouth);
        var juiceCheck = Clicked(juiceTool);
        var juice = view.lemonJuiceGame = Go<MakeLemonJuiceGame>("LemonJuice", c);
        juice.mainArmature = Arm("Juicer", juice.transform);
        var plane = view.makePlaneGame = Go<MakePlaneGame>("PlaneGame", c);
        plane.mainArmature = Arm("PlaneArm", plane.transform, "Jplane_1", "Jplane_2");
        plane.planeTouch = Touch("Paper", plane.transform, 6, -2);
        for (int i = 0; i < 3; i++)
        {
            // Three step touches per game, at x -6, -4.5 and -3; both games start inactive.
            juice.steps.Add(Touch(i + "juice", juice.transform, 1.5f * i - 6, 3));
            plane.foldSteps.Add(Touch(i + "fold", plane.transform, 1.5f * i - 6, -2));
        }
        juice.gameObject.SetActive(false);
        plane.gameObject.SetActive(false);
        var girl = view.mainArmature;
        // The touch on the girl's Jplane slot is tapped after the juice drink.
        var jplane = Touch("Paper", SlotOf(girl, "Jplane").transform, 5, 0);
        var pd = view.planeBaseDecorateItem = Deco("PlaneDeco", c, false);
        var planeTool = Clicked(T(5, "PlaneTool"));
        Begin();

        // 1. bag: items onto the table
        DragUI(bagTool, P(bagTarget));
        R(1.6f);
        Assert.Equal("2open", bag.animator.state);
        Assert.True(On(ui.handTip));
        for (int i = 0; i < 2; i++)
        {
            var ts = SlotOf(table, "s" + i);
            MouseDrag(P(SlotOf(bag, "s" + i).transform.GetChild(0)), P(ts.transform.GetChild(0)));
            R(0.6f);
            Assert.Equal(0, ts.displayIndex);
            Assert.Equal(Color.clear, SlotOf(bag, "s" + i).color);
        }
        Assert.False(On(ui.handTip));
        R(0.3f);
        Assert.True(Done(bagTool));

        // 2. broom: the pile pushed past x = 2
        DragUI(broom, P(dirt), 5, 20);
        R(2.5f);
        Assert.True(pile.position.x > 5);
        Assert.True(Done(broom));

        // 3. table decorated
        Decorate(tableTool, "DecorateTablePopup", td);
        R(0.3f);
        Assert.True(Done(tableTool));

        // 4. juice: the lemon juice game, drink, fly-in
        Click(juiceTool);
        // Clicking the juice tool locks it until all three juice steps are tapped.
        Assert.False(juiceCheck.touchEnable);
        R(1.2f);
        foreach (var s in juice.steps) Tap(P(s));
        R(1.2f);
        Assert.True(juiceCheck.touchEnable);
        // Unity's == reports a destroyed object as null, so this shows the juice game was
        // destroyed.
        Assert.True(juice == null);
        Assert.True(On(ui.handTip));
        DragUI(juiceTool, P(mouth));
        Assert.False(On(ui.handTip));
        R(2.7f);
        Assert.Equal("3flyin", girl.animator.state);
        Assert.True(On(juiceTool));
        Assert.True(On(ui.handClickTip));

        // the plane touched
        Tap(P(jplane));
        Assert.False(On(ui.handClickTip));
        R(1.2f);
        Tap(P(plane.planeTouch));
        R(0.3f);
        Assert.True(Done(juiceTool));
        // The click tip moves onto the plane tool once the juice tool is Done.
        Assert.Equal(P(planeTool), P(ui.handClickTip));

        // 5. plane decorated, folded
        Decorate(planeTool, "DecoratePlanePopup", pd);
        Assert.Equal(1, pd.colorSlot.displayIndex);
        foreach (var s in plane.foldSteps) Tap(P(s));
        R(1.1f);
        // All three fold taps must bring both plane slots to index 2 and hide the plane
        // decoration.
        foreach (var n in new[] { "Jplane_1", "Jplane_2" }) Assert.Equal(2, SlotOf(plane.mainArmature, n).displayIndex);
        Assert.False(On(pd));
        R(1.3f);
        Assert.True(Done(planeTool));
        Assert.True(plane == null);

        // finish story, Level5
        Assert.False(On(ui.toolBar));
        // At the finish the girl is moved under the finish story, and Level5 follows 3.5 s later.
        Assert.Same(view.finishStory.transform, girl.transform.parent);
        Assert.False(next);
        R(3.5f);
        Assert.True(next);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }

    [Fact]
    public void Level4UIPopupsPlayToTheirCloseAndTellTheView()
    {
        Build();
        Popup<KillMouthBugPopupController>("KillMouthBugPopup", p =>
        {
            p.handClickTip = Ui("Hand", p.container);
            p.doneParticle = Go<ParticleSystem>("Done", p.container);
            var bugs = Ui("BugContainer", Ui("Content", p.container));
            for (int i = 0; i < 2; i++) Ui("Bug", bugs, typeof(UITouchScale));
        });
        Popup<MakeToothpastePopupController>("MakeToothpastePopup", p =>
        {
            p.handClickTip = Ui("Hand", p.container);
            p.handUITip = Ui("HandUI", p.container);
            p.doneParticle = Go<ParticleSystem>("Done", p.container);
            p.handleTouch = Go<UITouchScale>("Handle", p.container);
            Arm("Machine", p.container);
            var tube = p.targetCollider = Target("Tube", p.container, 0, 2);
            Go("UIArrow", tube.transform);
            Go("ItemDemo", Go("Container", tube.transform).transform, typeof(Image)).SetActive(false);
            // Three powders with no targets; after each is dragged to the tube, its Container must
            // hold 4 children, ItemDemo and one per powder.
            for (int i = 0; i < 3; i++) Tool(p.container, "Powder", 4 * i - 4, -3);
        });
        Popup<JigsawSecondPopController>("JigsawToothPopup", p =>
        {
            // Two pieces at x -3 and 3, each with its hole straight above.
            for (int i = 0; i < 2; i++) Tool(p.container, "Piece", 6 * i - 3, -3, Target("Hole", p.container, 6 * i - 3, 2));
        });
        // the first-commit view declares no OnKillMouseBugDone/OnMakeToothpasteDone/OnJigsawToothDone
        var probe = view.gameObject.AddComponent<Probe>();
        Begin();

        ui.ShowKillMouthBugPopup(ui.transform);
        R(1f);
        var bug = F("KillMouthBugPopup").GetComponent<KillMouthBugPopupController>();
        Assert.True(On(bug.handClickTip));
        foreach (var t in bug.GetComponentsInChildren<UITouchScale>()) Click(t);
        Assert.False(On(bug.handClickTip));
        R(2.5f);
        Assert.True(bug == null);
        // heard keeps arrival order, so these asserts also show each popup reports once and in
        // turn.
        Assert.Equal(new[] { "Bug" }, probe.heard);

        ui.ShowMakeToothpastePopup(ui.transform);
        R(1f);
        var paste = F("MakeToothpastePopup").GetComponent<MakeToothpastePopupController>();
        var tube = paste.targetCollider.transform;
        Assert.True(On(ui.handTip));
        foreach (var t in paste.container.GetComponentsInChildren<CollisionTriggerTool>()) DragUI(t, tube.position);
        Assert.Equal(4, tube.Find("Container").childCount);
        Assert.False(On(ui.handTip));
        Assert.True(On(paste.handClickTip));
        Click(paste.handleTouch);
        R(2.5f);
        Assert.True(paste == null);
        Assert.Equal(new[] { "Bug", "Paste" }, probe.heard);

        ui.ShowJigsawToothPopup(ui.transform);
        R(1f);
        var jig = F("JigsawToothPopup").GetComponent<JigsawSecondPopController>();
        foreach (var t in jig.container.GetComponentsInChildren<CollisionTriggerTool>()) DragUI(t, P(t.colliders[0]));
        R(0.8f);
        Assert.True(jig == null);
        // Only presence is checked here, not the whole list.
        Assert.Contains("Jigsaw", probe.heard);
        Assert.DoesNotContain(Log, l => l.Contains("no receiver"));
    }
}
