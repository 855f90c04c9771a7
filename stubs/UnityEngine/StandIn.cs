// Host-only control of the Unity engine stand-in. StandIn is NOT a Unity API: it is what a host (the example
// program, the tests) calls to do the engine's part - stepping frames, adding resources and scenes, pressing
// the mouse - and it holds the engine's frame loop: component messages found by reflection, coroutines,
// end-of-frame destroys and scene loads, Instantiate's deep clone and the 2D trigger messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();
        static HashSet<KeyValuePair<Collider2D, Collider2D>> s_Touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
        internal static readonly List<Action> s_ResetHooks = new List<Action>();
        static string s_PendingScene;
        static bool s_InFrame, s_MousePressed, s_MouseWasPressed;
        static GameObject s_MouseTarget;
        internal static int s_Frame;
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static Vector3 s_MousePosition;

        // Runs one frame: pending Awake/Start, mouse messages, Update, coroutines, end of frame (end-of-frame
        // coroutines, due destroys, a requested scene load), then the 2D trigger messages.
        public static void Step(float dt = 1f / 60f)
        {
            s_Frame++;
            s_DeltaTime = dt;
            s_Time += dt;
            s_InFrame = true;
            try
            {
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                foreach (var b in s_Behaviours.ToArray()) if (!b.m_Awoken && Live(b)) Wake(b);
                MouseMessages();
                foreach (var b in s_Behaviours.ToArray())
                {
                    if (b.m_Started || !b.m_Awoken || !Live(b) || !b.enabled) continue;
                    b.m_Started = true;
                    if (Invoke(b, "Start", null, false, out var result) && result is IEnumerator routine) StartCoroutine(b, routine);
                }
                // Only Update is sent in this loop. Unity also calls FixedUpdate and LateUpdate
                // each frame, which this stub never does.
                foreach (var b in s_Behaviours.ToArray()) if (b.m_Started && Live(b) && b.enabled) Call(b, "Update");
                RunCoroutines(false);
                RunCoroutines(true);
                foreach (var d in s_Destroys.ToArray())
                    if (d.Value <= s_Time + 1e-6) { s_Destroys.Remove(d); if (d.Key) DestroyNow(d.Key); }
                if (s_PendingScene != null) LoadPendingScene();
                // Trigger messages come last and once per Step here, while Unity sends them from
                // its fixed-timestep physics update, before Update.
                TriggerMessages();
            }
            finally { s_InFrame = false; }
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            double end = s_Time + seconds - 1e-6;
            while (s_Time < end) Step(dt);
        }

        // Destroys every object and forgets resources, scenes, PlayerPrefs and time (between tests).
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray()) if (go) DestroyNow(go);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_Resources.Clear();
            s_Scenes.Clear();
            s_Touching.Clear();
            PlayerPrefs.s_Values.Clear();
            AudioListener.pause = false;
            s_PendingScene = null;
            s_MousePressed = s_MouseWasPressed = false;
            s_MouseTarget = null;
            s_Frame = 0;
            s_Time = 0;
            Random.InitState(0);
            foreach (var hook in s_ResetHooks) hook();
        }

        // A resource for Resources.Load; a GameObject becomes a prefab: out of the scene, never awake or updated.
        public static void AddResource(string path, Object obj)
        {
            if (obj is GameObject go) MarkAsset(go);
            s_Resources[path] = obj;
        }

        static void MarkAsset(GameObject go)
        {
            go.m_IsAsset = true;
            foreach (var child in go.transform.m_Children) MarkAsset(child.gameObject);
        }

        public static void AddScene(string name, Action build) { s_Scenes[name] = build; }

        // The host's mouse: its screen position and whether the button is held; messages follow on the next Step.
        public static void SetMouse(Vector3 screenPosition, bool pressed)
        {
            s_MousePosition = screenPosition;
            s_MousePressed = pressed;
        }

        internal static void RequestScene(string name) { s_PendingScene = name; }

        static void LoadPendingScene()
        {
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (var go in s_Objects.ToArray())
                if (go && go.transform.m_Parent == null && !go.m_KeepOnLoad && !go.m_IsAsset) DestroyNow(go);
            if (!s_Scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            s_InFrame = false; // the scene's objects wake together on the next frame, as a loaded scene's do
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_InFrame = true; }
        }

        static bool Live(MonoBehaviour b) { return !b.m_Destroyed && !b.gameObject.m_IsAsset && b.gameObject.activeInHierarchy; }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!(c is MonoBehaviour b)) return;
            s_Behaviours.Add(b);
            if (s_InFrame && Live(b)) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            b.m_Awoken = true;
            Call(b, "Awake");
            if (b.enabled && Live(b)) Call(b, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.m_Destroyed) continue;
                if (!active)
                {
                    StopCoroutines(b);
                    if (b.m_Awoken && b.enabled) Call(b, "OnDisable");
                }
                else if (!b.m_Awoken) { if (s_InFrame && Live(b)) Wake(b); }
                else if (b.enabled) Call(b, "OnEnable");
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) ActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && b.m_Awoken && b.gameObject.activeInHierarchy) Call(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void DestroyLater(Object obj, float t) { s_Destroys.Add(new KeyValuePair<Object, double>(obj, s_Time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToArray()) DestroyComponent(c);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopCoroutines(b);
                if (b.m_Awoken)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
            }
            c.m_Destroyed = true;
        }

        // --- messages: the most derived declaration of the name, any access level, 0 or 1 parameter ---

        static MethodInfo[] FindMethods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (s_Methods.TryGetValue(key, out var found)) return found;
            found = new MethodInfo[0];
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var list = new List<MethodInfo>();
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) list.Add(m);
                if (list.Count > 0) { found = list.ToArray(); break; }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static bool Call(MonoBehaviour b, string name, object arg = null, bool hasArg = false)
        {
            return Invoke(b, name, arg, hasArg, out _);
        }

        static bool Invoke(MonoBehaviour b, string name, object arg, bool hasArg, out object result)
        {
            result = null;
            MethodInfo method = null;
            foreach (var m in FindMethods(b.GetType(), name))
            {
                var ps = m.GetParameters();
                bool fits = ps.Length == 0 ? !hasArg || arg == null : hasArg && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg));
                if (fits || method == null) method = m;
                if (fits) break;
            }
            if (method == null) return false;
            try { result = method.Invoke(b, method.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        static void SendToAll(GameObject go, string name, object arg = null)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour b && !b.m_Destroyed) Call(b, name, arg, arg != null);
        }

        // --- coroutines ---

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!b.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = b };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (var c in s_Coroutines) if (c.m_Owner == b) c.m_Done = true;
        }

        static void Advance(Coroutine c)
        {
            c.m_EndOfFrame = false;
            c.m_Waiting = null;
            while (c.m_Stack.Count > 0)
            {
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!moved) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator inner) { c.m_Stack.Push(inner); continue; }
                c.m_Frame = s_Frame + 1;
                c.m_Until = y is WaitForSeconds w ? s_Time + w.m_Seconds : 0;
                c.m_EndOfFrame = y is WaitForEndOfFrame;
                c.m_Waiting = y as Coroutine;
                return;
            }
            c.m_Done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_EndOfFrame != endOfFrame) continue;
                if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (!endOfFrame && (s_Frame < c.m_Frame || s_Time + 1e-6 < c.m_Until || (c.m_Waiting != null && !c.m_Waiting.m_Done))) continue;
                Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // --- Instantiate: a deep clone of the GameObject tree, references inside the tree remapped ---

        internal static T Clone<T>(T original) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool inFrame = s_InFrame;
            s_InFrame = false; // nothing wakes before every field is copied
            GameObject clone;
            try
            {
                clone = CloneTree(source, null, map);
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), typeof(Component), map);
            }
            finally { s_InFrame = inFrame; }
            clone.name = source.name + "(Clone)";
            clone.transform.m_LocalPosition = source.transform.position;
            if (s_InFrame) foreach (var b in clone.GetComponentsInChildren<MonoBehaviour>()) if (!b.m_Awoken && Live(b)) Wake(b);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            if (source.transform is RectTransform rect)
            {
                var r = go.AddComponent<RectTransform>();
                r.anchoredPosition = rect.anchoredPosition;
                r.sizeDelta = rect.sizeDelta;
            }
            var t = go.transform;
            t.m_LocalPosition = source.transform.m_LocalPosition;
            t.m_LocalScale = source.transform.m_LocalScale;
            t.m_Euler = source.transform.m_Euler;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            map[source] = go;
            map[source.transform] = t;
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.m_Children) CloneTree(child.gameObject, t, map);
            return go;
        }

        // Copies what Unity serialises: public or [SerializeField] fields, not [NonSerialized] or readonly.
        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, out var value)) f.SetValue(to, value);
                }
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            // A null field of a [Serializable] class stays null in the clone here, while Unity's
            // serialization does not keep null for such fields and gives the clone a new instance.
            if (value == null || value is string || type.IsValueType) return true;
            if (value is Object o) { if (map.TryGetValue(o, out var mapped)) copy = mapped; return true; }
            if (value is Array array)
            {
                var a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) if (TryCopy(array.GetValue(i), a.GetType().GetElementType(), map, out var e)) a.SetValue(e, i);
                copy = a;
                return true;
            }
            var vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value) { TryCopy(item, vt.GetGenericArguments()[0], map, out var e); list.Add(e); }
                copy = list;
                return true;
            }
            if (!vt.IsDefined(typeof(SerializableAttribute), false) || vt.Assembly == typeof(object).Assembly) return false;
            copy = Activator.CreateInstance(vt, true);
            CopyFields(value, copy, vt, typeof(object), map);
            return true;
        }

        // --- the mouse: OnMouseDown/Drag/Up/UpAsButton to the collider under it, as Unity sends them ---

        static void MouseMessages()
        {
            if (s_MousePressed && !s_MouseWasPressed)
            {
                s_MouseTarget = ColliderUnderMouse();
                if (s_MouseTarget) SendToAll(s_MouseTarget, "OnMouseDown");
            }
            else if (s_MousePressed && s_MouseTarget && s_MouseTarget.activeInHierarchy) SendToAll(s_MouseTarget, "OnMouseDrag");
            else if (!s_MousePressed && s_MouseWasPressed && s_MouseTarget)
            {
                var target = s_MouseTarget;
                SendToAll(target, "OnMouseUp");
                if (ColliderUnderMouse() == target) SendToAll(target, "OnMouseUpAsButton");
                s_MouseTarget = null;
            }
            s_MouseWasPressed = s_MousePressed;
        }

        // The nearest enabled collider under the mouse (lowest z; of equals, the newest).
        static GameObject ColliderUnderMouse()
        {
            var camera = Camera.main;
            if (!camera) return null;
            Vector3 point = camera.ScreenToWorldPoint(s_MousePosition);
            Collider2D best = null;
            foreach (var col in LiveColliders())
                if (col.OverlapPoint(point) && (best == null || col.transform.position.z <= best.transform.position.z)) best = col;
            return best ? best.gameObject : null;
        }

        static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (var go in s_Objects)
                if (!go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy)
                    foreach (var c in go.m_Components) if (c is Collider2D col && !col.m_Destroyed && col.enabled) list.Add(col);
            return list;
        }

        // --- 2D triggers: Enter/Stay/Exit to both objects of each overlapping pair where one is a trigger ---

        static void TriggerMessages()
        {
            var cols = LiveColliders();
            var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    // Any overlapping pair with a trigger gets messages here, with no Rigidbody2D
                    // needed, whereas Unity reports contacts only when at least one of the two
                    // colliders is attached to a Rigidbody2D.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && a.Overlaps(b))
                        now.Add(a.m_Id < b.m_Id ? new KeyValuePair<Collider2D, Collider2D>(a, b) : new KeyValuePair<Collider2D, Collider2D>(b, a));
                }
            foreach (var pair in now)
            {
                string message = s_Touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                SendToAll(pair.Key.gameObject, message, pair.Value);
                SendToAll(pair.Value.gameObject, message, pair.Key);
            }
            foreach (var pair in s_Touching)
                if (!now.Contains(pair) && pair.Key && pair.Value)
                {
                    SendToAll(pair.Key.gameObject, "OnTriggerExit2D", pair.Value);
                    SendToAll(pair.Value.gameObject, "OnTriggerExit2D", pair.Key);
                }
            s_Touching = now;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done, m_EndOfFrame;
        internal int m_Frame;
        internal double m_Until;
        internal Coroutine m_Waiting;
        internal Coroutine() { }
    }
}
