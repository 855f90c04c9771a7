/*
 * Plays Level 3 in one test. After the start story, a door tap opens the room, and five tool-bar
 * slots are used in turn: cushion, wallpaper, file cabinet, flash paper followed by a pencil box
 * in the same slot, and lamp. Each opens a popup or a second bar. Three popups are built through
 * Popup callbacks from Drag tools, whose Relay forwards hover events to the popup by SendMessage.
 * Each step asserts the room object it changed, the tool's completion and which tools are on. The
 * test ends when the Level4 callback sets next, with one level counted and no "no receiver"
 * message in Log.
 */
using Bone2D;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Level3;

public class Level3Tests : GameTest
{
    // A prefab's persistent listener (runtime ones do not survive Instantiate): the tool's hover sends msg to the popup.
    public class Relay : MonoBehaviour
    {
        public BasePopUp to;
        public string msg;
        /// <summary>
        /// Wiring happens in Awake, and Unity remaps references inside a cloned hierarchy, so each
        /// popup copy's tool sends to that copy.
        /// </summary>
        void Awake() { var t = GetComponent<CollisionTriggerTool>(); t.onHoverCollisionsEvt.AddListener(() => to.SendMessage(msg, t)); }
    }

    static CollisionTriggerTool Drag(Transform p, float x, float y, Collider2D target, BasePopUp to = null, string msg = null)
    {
        var go = At(Ui("Drag", p, typeof(UGUIDrag)).gameObject, x, y);
        // A Relay is only added when a popup is given; the jigsaw pieces get none.
        if (to) { var r = go.AddComponent<Relay>(); r.to = to; r.msg = msg; }
        var t = go.AddComponent<CollisionTriggerTool>();
        t.colliders.Add(target);
        return t;
    }

    /// <summary>
    /// The child named kid is the target's first child, which the popups and the test reach with
    /// GetChild(0).
    /// </summary>
    static BoxCollider2D Spot(Transform p, float x, float y, string kid = "Arrow")
    {
        var t = Target("T", p, x, y);
        Go(kid, t.transform);
        return t;
    }

    /// <summary>
    /// Returns c so a deactivated object can be stored in one expression.
    /// </summary>
    static T Off<T>(T c) where T : Component { c.gameObject.SetActive(false); return c; }
    static bool On(Component c) { return c.gameObject.activeSelf; }
    static bool Done(Component t) { return t.GetComponent<UIToolCompleteCheck>().Complete; }
    /// <summary>
    /// GameObject.Find only sees active objects, so the popup must be open when this is called.
    /// </summary>
    static T Open<T>(string n) { return GameObject.Find(n).GetComponent<T>(); }

