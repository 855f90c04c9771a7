// Stand-in for the hidden object by which the ad SDKs and the store hand their answers back to the game's
// main thread: the stand-ins queue each answer here and it runs on a later frame, never inside the SDK call.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class SdkDispatcher : MonoBehaviour
{
    static SdkDispatcher s_Instance;
    static readonly List<KeyValuePair<int, Action>> s_Queue = new List<KeyValuePair<int, Action>>();

    static SdkDispatcher() { StandIn.s_ResetHooks.Add(() => s_Queue.Clear()); }

    internal static void Post(Action action)
    {
        if (!s_Instance)
        {
            var go = new GameObject("[SdkDispatcher]");
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<SdkDispatcher>();
        }
        s_Queue.Add(new KeyValuePair<int, Action>(StandIn.s_Frame, action));
    }

    void Update()
    {
        Predicate<KeyValuePair<int, Action>> due = p => p.Key < StandIn.s_Frame;
        var now = s_Queue.FindAll(due);
        s_Queue.RemoveAll(due);
        foreach (var p in now)
        {
            try { p.Value(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
