// Stand-in for DOTween (DG.Tweening), which no package registry serves: a small working tween engine with only
// the members the game's scripts use. Every tween eases its value over time, driven each frame by a hidden
// "[DOTween]" object; sequences run their tweens one after another on a linear timeline.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using static DG.Tweening.DOTween;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { InOutQuad, OutBack, InBack, OutSine, OutQuad, OutQuart }

    public enum LoopType { Restart }

    public abstract class Tween
    {
        internal Object m_Target;
        internal float m_Delay, m_Duration, m_Start;
        internal double m_Time;
        internal int m_Loops = 1, m_Loop;
        internal bool m_Relative, m_Started, m_Finished, m_Killed;
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnComplete;

        internal bool Dead { get { return m_Target is Object && !m_Target; } }

        internal virtual void Begin() { }
        internal abstract void Apply(float time);
        internal virtual void Rewind() { m_Loop = 0; m_Finished = false; }

        // Moves to time t since the tween began (its delay included); true once the last loop has ended.
        internal bool Seek(float t)
        {
            t -= m_Delay;
            if (t < 0) return false;
            if (!m_Started) { m_Started = true; Begin(); }
            int loops = Math.Max(m_Loops, 1);
            bool done = m_Loops >= 0 && t + 1e-5f >= m_Duration * loops;
            int loop = done ? loops - 1 : m_Duration > 0 ? (int)(t / m_Duration) : 0;
            if (loop != m_Loop) { Apply(m_Duration); Rewind(); m_Loop = loop; }
            Apply(done ? m_Duration : t - loop * m_Duration);
            return done;
        }

        internal void Complete()
        {
            if (!m_Started) { m_Started = true; Begin(); }
            Apply(m_Duration);
            Fire();
        }

        internal void Fire() { if (m_OnComplete != null) m_OnComplete(); }
    }

    public abstract class Tweener : Tween { }

    // A tweener over a value seen as floats: each is eased from its start to its end value.
    sealed class Core : Tweener
    {
        readonly Func<float[]> m_Get;
        readonly Action<float[]> m_Set;
        readonly float[] m_To;
        float[] m_From;

        internal Core(Object target, Func<float[]> get, Action<float[]> set, float[] to, float duration)
        {
            m_Target = target;
            m_Get = get;
            m_Set = set;
            m_To = to;
            m_Duration = duration;
        }

        internal override void Begin()
        {
            m_From = m_Get();
            if (m_Relative) for (int i = 0; i < m_To.Length; i++) m_To[i] += m_From[i];
        }

        internal override void Apply(float time)
        {
            float p = time >= m_Duration ? 1 : time <= 0 ? 0 : Evaluate(m_Ease, time / m_Duration);
            var v = new float[m_To.Length];
            for (int i = 0; i < v.Length; i++) v[i] = m_From[i] * (1 - p) + m_To[i] * p;
            m_Set(v);
        }

        internal override void Rewind()
        {
            base.Rewind();
            if (m_Started) Apply(-1); // the start value, even for a zero duration
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> m_Children = new List<Tween>();

        internal Sequence() { }

        internal override void Apply(float time)
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                var c = m_Children[i];
                if (c.m_Finished || c.m_Killed || time < c.m_Start || c.Dead || !c.Seek(time - c.m_Start)) continue;
                c.m_Finished = true;
                c.Fire();
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            for (int i = m_Children.Count - 1; i >= 0; i--) m_Children[i].Rewind();
        }
    }

    sealed class Runner : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        static Runner s_Runner;

        static DOTween() { StandIn.s_ResetHooks.Add(s_Tweens.Clear); }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new Core(null, () => F(getter()), a => setter(C(a)), F(endValue), duration));
        }

        public static Tweener To(DOGetter<Rect> getter, DOSetter<Rect> setter, Rect endValue, float duration)
        {
            return Add(new Core(null, () => F(getter()), a => setter(new Rect(a[0], a[1], a[2], a[3])), F(endValue), duration));
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (!s_Runner)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<Runner>();
            }
            s_Tweens.Add(t);
            return t;
        }

        // Advances every live tween, those made earlier in this frame too; tweens made meanwhile wait for the next.
        internal static void Update(float dt)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (t.m_Killed) continue;
                if (t.Dead) t.Kill();
                else if (t.Seek((float)(t.m_Time += dt))) { t.Kill(); t.Fire(); }
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (ease)
            {
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
                case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutQuart: return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                default: return t; // linear, as (Ease)(-1) for DOJump
            }
        }

        internal static float[] F(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        internal static float[] F(Color c) { return new[] { c.r, c.g, c.b, c.a }; }
        internal static float[] F(Rect r) { return new[] { r.x, r.y, r.width, r.height }; }
        internal static Vector3 V(float[] a) { return new Vector3(a[0], a[1], a[2]); }
        internal static Color C(float[] a) { return new Color(a[0], a[1], a[2], a[3]); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { return t.SetRelative(true); }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.m_Relative = isRelative; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { return t.SetLoops(loops); }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s_Tweens.Remove(t);
            t.m_Start = s.m_Duration;
            s.m_Duration += t.m_Delay + t.m_Duration * Math.Max(t.m_Loops, 1);
            s.m_Children.Add(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval) { s.m_Duration += interval; return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.m_Killed) return;
            t.m_Killed = true;
            s_Tweens.Remove(t);
            if (complete) t.Complete();
        }

        /// <summary>
        /// Does nothing here, because these tweens start on their own and are never paused; in
        /// DOTween, Play resumes a paused tween.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween { return t; }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToArray())
                if (ReferenceEquals(t.m_Target, target)) { t.Kill(complete); n++; }
            return n;
        }

        static Tweener Make(Object target, Func<float[]> get, Action<float[]> set, float[] to, float d)
        {
            return Add(new Core(target, get, set, to, d));
        }

        static Tweener V3(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float d)
        {
            return Make(target, () => F(get()), a => set(V(a)), F(to), d);
        }

        static Tweener F1(Object target, Func<float> get, Action<float> set, float to, float d)
        {
            return Make(target, () => new[] { get() }, a => set(a[0]), new[] { to }, d);
        }

        static Vector3 With(Vector3 v, int axis, float value) { if (axis == 0) v.x = value; else v.y = value; return v; }
        static Color Alpha(Color c, float a) { c.a = a; return c; }
        static float Round(float f) { return (float)Math.Round(f); }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return V3(t, () => t.localScale, v => t.localScale = v, endValue, duration); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) { return V3(t, () => t.position, v => t.position = v, endValue, duration); }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) { return F1(t, () => t.position.x, x => t.position = With(t.position, 0, x), endValue, duration); }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(t, () => t.localPosition, v => t.localPosition = snapping ? new Vector3(Round(v.x), Round(v.y), Round(v.z)) : v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) { return F1(t, () => t.localPosition.x, x => t.localPosition = With(t.localPosition, 0, x), endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) { return F1(t, () => t.localPosition.y, y => t.localPosition = With(t.localPosition, 1, y), endValue, duration); }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) { return V3(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) { return V3(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration); }

        // The local position plus random offsets within +-strength, scaled by a fourth value fading from 1 to 0.
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength)
        {
            // Takes no vibrato argument and draws a fresh offset each time the tween is applied,
            // so the shake rate follows the frame rate; DOTween instead shakes through a number of
            // points set by vibrato.
            Func<float, float, float> shake = (s, k) => UnityEngine.Random.Range(-s, s) * k;
            return Make(t, () => { var p = t.localPosition; return new[] { p.x, p.y, p.z, 1f }; },
                a => t.localPosition = new Vector3(a[0] + shake(strength.x, a[3]), a[1] + shake(strength.y, a[3]), a[2] + shake(strength.z, a[3])),
                new[] { 0f, 0f, 0f, -1f }, duration).SetRelative();
        }

        // A straight, linear move plus numJumps parabolic arcs of height jumpPower, by a fourth value going 0 to 1.
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int n = Math.Max(numJumps, 1);
            var move = new Core(t, () => { var p = t.position; return new[] { p.x, p.y, p.z, 0f }; },
                a => { float f = a[3] * n % 1; t.position = new Vector3(a[0], a[1] + 4 * jumpPower * f * (1 - f), a[2]); },
                new[] { endValue.x, endValue.y, endValue.z, 1f }, duration) { m_Ease = (Ease)(-1) };
            var s = DOTween.Sequence();
            s.m_Target = t;
            return s.Append(move);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration) { return F1(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, duration); }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) { return F1(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue, duration); }
        public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration) { return F1(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration); }
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) { return F1(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration); }
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) { return Make(target, () => F(target.color), a => target.color = C(a), F(endValue), duration); }
    }
}
