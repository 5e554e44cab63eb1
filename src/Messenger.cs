using System;
using System.Collections.Generic;

/// <summary>
/// Named events without arguments: every listener added under a name runs on Broadcast(name).
/// </summary>
public static class Messenger
{
    static readonly Dictionary<string, Action> events = new Dictionary<string, Action>();

    public static void AddListener(string eventName, Action handler)
    {
        Action old;
        events.TryGetValue(eventName, out old);
        events[eventName] = old + handler;
    }

    public static void Broadcast(string eventName)
    {
        Action handler;
        if (events.TryGetValue(eventName, out handler) && handler != null) handler();
    }
}
