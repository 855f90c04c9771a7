/*
 * Plays Level 2 end to end in one test. It builds a game view around one armature whose slots the
 * tools change, and five tool-bar slots in which some tools share a slot and swap in place. It
 * also builds three popups through Popup callbacks and a countdown clock resource, then starts the
 * page and uses each tool in turn. Each step drags or clicks a tool, runs StandIn for the
 * animation time, and asserts slot display indices, which tools are active and whose
 * UIToolCompleteCheck reports Complete. It ends by checking that the finish story plays its
 * particles, the Level3 callback fires and one level counts as complete.
 */
using Bone2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Level2;

public class Level2Tests : GameTest
{
    // Tool() without a check; its own trigger point.
    static T T2<T>(Transform p, string n, float x, float y, Collider2D c) where T : CollisionTriggerTool
    {
        var go = At(Ui(n, p, typeof(Image), typeof(UGUIDrag), typeof(Armature)).gameObject, x, y);
        go.GetComponent<UGUIDrag>().triggerPos = go.transform;
        var t = go.AddComponent<T>();
        // The tool's only collider is c, the target it must be dropped on.
        t.colliders.Add(c);
        return t;
    }

    /// <summary>
    /// Builds a Tip object holding a Hand image, the shape given to both popups' hand tips.
    /// </summary>
    static RectTransform Tip(Transform p) { var t = Ui("Tip", p); Go<Image>("Hand", t); return t; }
    static void R(float s) => StandIn.Run(s);
    static GameObject F(string n) => GameObject.Find(n);
    /// <summary>
    /// activeSelf ignores parents, so a tool under an inactive parent still counts as on.
    /// </summary>
    static bool On(Component c) => c.gameObject.activeSelf;
    /// <summary>
    /// T2 adds no UIToolCompleteCheck, so Done works on its tools only after one is added by hand,
    /// as the shampoo gets below.
    /// </summary>
    static bool Done(Component c) => c.GetComponent<UIToolCompleteCheck>().Complete;

