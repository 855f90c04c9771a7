/*
 * Plays level 1 from start to end on a scene built by hand. Products are marked by the
 * displayIndex of their 1_cargo slot: tray tools fill in the shelf's missing ones, the mother's
 * 1_glue slot asks for products to drag to the cart, and View2 scans each one, bags it and shows a
 * rising price. View3 then takes coins to the drawer. The test ends when Level2 loads and the
 * unlock count reaches 1.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Level1;

public class Level1Tests : GameTest
{
    /// <summary>
    /// A draggable world product with a box collider and an armature A whose 1_cargo slot names the
    /// product and whose 2_shadow slot is its outline.
    /// </summary>
    static SpriteDragHoverListener Drag(string n, Transform p, float x, float y)
    {
        var d = At(Go(n, p, typeof(SpriteDrag), typeof(BoxCollider2D), typeof(SpriteRenderer)), x, y).AddComponent<SpriteDragHoverListener>();
        Arm("A", d.transform, "1_cargo", "2_shadow");
        return d;
    }

    /// <summary>
    /// Reads slot s of the armature A under c; the test treats -1 as nothing shown.
    /// </summary>
    static int Cargo(Component c, string s = "1_cargo") { return c.transform.Find("A/slots/" + s).GetComponent<Bone2D.Slot>().displayIndex; }

    [Fact]
    public void Level1StocksShopsScansBagsAndPays()
    {
        bool next = false;
        // The Level2 builder only sets next, so the scene change can be seen without building
        // Level 2.
        StandIn.AddScene("Level2", () => next = true);
        var ui = LevelUI<GameUIController>(1);
        var tray = Ui("ProductDragTools", Ui("Bottom_Anchor", ui.transform));
        var view = Go<GameViewController>("GameView");
        view.gameObject.SetActive(false);
        var c = view.container = Go("Container", view.transform).transform;
        view.bottomDragTools = tray;
        // Three products to collect, as the three cart drags below expect.
        view.collectProductCount = 3;
        view.mainArmature = Arm("Mom", c, "1_glue");
        view.startStory = Story<LevelStartStory>("StartStory", view.transform, 0f, "Mom", "1talk");
        view.startStory._armatures.Add(view.mainArmature);
        var page = Go<LevelPageManager>("LevelPageManager");
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        page.quanpingsmallParticle = Go<ParticleSystem>("Particle");

        var shelf = Go("Products", Go("View1", c).transform).transform;
        var products = new SpriteDragHoverListener[4];
        // Four products on the shelf at x = -6, -4, -2 and 0, y = 3; the cart is a 2-unit box at
        // (6, 3).
        for (int i = 0; i < 4; i++) products[i] = Drag("P" + i, shelf, -6 + 2 * i, 3);
        var cart = (view.shoppingCartTarget = Target("Cart", c, 6, 3, 2)).transform;
        var tools = new CollisionTriggerTool[2];
        for (int i = 0; i < 2; i++)
        {
            var t = Ui("Item" + i, tray, typeof(Image), typeof(UGUIDrag));
            t.position = new Vector3(-6 + 2 * i, -1, 0);
            Arm("A", t, "1_cargo", "2_shadow");
            tools[i] = t.gameObject.AddComponent<CollisionTriggerTool>();
        }
        var v2 = Go("View2", c).transform;
        v2.gameObject.SetActive(false);
        var v2Arm = Arm("view2_lv1", v2, "1_glue2");
        var table = Go("table", Go("root", v2Arm.transform).transform).transform;
        Arm("conveyor", table);
        Arm("scanister", table);
        var newPos = At(Go("NewProductPos", table), -3, -2).transform;
        var bag = Target("BagTarget", table, -6.5f, -2, 3).transform;
        Go("Arrow", bag);
        var money = Go<Text>("Money", Go("TextCanvas", table).transform);
        Drag("cargoDragPrefab", v2, 0, 8);
        var pos = At(Go("ProductPos", v2), 6, -2).transform;
        var scan = (view.scanAreaTarget = Target("Scan", v2, 0, -2)).transform;
        var v3 = Go("View3", c);
        v3.SetActive(false);
        var desk = SlotOf(Arm("drawer", v3.transform, "desk12"), "desk12").transform;
        var cash = Go("MoneyParent", v3.transform).transform;
        for (int i = 0; i < 2; i++)
        {
            Target("D" + i, desk, 4 * i - 2, 0);
            Drag("M" + i, cash, 4 * i - 2, -4.5f);
        }

        StandIn.Run(3f);
        Assert.True(ui.toolBar.gameObject.activeSelf);
        Assert.True(ui.handTip.gameObject.activeSelf);
        foreach (var p in products)
            Assert.Equal(Cargo(p) < 2 ? Cargo(p) : -1, Cargo(p, "2_shadow"));
        foreach (var t in tools)
        {
            // Each tray tool is dropped on the product with the same cargo; that clears its
            // outline and hides the tool a second later.
            var p = products.First(q => Cargo(q) == Cargo(t));
            DragUI(t, p.transform.position);
            Assert.False(ui.handTip.gameObject.activeSelf);
            StandIn.Run(1f);
            Assert.False(t.gameObject.activeSelf);
            Assert.Equal(-1, Cargo(p, "2_shadow"));
        }

        var glue = SlotOf(view.mainArmature, "1_glue");
        StandIn.Run(2f);
        // A product the 1_glue slot doesn't ask for goes back to the shelf.
        var wrong = products.First(q => Cargo(q) != glue.displayIndex);
        MouseDrag(wrong.transform.position, cart.position);
        StandIn.Run(0.5f);
        Assert.Equal(shelf, wrong.transform.parent);
        for (int i = 0; i < 3; i++)
        {
            var p = products.First(q => Cargo(q) == glue.displayIndex);
            MouseDrag(p.transform.position, cart.position);
            StandIn.Run(0.7f);
            Assert.Equal(cart, p.transform.parent);
            // The request is cleared at once; a second later 1_glue shows the next product wanted.
            Assert.Equal(-1, glue.displayIndex);
            StandIn.Run(1f);
        }

        StandIn.Run(2f);
        Assert.True(v2.gameObject.activeSelf);
        Assert.Equal("", money.text);
        var screen = SlotOf(v2Arm, "1_glue2");
        float paid = 0;
        for (int i = 0; i < 3; i++)
        {
            // Each scan takes the product waiting at ProductPos; the screen shows its cargo in
            // cart order, the money text must rise, and 3.5 s later the product is at
            // NewProductPos.
            var p = pos.GetChild(0);
            MouseDrag(p.position, scan.position);
            Assert.Equal(Cargo(cart.GetChild(i)), screen.displayIndex);
            float m = float.Parse(money.text);
            Assert.True(m > paid);
            paid = m;
            StandIn.Run(3.5f);
            Assert.Equal(newPos, p.parent);
            Assert.Equal(-1, screen.displayIndex);
        }

        for (int i = 2; i >= 0; i--)
        {
            MouseDrag(newPos.GetChild(0).position, bag.position);
            Assert.Equal(i, newPos.childCount);
            StandIn.Run(1f);
        }
        // Four children: the Arrow plus the three bagged products.
        Assert.Equal(4, bag.childCount);
        StandIn.Run(1.5f);
        Assert.True(v3.activeSelf);
        for (int i = 0; i < 2; i++)
        {
            var m = cash.GetChild(0);
            // Coin i goes to desk target i and is hidden 0.6 s later.
            MouseDrag(m.position, desk.GetChild(i).position);
            StandIn.Run(0.6f);
            Assert.False(m.gameObject.activeSelf);
        }
        StandIn.Run(1.2f);
        Assert.False(v3.activeSelf);
        Assert.False(next);
        // View3 closes after 1.2 s, but Level2 loads only some seconds later.
        StandIn.Run(3f);
        Assert.True(next);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }
}