    [Fact]
    public void Level3PlaysFromTheDoorToLevel4()
    {
        bool next = false;
        StandIn.AddScene("Level4", () => next = true);
        LockPopup();
        // The two names match the WallPaperIcons and FlashLightIcons bars later read from
        // ui.secondBar.
        var ui = LevelUI<GameUIController>(5, 3, "WallPaper", "FlashLight");
        var view = Go<GameViewController>("GameView");
        view.gameObject.SetActive(false);
        view.useToolInOrder = true;
        var v = view.transform;
        view.mainArmature = Arm("Room", v);
        view.startStory = Story<LevelStartStory>("StartStory", v, 0f, "Room", "1talk");
        view.startStory._armatures.Add(view.mainArmature);
        Go<SkeletonAnimation>("Spine", view.startStory.transform);
        // The door is a SpriteTouch on a Spot target, tapped by world position.
        view.doorClick = Spot(v, -7, 3).gameObject.AddComponent<SpriteTouch>();
        // The room is scaled to zero at the end of setup and must be at scale one 2.2 s after the
        // door tap.
        var room = view.openDoorView = Go("OpenDoor", v).transform;
        var page = Go<LevelPageManager>("LevelPageManager");
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        page.quanpingsmallParticle = Go<ParticleSystem>("Particle");

        var cushionT = Spot(room, -5, 1);
        var cushion = Off(Go<SpriteRenderer>("cushion", cushionT.transform));
        var cushionTool = Tool(ToolSlot(ui, 1), "CushionTool", -6, -4, cushionT);
        var wallT = Spot(room, -2, 1);
        var wall = SlotOf(Arm("wallpaper", wallT.transform, "Wallpaper_1"), "Wallpaper_1");
        var wallTool = Tool(ToolSlot(ui, 2), "WallPaperTool", -3, -4, wallT);
        var cabT = Spot(room, 1, 1);
        var cabinet = Off(Go<SpriteRenderer>("filecabinet", cabT.transform));
        var cabTool = Tool(ToolSlot(ui, 3), "FileCabinetTool", 0, -4, cabT);
        var flashT = Spot(room, 4, 1);
        var flash = Arm("flash", flashT.transform, "p0", "p1", "p2", "p3");
        var touches = new SpriteTouch[4];
        // One touch per flash slot p0 to p3, placed 1 apart from x 2.5; tapping each must set that
        // slot to index 1.
        for (int i = 0; i < 4; i++) touches[i] = Target("touch", SlotOf(flash, "p" + i).transform, 2.5f + i, 3, 0.5f).gameObject.AddComponent<SpriteTouch>();
        // The flash stays at scale zero until its popup is done.
        flash.transform.localScale = Vector3.zero;
        var flashTool = Tool(ToolSlot(ui, 4), "FlashPaperTool", 3, -4, flashT);
        // The box target is built without an arrow, its sprite starts clear, and its tool starts
        // off in slot 4 beside the flash tool.
        var boxT = Target("T", room, 4, -1);
        var box = Go<SpriteRenderer>("pencilbox", boxT.transform);
        box.color = Color.clear;
        var boxTool = Off(Tool(ToolSlot(ui, 4), "PencilBoxTool", 3, -4, boxT));
        var lightT = Spot(room, 7, 1);
        var light = SlotOf(Arm("lamp", lightT.transform, "light1"), "light1");
        var lightTool = Tool(ToolSlot(ui, 5), "BlingLightTool", 6, -4, lightT);
        room.localScale = Vector3.zero;

        Popup<MakeCushionPopupController>("MakeCushionPopup", p =>
        {
            p.handUITip = Ui("Hand", p.container, typeof(Image));
            p.doneParticle = Go<ParticleSystem>("Done", p.container);
            // The line starts clear, so alpha 1 later shows the pen drew it.
            var line = SlotOf(p.mainArmature = Arm("Cushion", p.container, "cushion2", "line"), "line");
            line.color = Color.clear;
            // The pen's target becomes the line's first child and the scissor's the second, which
            // is how the test finds where to drag each.
            p.toolPen = (RectTransform)Drag(p.container, -6, 0, Target("T", line.transform, -2, 0), p, "OnToolPenHover").transform;
            var sc = Drag(p.container, -6, 0, Spot(line.transform, 2, 0, "UIArrow"), p, "OnToolScissorHover");
            Arm("Blades", sc.transform);
            p.toolScissor = (RectTransform)Off(sc).transform;
        });
        Popup<JigsawSecondPopController>("JigsawFileCabinetPopup", p =>
        {
            // The two jigsaw pieces each have their own target; both must be placed before
            // OnFinished fires.
            Drag(p.container, -4, -2, Target("T", p.container, 2, 1));
            Drag(p.container, -2, -2, Target("T", p.container, 4, 1));
        });
        Popup<MakeFlashPaperPopupController>("MakeFlashPaperPopup", p =>
        {
            p.handUITip = Ui("Hand", p.container, typeof(Image));
            p.doneParticle = Go<ParticleSystem>("Done", p.container);
            p.mainArmature = Arm("Paper", p.container);
            p.penTool = Drag(p.container, -6, 0, Spot(p.container, -3, 0, "Img"), p, "OnToolHover");
            p.penTool.colliders.Add(Spot(p.container, 0, 0, "Img"));
            // Each pen collider's Img child gets an Image.
            foreach (var c in p.penTool.colliders) c.transform.GetChild(0).gameObject.AddComponent<Image>();
        });

        StandIn.Run(0.1f);
        page.StartGame();
        StandIn.Run(1.5f);
        Assert.Null(GameObject.Find("StartStory"));
        // After the story the hand tip points at the door; tapping hides it.
        Assert.True(On(ui.handClickTip));
        Tap(view.doorClick.transform.position);
        Assert.False(On(ui.handClickTip));
        StandIn.Run(2.2f);
        Assert.Equal(Vector3.one, room.localScale);
        Assert.True(On(ui.toolBar));

        DragUI(cushionTool, cushionT.transform.position);
        StandIn.Run(1.2f);
        // Dropping the cushion tool hides its target's Arrow before the popup opens.
        Assert.False(On(cushionT.transform.GetChild(0)));
        var cp = Open<MakeCushionPopupController>("MakeCushionPopup");
        var line2 = SlotOf(cp.mainArmature, "line");
        DragUI(cp.toolPen, line2.transform.GetChild(0).position, 5, 25);
        StandIn.Run(1.1f);
        Assert.Equal(1f, line2.color.a);
        // Drawing the line swaps the pen for the scissor.
        Assert.True(On(cp.toolScissor) && !On(cp.toolPen));
        DragUI(cp.toolScissor, line2.transform.GetChild(1).position, 5, 60);
        StandIn.Run(3f);
        Assert.Null(GameObject.Find("MakeCushionPopup"));
        Assert.True(On(cushion) && cushion.color.a == 1f && Done(cushionTool));

        DragUI(wallTool, wallT.transform.position);
        StandIn.Run(1.2f);
        var bar = ui.secondBar.Find("WallPaperIcons");
        Assert.True(On(bar));
        // Icon 2 must set the wallpaper slot to index 2; ConfirmBtn then hides the bar and
        // completes the tool.
        Click(bar.GetChild(2));
        Assert.Equal(2, wall.displayIndex);
        Click(ui.secondBar.Find("ConfirmBtn"));
        StandIn.Run(0.5f);
        Assert.True(!On(ui.secondBar) && Done(wallTool));

        DragUI(cabTool, cabT.transform.position);
        StandIn.Run(1.2f);
        var jig = Open<JigsawSecondPopController>("JigsawFileCabinetPopup");
        bool finished = false;
        // The handler is added before any piece is dragged so no finish is missed.
        jig.OnFinished += () => finished = true;
        var pieces = jig.container.GetComponentsInChildren<CollisionTriggerTool>();
        DragUI(pieces[0], pieces[0].colliders[0].transform.position);
        StandIn.Run(0.5f);
        // One piece alone must neither finish the jigsaw nor show the cabinet.
        Assert.False(finished || On(cabinet));
        DragUI(pieces[1], pieces[1].colliders[0].transform.position);
        StandIn.Run(1.2f);
        Assert.True(finished);
        Assert.Null(GameObject.Find("JigsawFileCabinetPopup"));
        Assert.True(On(cabinet) && cabinet.color.Equals(Color.white) && Done(cabTool));

        DragUI(flashTool, flashT.transform.position);
        StandIn.Run(1.2f);
        var pen = Open<MakeFlashPaperPopupController>("MakeFlashPaperPopup").penTool;
        DragUI(pen, pen.colliders[1].transform.position, 6);
        StandIn.Run(3.2f);
        Assert.Null(GameObject.Find("MakeFlashPaperPopup"));
        Assert.Equal(Vector3.one, flash.transform.localScale);
        foreach (var t in touches) Tap(t.transform.position);
        for (int i = 0; i < 4; i++) Assert.Equal(1, SlotOf(flash, "p" + i).displayIndex);
        // The flash tool gives its slot to the pencil box but is not Done until the box is placed.
        Assert.True(!On(flashTool) && On(boxTool) && On(ui.handTip));

        DragUI(boxTool, boxT.transform.position);
        StandIn.Run(1.5f);
        Assert.True(box.color.a == 1f && !On(boxTool) && Done(flashTool));

        DragUI(lightTool, lightT.transform.position);
        StandIn.Run(1.2f);
        Click(ui.secondBar.Find("FlashLightIcons").GetChild(1));
        Assert.Equal(1, light.displayIndex);
        Click(ui.secondBar.Find("ConfirmBtn"));
        // Confirming the lamp does not load Level4 at once; 2.5 s later it does.
        Assert.False(next);
        StandIn.Run(2.5f);
        Assert.True(next);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.DoesNotContain(Log, l => l.Contains("no receiver"));
    }
}