    [Fact]
    public void Level2PlaysFromItsStoryToLevel3()
    {
        bool next = false;
        // The Level3 scene is registered with a callback that sets next, so reaching the next
        // level is seen as a flag.
        StandIn.AddScene("Level3", () => next = true);
        LockPopup();
        // The 5 matches the tool-bar slots B(1) to B(5) used below.
        var ui = LevelUI<GameUIController>(5);
        var view = Go<GameViewController>("GameView");
        var vt = view.transform;
        var m = "MainArmature";
        // The view stays inactive while its fields are wired.
        view.gameObject.SetActive(false);
        view.useToolInOrder = true;
        var c = view.container = Go("Container", vt).transform;
        var arm = Arm(m, c, "hair", "showercap", "foam", "hairwet", "hairfilm_1", "Acutbhair_1", "Acutbhair_2",
            "Acutbhair_3", "water_1", "water_2", "water_3", "_hairdry", "hairdry_1", "hairdry_2", "_Abhair1", "_Abhair2");
        // S, I, B and P are shorthands for a slot's transform, a slot's displayIndex, tool-bar
        // slot n and a component's world position.
        Transform S(string n) => SlotOf(arm, n).transform;
        int I(string n) => SlotOf(arm, n).displayIndex;
        Transform B(int n) => ToolSlot(ui, n);
        Vector3 P(Component x) => x.transform.position;
        view.startStory = Story<LevelStartStory>("StartStory", vt, 0f, m, "1talk");
        view.startStory._armatures.Add(arm);
        var fs = view.finishStory = Story<LevelFinishStory>("FinishStory", vt, 0f, m, "41", 0.5f, m, "39");
        fs._armatures.Add(arm);
        fs.heartParticle = Go<ParticleSystem>("Heart", fs.transform);
        fs.flowerParticle = Go<ParticleSystem>("Flower", fs.transform);
        // The finish story starts disabled; the last assertions check its heart and flower
        // particles play.
        fs.enabled = false;
        var page = Go<LevelPageManager>("Page");
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        page.quanpingsmallParticle = Go<ParticleSystem>("Fx");
        // Each target collider sits on the slot its tool changes; head sits at the container
        // origin and serves both the comb and the bungee.
        var mask = Target("Mask", S("hair"), 0, 2);
        var cap = Target("Cap", S("showercap"), 0, 3);
        var foam = Target("Foam", S("foam"), 1, 2);
        var dry = Target("Dry", S("water_1"), -1, 2);
        var cut = Target("Cut", S("Acutbhair_2"), 2, 1);
        var head = Target("Head", c, 0, 0);
        foreach (var t in new[] { cap, foam, cut }) Go("Arrow", t.transform);
        // The cap and foam slots start hidden at -1, so the later asserts that they show 0 prove
        // the level changed them.
        SlotOf(arm, "showercap").displayIndex = SlotOf(arm, "foam").displayIndex = -1;
        // hairMask and showerCap share slot 1 at the same spot, as do shampoo and shower, and
        // scissor and comb, in slots 2 and 4.
        var hairMask = Tool(B(1), "HairMaskTool", -6, -4, mask);
        // The hair mask is first clicked to open its popup rather than dragged.
        hairMask.GetComponent<UIToolCompleteCheck>().clickTool = true;
        // This inactive Tool child is checked to come on once the mask popup closes.
        Go("Tool", hairMask.transform).SetActive(false);
        var showerCap = Tool(B(1), "ShowerCapTool", -6, -4, cap);
        var shampoo = T2<FoamTool>(B(2), "ShampooTool", -3, -4, foam);
        shampoo.gameObject.AddComponent<UIToolCompleteCheck>();
        var shower = T2<FoamCleanTool>(B(2), "ShowerTool", -3, -4, foam);
        var dryer = Tool(B(3), "DryerTool", 0, -4, dry);
        var scissor = Tool(B(4), "ScissorTool", 3, -4, cut);
        scissor.gameObject.AddComponent<Armature>();
        var comb = Tool(B(4), "CombTool", 3, -4, head);
        // The second tool of each shared slot starts inactive; the steps expect the level to swap
        // it in.
        foreach (var t in new Component[] { showerCap, shower, comb }) t.gameObject.SetActive(false);
        var bungee = Tool(B(5), "BungeeTool", 6, -4, head);
        Popup<MakeHairMaskPopupController>("MakeHairMaskPopup", p =>
        {
            var pc = p.container;
            p.handUITip = Tip(pc);
            p.doneParticle = Go<ParticleSystem>("Done", pc);
            p.mainArmature = Go<Armature>("Bowl", pc);
            p.honeyBase = Go<Armature>("HB", pc);
            var bowl = Go<Slot>("Bw", pc);
            // The bowl starts hidden; it must show index 0 once all four ingredients are in.
            bowl.displayIndex = -1;
            Go("D", bowl.transform);
            // All five popup tools share this one target in the bowl, so stirTool.colliders[0]
            // later gives the bowl position.
            var t = Target("T", bowl.transform, 0, 1);
            CollisionTriggerTool H(Transform b, string n, float x) => T2<CollisionTriggerTool>(b, n + "Tool", x, -2, t);
            p.honeyTool = H(pc, "Honey", -5);
            p.nutOilTool = H(pc, "NutOil", -3);
            p.milkTool = H(pc, "Milk", 3);
            p.stirTool = H(pc, "Stir", 0);
            p.bananaBoard = At(Go("Board", pc), 5, -2).transform;
            p.bananaTool = H(p.bananaBoard, "Banana", 5);
        });
        Popup<TieHairPopupController>("TieHairPopup", p =>
        {
            p.handClickTip = Tip(p.container);
            p.doneParticle = Go<ParticleSystem>("Done", p.container);
            // Each hair side is a slot with two children and a UITouchScale; clicking the right
            // one must set its slot to index 1.
            UITouchScale Hair(string n)
            {
                var s = Go<Slot>(n, p.container).transform;
                Go("A", s);
                Go("B", s);
                return Go<UITouchScale>("Touch", s);
            }
            p.leftTouch = Hair("Left");
            p.rightTouch = Hair("Right");
        });
        Popup<ChooseBungeePopupController>("ChooseBungeePopup", p =>
        {
            p.doneParticle = Go<ParticleSystem>("Done", p.container);
            p.mainArmature = Arm("Girl", p.container, "bungee");
            p.secondBarUI = Ui("SecondBar", p.container);
            p.secondContent = Ui("Content", p.secondBarUI);
            p.secondIconsParent = Ui("Icons", p.secondBarUI);
            var bar = Ui("BungeeIcons", p.secondIconsParent);
            // Three icons are needed so that GetChild(2) exists when the bungee is picked.
            for (int i = 0; i < 3; i++) Ui("Icon" + i, bar, typeof(Image), typeof(ToolIconButton));
            var close = Go<DisplaySpriteFrames>("CloseBtn", Go("UI", p.container).transform, typeof(Image));
            // Two 1×1 sprites give the close button two frames; the test checks its Image ends on
            // frames[1].
            close.frames = new Sprite[2];
            for (int i = 0; i < 2; i++) close.frames[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        });
        var clock = Go<CountDownClock>("CountDownClock");
        clock.hand = Go("Hand", clock.transform).transform;
        // The test later finds the clock as CountDownClock(Clone), the name Unity gives an
        // instantiated copy.
        StandIn.AddResource("CountDownClock", clock.gameObject);
        R(0.1f);
        page.StartGame();
        // Four seconds cover the start story before the tool bar must be on.
        R(4f);
        Assert.True(On(ui.toolBar));
        // Hair mask popup: honey, nut oil, milk, banana, stir.
        Click(hairMask);
        R(0.6f);
        var mp = F("MakeHairMaskPopup").GetComponent<MakeHairMaskPopupController>();
        var bowlT = mp.stirTool.colliders[0].transform;
        // Each ingredient is dropped on the bowl and must be hidden 4.5 s later, before the next
        // one.
        foreach (var tool in new[] { mp.honeyTool, mp.nutOilTool, mp.milkTool, mp.bananaTool })
        {
            DragUI(tool, P(bowlT));
            R(4.5f);
            Assert.False(On(tool));
        }
        Assert.Equal(0, bowlT.parent.GetComponent<Slot>().displayIndex);
        DragUI(mp.stirTool, P(bowlT), 5, 130);
        // Stirring must put the bowl armature in the 2stir state at once; the popup is gone 3 s
        // later.
        Assert.Equal("2stir", mp.mainArmature.animator.state);
        R(3f);
        Assert.Null(F("MakeHairMaskPopup"));
        Assert.True(On(hairMask.transform.Find("Tool")));
        // Mask, shower cap, countdown.
        DragUI(hairMask, P(mask), 5, 210);
        R(0.7f);
        Assert.Equal(-1, I("hair"));
        Assert.True(!On(hairMask) && On(showerCap));
        DragUI(showerCap, P(cap));
        R(0.4f);
        // Comparing tuples asserts both indices in one Equal: cap shown and wet hair hidden.
        Assert.Equal((0, -1), (I("showercap"), I("hairwet")));
        Assert.NotNull(F("CountDownClock(Clone)"));
        // The clock exists right after the cap goes on and is gone 3.8 s later, when the cap is
        // off and the hair shows wet.
        R(3.8f);
        Assert.Null(F("CountDownClock(Clone)"));
        Assert.Equal((-1, 0), (I("showercap"), I("hairwet")));
        Assert.True(Done(hairMask));
        // Foam, rinse.
        DragUI(shampoo, P(foam), 5, 25);
        Assert.Equal(1f, SlotOf(arm, "foam").color.a);
        R(0.7f);
        Assert.True(On(shower));
        DragUI(shower, P(foam), 5, 25);
        R(1f);
        Assert.Equal((-1, 0), (I("foam"), I("water_2")));
        // After rinsing, shampoo is back in slot 2, shower is off again, and the shampoo's check
        // reports Complete.
        Assert.True(On(shampoo) && !On(shower) && Done(shampoo));
        DragUI(dryer, P(dry), 5, 110);
        R(1f);
        Assert.Equal((-1, 0), (I("hairwet"), I("hairdry_1")));
        Assert.True(Done(dryer));
        // Scissor: progress indicator shown, filled, hidden on release.
        DragUI(scissor, P(cut), 5, 20, false);
        Assert.True(On(ui.progressIndicator));
        Assert.Equal(0.42f, ui.progressIndicator.fillAmount, 3);
        ExecuteEvents.Execute(scissor.gameObject, new PointerEventData(), ExecuteEvents.endDragHandler);
        Assert.False(On(ui.progressIndicator));
        R(0.6f);
        DragUI(scissor, P(cut), 5, 40);
        // A longer second drag must fill the indicator past 0.98 and hide the cut hair.
        Assert.True(ui.progressIndicator.fillAmount > 0.98f);
        Assert.Equal(-1, I("Acutbhair_2"));
        R(0.7f);
        Assert.True(On(comb) && !On(scissor));
        // Comb, tie-hair popup.
        DragUI(comb, P(head));
        R(1f);
        var th = F("TieHairPopup").GetComponent<TieHairPopupController>();
        Click(th.leftTouch);
        Click(th.rightTouch);
        Assert.Equal(1, th.rightTouch.GetComponentInParent<Slot>().displayIndex);
        R(1.6f);
        Assert.Null(F("TieHairPopup"));
        // Tying both sides shows _Abhair1 and hides Acutbhair_1.
        Assert.Equal((0, -1), (I("_Abhair1"), I("Acutbhair_1")));
        // Slot 4 returns to the scissor, which is now Complete.
        Assert.True(On(scissor) && !On(comb) && Done(scissor));
        // Bungee popup, finish story, Level3.
        DragUI(bungee, P(head));
        R(1f);
        var bp = F("ChooseBungeePopup").GetComponent<ChooseBungeePopupController>();
        // The icons were built under secondIconsParent but are found under secondContent, so
        // opening the popup is expected to move the bar there.
        Click(bp.secondContent.Find("BungeeIcons").GetChild(2));
        Assert.Equal(2, SlotOf(bp.mainArmature, "bungee").displayIndex);
        var cb = bp.container.Find("UI/CloseBtn").GetComponent<DisplaySpriteFrames>();
        Assert.Same(cb.frames[1], cb.GetComponent<Image>().sprite);
        bp.Close();
        R(2f);
        // Two seconds after Close the tool bar is off but Level3 is not yet reached; five more
        // seconds let the finish story play.
        Assert.False(On(ui.toolBar) || next);
        R(5f);
        Assert.True(fs.heartParticle.isPlaying && fs.flowerParticle.isPlaying && next);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }
}
