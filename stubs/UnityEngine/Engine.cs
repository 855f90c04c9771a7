// Stand-in for the rest of the Unity engine the scripts touch: the console log, time, the mouse, the screen and
// an orthographic camera, PlayerPrefs in memory, Resources and scenes added by the host, 2D box colliders,
// and renderers, particles, animators and audio as plain state (nothing is drawn or heard).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log, null); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
        public static void LogError(object message) { Write(message, LogType.Error, null); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace); }

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (stackTrace == null ? "" : "\n" + stackTrace));
            Application.Raise(text, stackTrace ?? "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Time
    {
        public static float time { get { return (float)StandIn.s_Time; } }
        public static float deltaTime { get { return StandIn.s_DeltaTime; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return StandIn.s_MousePosition; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, unlike Unity, where Screen.width and height give the
        /// current window's size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// Any active, enabled camera counts here, the first one found; Unity's Camera.main takes
        /// only an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var go in StandIn.s_Objects)
                    if (!go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        /// <summary>
        /// Every camera is treated as an unrotated orthographic one here; Unity also handles
        /// rotation and perspective projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * UnitsPerPixel, p.y + (position.y - Screen.height / 2f) * UnitsPerPixel, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / UnitsPerPixel + Screen.width / 2f, (position.y - p.y) / UnitsPerPixel + Screen.height / 2f, position.z - p.z);
        }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> s_Values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) { return s_Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { s_Values[key] = value; }
    }

    public static class Resources
    {
        // What the host added with StandIn.AddResource; else, for a TextAsset, Resources/<path>.txt beside the program.
        public static T Load<T>(string path) where T : Object
        {
            if (StandIn.s_Resources.TryGetValue(path, out var obj))
            {
                if (obj is T found) return found;
                if (obj is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return (T)(Object)go.GetComponent(typeof(T));
                return null;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (typeof(T) == typeof(TextAsset) && File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file));
            return null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { }
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public string sortingLayerName { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Once played, a system stays playing here; in Unity a non-looping system stops by itself
        /// when its duration ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    /// <summary>
    /// A plain class here, not a component as Unity's Animator is, so it can't be added to or found
    /// on a GameObject.
    /// </summary>
    public class Animator
    {
        public float speed { get; set; } = 1f;
        public string state { get; private set; }
        public void Play(string stateName) { state = stateName; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop here; in Unity a non-looping source stops playing when
        /// its clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public bool OverlapPoint(Vector2 point)
        {
            Rect r = WorldRect();
            return point.x >= r.x && point.x <= r.x + r.width && point.y >= r.y && point.y <= r.y + r.height;
        }

        internal bool Overlaps(Collider2D other)
        {
            Rect a = WorldRect(), b = other.WorldRect();
            return a.x < b.x + b.width && b.x < a.x + a.width && a.y < b.y + b.height && b.y < a.y + a.height;
        }

        internal virtual Rect WorldRect()
        {
            Vector3 p = transform.position;
            return new Rect(p.x, p.y, 0, 0);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal override Rect WorldRect()
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            float w = Math.Abs(size.x * s.x), h = Math.Abs(size.y * s.y);
            return new Rect(p.x + offset.x * s.x - w / 2, p.y + offset.y * s.y - h / 2, w, h);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame: the old scene's objects go, then the host's builder runs.
        public static void LoadScene(string sceneName) { StandIn.RequestScene(sceneName); }
    }
}
