/*
 * Extension helpers for a GameObject's sibling index and for shuffling a list in place.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DisplayGameObjects
{
    public static int GetIndexInParent(this GameObject go)
    {
        return go.transform.GetSiblingIndex();
    }

    // Fisher-Yates, with the engine's random numbers.
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // With int bounds the upper one is excluded, so j runs from 0 to i; for example, i = 3
            // picks from 0 to 3.
            int j = Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }
}
