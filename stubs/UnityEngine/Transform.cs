// Stand-in for Unity's Transform and RectTransform: the hierarchy, with world position = parent's world
// position + parent's world scale x local position. Rotation is kept as a plain value, not composed.
// RectTransform's anchoredPosition and sizeDelta are plain values too (no canvas layout).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps parent and child links and derives world position and lossy scale from the parents'
    /// scales and local positions, ignoring rotation, unlike Unity, which also applies each
    /// parent's rotation; eulerAngles and localEulerAngles read and write one shared value, whereas
    /// in Unity eulerAngles is the world rotation.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition, m_LocalScale = Vector3.one, m_Euler;

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }
        public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_Children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                m_LocalScale = p == null ? scale : Divide(scale, p.lossyScale, m_LocalScale);
            }
            if (wasActive != gameObject.activeInHierarchy) StandIn.ActiveChanged(gameObject, !wasActive);
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
        public Vector3 eulerAngles { get { return m_Euler; } set { m_Euler = value; } }
        public Vector3 localEulerAngles { get { return m_Euler; } set { m_Euler = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : Divide(value - m_Parent.position, m_Parent.lossyScale, m_LocalPosition); }
        }

        // Component-wise a / b; an axis the parent has scaled to zero keeps its current local value.
        static Vector3 Divide(Vector3 a, Vector3 b, Vector3 keep)
        {
            return new Vector3(b.x == 0 ? keep.x : a.x / b.x, b.y == 0 ? keep.y : a.y / b.y, b.z == 0 ? keep.z : a.z / b.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
