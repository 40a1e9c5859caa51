/*
 * Keeps a global table from event name to a list of listener delegates. Subscribe and Unsubscribe
 * add or drop entries. Broadcast calls each listener under that name whose delegate type exactly
 * matches the broadcast's form, and skips the others without error. Listeners are walked over a
 * snapshot of the list, so a handler may subscribe or unsubscribe during a broadcast.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Global events by name. A listener is called only when its argument types match the broadcast.
/// </summary>
public static class EventKit
{
    /// <summary>
    /// A name's list stays in the table, possibly empty, after its last listener is removed.
    /// </summary>
    private static Dictionary<string, List<Delegate>> mEvents = new Dictionary<string, List<Delegate>>();

    private static void Add(string name, Delegate handler)
    {
        List<Delegate> list;
        if (!mEvents.TryGetValue(name, out list))
        {
            list = new List<Delegate>();
            mEvents.Add(name, list);
        }
        // Duplicates are allowed: subscribing the same handler twice makes it run twice per
        // broadcast.
        list.Add(handler);
    }

    private static void Remove(string name, Delegate handler)
    {
        List<Delegate> list;
        if (mEvents.TryGetValue(name, out list))
        {
            // List.Remove drops only the first equal delegate. Delegates made from the same method
            // on the same target compare equal, so passing the method given at Subscribe removes
            // it. An unknown name does nothing.
            list.Remove(handler);
        }
    }

    // A copy is walked, so listeners may subscribe or unsubscribe while it runs.
    private static Delegate[] Get(string name)
    {
        List<Delegate> list;
        return mEvents.TryGetValue(name, out list) ? list.ToArray() : new Delegate[0];
    }

    public static void Subscribe(string name, Callback handler) { Add(name, handler); }
    public static void Subscribe<T>(string name, Callback<T> handler) { Add(name, handler); }
    public static void Subscribe<T, U>(string name, Callback<T, U> handler) { Add(name, handler); }

    public static void Unsubscribe(string name, Callback handler) { Remove(name, handler); }
    public static void Unsubscribe<T>(string name, Callback<T> handler) { Remove(name, handler); }
    public static void Unsubscribe<T, U>(string name, Callback<T, U> handler) { Remove(name, handler); }

    public static void Broadcast(string name)
    {
        foreach (Delegate d in Get(name))
        {
            Callback c = d as Callback;
            if (c != null)
            {
                c();
            }
        }
    }

    public static void Broadcast<T>(string name, T arg1)
    {
        foreach (Delegate d in Get(name))
        {
            // The cast needs the exact generic type, so a Callback<int> listener is skipped by a
            // Broadcast<long> under the same name.
            Callback<T> c = d as Callback<T>;
            if (c != null)
            {
                c(arg1);
            }
        }
    }

    public static void Broadcast<T, U>(string name, T arg1, U arg2)
    {
        foreach (Delegate d in Get(name))
        {
            Callback<T, U> c = d as Callback<T, U>;
            if (c != null)
            {
                c(arg1, arg2);
            }
        }
    }
}
