using System;
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a fresh engine stand-in with a camera and hears the log; an exception logged by the
// game fails it. The helpers build objects as a scene or prefab would hold them, and act as the player.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    readonly List<string> m_Exceptions = new List<string>();

    protected GameTest()
    {
        // Reset comes first, so the camera below lives in this test's fresh state.
        StandIn.Reset();
        Application.logMessageReceived += OnLog;
        // At z = -10 with size 5, one unit is 108 px: world (1, 0, 0) maps to screen (1068, 540,
        // 10).
        Go("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(condition);
        // Only LogType.Exception fails a test; LogError and LogWarning are just recorded.
        if (type == LogType.Exception) m_Exceptions.Add(condition + "\n" + stackTrace);
    }

    public virtual void Dispose()
    {
        // Unhooked before the assert, which throws on failure and would otherwise leave this
        // handler hearing later tests.
        Application.logMessageReceived -= OnLog;
        Assert.True(m_Exceptions.Count == 0, string.Join("\n", m_Exceptions));
    }

    // --- building ---

    protected static GameObject Go(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        // false keeps local values, so a new child sits at its parent's origin.
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    protected static T Go<T>(string name, Transform parent = null, params Type[] components) where T : Component
    {
        return Go(name, parent, components).AddComponent<T>();
    }

    protected static GameObject At(GameObject go, float x, float y)
    {
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    // A UI object (RectTransform).
    protected static RectTransform Ui(string name, Transform parent = null, params Type[] components)
    {
        var go = Go(name, parent, components);
        return go.AddComponent<RectTransform>();
    }

    // A target area with a box collider, at (x, y).
    protected static BoxCollider2D Target(string name, Transform parent, float x, float y, float size = 1f)
    {
        var col = Go<BoxCollider2D>(name, parent);
        col.transform.position = new Vector3(x, y, 0);
        col.size = new Vector2(size, size);
        return col;
    }

    // A Bone2D armature with its slots (paths under "slots/").
    protected static Armature Arm(string name, Transform parent, params string[] slots)
    {
        var arm = Go<Armature>(name, parent);
        var root = Go("slots", arm.transform).transform;
        foreach (var s in slots) Go<Slot>(s, root);
        return arm;
    }

    protected static Slot SlotOf(Component armature, string slot)
    {
        return armature.transform.Find("slots/" + slot).GetComponent<Slot>();
    }

    // A dragged UI tool in a tool bar slot (its first tool carries the slot's check), aimed at its targets.
    protected static CollisionTriggerTool Tool(Transform slot, string name, float x, float y, params Collider2D[] targets)
    {
        var go = Ui(name, slot, typeof(Image)).gameObject;
        go.transform.position = new Vector3(x, y, 0);
        // The search includes inactive children, so only the first tool in a slot gets the check.
        if (slot.GetComponentInChildren<UIToolCompleteCheck>(true) == null) go.AddComponent<UIToolCompleteCheck>();
        go.AddComponent<UGUIDrag>();
        var tool = go.AddComponent<CollisionTriggerTool>();
        tool.colliders.AddRange(targets);
        return tool;
    }

    // A popup prefab: T on the root, its container a child; added to Resources under name.
    protected static T Popup<T>(string name, Action<T> build = null) where T : BasePopUp
    {
        var popup = Go<T>(name);
        // Set before build so that build can hang buttons under the container.
        popup.container = Ui("Container", popup.transform);
        if (build != null) build(popup);
        StandIn.AddResource(name, popup.gameObject);
        return popup;
    }

    // The scene lock's popup prefab (levels 2-6 open behind it; the lock's own test opens it).
    protected static SceneLockPopUp LockPopup()
    {
        return Popup<SceneLockPopUp>("SceneLockPopUp", p =>
        {
            p.buyButton = Go<UITouchScale>("Buy", p.container);
            p.closeButton = Go<UITouchScale>("Close", p.container);
        });
    }

    // The level UI: hand tips, the tool bar with its slots Tool1..ToolN, the second bar with a <Choice>Icons
    // bar of `icons` icons per choice and its confirm button, the progress indicator.
    protected static T LevelUI<T>(int slots, int icons = 3, params string[] choices) where T : BaseGameUIController
    {
        var ui = Go<T>("Canvas");
        ui.handTip = Ui("HandTip", ui.transform);
        Go<Image>("Hand", ui.handTip);
        ui.handClickTip = Ui("HandClickTip", ui.transform);
        ui.toolBar = Ui("ToolBar", ui.transform);
        for (int i = 1; i <= slots; i++) Ui("Tool" + i, ui.toolBar);
        ui.secondBar = Ui("SecondBar", ui.transform);
        foreach (var choice in choices)
        {
            var bar = Ui(choice + "Icons", ui.secondBar);
            for (int i = 0; i < icons; i++) Ui("Icon" + i, bar, typeof(Image), typeof(ToolIconButton));
        }
        Ui("ConfirmBtn", ui.secondBar, typeof(UITouchScale));
        ui.progressIndicator = Ui("Progress", ui.transform).gameObject.AddComponent<Image>();
        return ui;
    }

    protected static Transform ToolSlot(BaseGameUIController ui, int n)
    {
        return ui.toolBar.Find("Tool" + n);
    }

    // A story with its timeline: (time, role, animation) entries.
    protected static T Story<T>(string name, Transform parent, params object[] entries) where T : LevelStoryBase
    {
        var story = Go<T>(name, parent);
        var player = story.gameObject.AddComponent<SoundTimeLinePlayer>();
        // A trailing group of fewer than three is dropped. The time must be boxed as a float (1f),
        // because an int fails the cast. Sounds are named by the group's start index: Vo/0, Vo/3,
        // Vo/6.
        for (int i = 0; i + 2 < entries.Length; i += 3)
            player.timeLine.Add(new SoundTimeLinePlayer.TimeLineData { time = (float)entries[i], role = (string)entries[i + 1], animation = (string)entries[i + 2], sound = "Vo/" + i });
        return story;
    }

    // --- playing ---

    protected static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    static PointerEventData Pointer(Vector3 world)
    {
        Vector3 s = Screen(world);
        return new PointerEventData { position = new Vector2(s.x, s.y) };
    }

    // A UI click (press and click) on go.
    protected static void Click(Component go)
    {
        // Both events use the object's own position; the step then lets its frame run.
        ExecuteEvents.Execute(go.gameObject, Pointer(go.transform.position), ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go.gameObject, Pointer(go.transform.position), ExecuteEvents.pointerClickHandler);
        StandIn.Step();
    }

    // A UI drag of tool from where it is to `to` in `moves` steps, then `wiggles` more moves there (a frame
    // each), then, if release, letting go.
    protected static void DragUI(Component tool, Vector3 to, int moves = 5, int wiggles = 0, bool release = true)
    {
        var go = tool.gameObject;
        Vector3 from = go.transform.position;
        ExecuteEvents.Execute(go, Pointer(from), ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go, Pointer(from), ExecuteEvents.beginDragHandler);
        for (int i = 1; i <= moves + wiggles; i++)
        {
            // t clamps at 1 after `moves`, so the wiggles stay at `to`. Odd i adds 0.01 in x: with
            // moves 5 and wiggles 2, i = 6 adds 0 and i = 7 adds 0.01.
            float t = Math.Min(1f, (float)i / moves);
            Vector3 p = from + (to - from) * t + new Vector3(i > moves ? (i % 2) * 0.01f : 0, 0, 0);
            ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.dragHandler);
            StandIn.Step();
        }
        if (release) ExecuteEvents.Execute(go, Pointer(to), ExecuteEvents.endDragHandler);
        // Runs a frame even when the tool is kept held.
        StandIn.Step();
    }

    // A mouse drag (for world sprites with colliders) from one world point to another.
    protected static void MouseDrag(Vector3 from, Vector3 to, int moves = 5)
    {
        StandIn.SetMouse(Screen(from), true);
        // The press gets its own frame before any move.
        StandIn.Step();
        for (int i = 1; i <= moves; i++)
        {
            StandIn.SetMouse(Screen(from + (to - from) * ((float)i / moves)), true);
            StandIn.Step();
        }
        StandIn.SetMouse(Screen(to), false);
        StandIn.Step();
    }

    protected static void Tap(Vector3 world)
    {
        // With zero moves the loop is skipped, so the mouse goes down and up at the same point.
        MouseDrag(world, world, 0);
    }
}
