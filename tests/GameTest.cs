using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a fresh engine stand-in and hears its log; an exception logged by the game fails it.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    readonly List<string> m_Exceptions = new List<string>();

    protected GameTest()
    {
        StandIn.Reset();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(condition);
        if (type == LogType.Exception) m_Exceptions.Add(condition + "\n" + stackTrace);
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Assert.True(m_Exceptions.Count == 0, string.Join("\n", m_Exceptions));
    }

    // A new object, under parent if given, with the components named.
    protected static GameObject Go(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }
}
