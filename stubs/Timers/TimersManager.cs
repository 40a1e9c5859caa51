// Stand-in for the Unity timers package's TimersManager: one-shot and looping timers run by the frame loop.
using System;
using System.Collections.Generic;

public static class TimersManager
{
    class Timer
    {
        public object Owner;
        public float Interval, Left;
        public bool Loop;
        public Action Action;
    }

    static readonly List<Timer> timers = new List<Timer>();
    static bool subscribed;

    public static void SetTimerOnce(object owner, float seconds, Action action) { Add(owner, seconds, action, false); }

    public static void SetLoopableTimer(object owner, float seconds, Action action) { Add(owner, seconds, action, true); }

    public static void ClearTimer(Action action)
    {
        timers.RemoveAll(t => t.Action == action);
    }

    public static void Reset()
    {
        timers.Clear();
        if (subscribed) StandIn.Loop.OnFrame -= Tick;
        subscribed = false;
    }

    static void Add(object owner, float seconds, Action action, bool loop)
    {
        ClearTimer(action);
        timers.Add(new Timer { Owner = owner, Interval = seconds, Left = seconds, Loop = loop, Action = action });
        if (!subscribed)
        {
            StandIn.Loop.OnFrame += Tick;
            subscribed = true;
        }
    }

    static void Tick()
    {
        float dt = UnityEngine.Time.deltaTime;
        foreach (Timer t in timers.ToArray())
        {
            if (!timers.Contains(t)) continue;
            t.Left -= dt;
            if (t.Left > 0) continue;
            if (t.Loop) t.Left = Math.Max(t.Left + t.Interval, 0.0001f);
            else timers.Remove(t);
            t.Action();
        }
    }
}
