/*
 * A static event registry keyed by name. Each name holds one combined delegate, built up and taken
 * apart with Delegate.Combine and Delegate.Remove. Dispatch casts the stored delegate to the
 * action type that matches its arguments, and does nothing if the delegate is absent or of another
 * type.
 */
using System;
using System.Collections.Generic;

// The game's event bus: listeners by event name, with none, one or two typed arguments.
public static class Messenger
{
    static readonly Dictionary<string, Delegate> m_Events = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Action handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Action<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Action<T, U> handler) { Add(eventType, handler); }
    public static void RemoveListener(string eventType, Action handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Action<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Action<T, U> handler) { Remove(eventType, handler); }

    public static void DispatchEvent(string eventType)
    {
        Action handler = Get(eventType) as Action;
        if (handler != null) handler();
    }

    public static void DispatchEvent<T>(string eventType, T arg1)
    {
        // If that name holds a listener of another type, the as-cast gives null and nothing is
        // called.
        Action<T> handler = Get(eventType) as Action<T>;
        if (handler != null) handler(arg1);
    }

    public static void DispatchEvent<T, U>(string eventType, T arg1, U arg2)
    {
        Action<T, U> handler = Get(eventType) as Action<T, U>;
        if (handler != null) handler(arg1, arg2);
    }

    static void Add(string eventType, Delegate handler)
    {
        // Combining with null gives the handler itself; adding a handler of a different type under
        // a name that already holds one throws ArgumentException.
        m_Events[eventType] = Delegate.Combine(Get(eventType), handler);
    }

    static void Remove(string eventType, Delegate handler)
    {
        // Removing the last handler stores null under the name; removing a handler that was never
        // added leaves the entry unchanged.
        m_Events[eventType] = Delegate.Remove(Get(eventType), handler);
    }

    static Delegate Get(string eventType)
    {
        Delegate d;
        m_Events.TryGetValue(eventType, out d);
        return d;
    }
}
