/*
 * Keeps a stack of overlay objects. Show instantiates the named prefab from Resources, or an empty
 * object of that name if none exists. Remove destroys the most recently shown one.
 */
using System.Collections.Generic;
using UnityEngine;

// The overlay that blocks touches while something plays (the engine's raycast stops at it).
public class BlockLayer
{
    static readonly List<GameObject> m_Layers = new List<GameObject>();

    public static void Show(string layerName)
    {
        GameObject prefab = Resources.Load<GameObject>(layerName);
        GameObject layer = prefab ? Object.Instantiate(prefab) : new GameObject(layerName);
        layer.name = layerName;
        m_Layers.Add(layer);
    }

    public static void Remove(float delay = 0f)
    {
        if (m_Layers.Count == 0)
            return;
        // Last in, first out: Remove ignores names, and with no layers it does nothing.
        GameObject layer = m_Layers[m_Layers.Count - 1];
        m_Layers.RemoveAt(m_Layers.Count - 1);
        Object.Destroy(layer, delay);
    }
}
