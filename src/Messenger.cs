/*
 * Keeps one multicast Action per message name in a static dictionary; AddListener and
 * RemoveListener combine into or take out of it, and Broadcast invokes it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named messages: Broadcast calls the listeners added under that name.
/// </summary>
public static class Messenger
{
    private static Dictionary<string, Action> _listeners = new Dictionary<string, Action>();

    public static void AddListener(string eventType, Action handler)
    {
        // null + handler gives handler, so the first add needs no entry. The same handler added
        // twice runs twice per Broadcast.
        _listeners[eventType] = _listeners.GetValueOrDefault(eventType) + handler;
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        // Removing the last handler, or removing under a name never added, stores null, which
        // Broadcast's ?. skips.
        _listeners[eventType] = _listeners.GetValueOrDefault(eventType) - handler;
    }

    public static void Broadcast(string eventType)
    {
        _listeners.GetValueOrDefault(eventType)?.Invoke();
    }

    /// <summary>Drops every listener.</summary>
    public static void Cleanup()
    {
        _listeners.Clear();
    }
}
