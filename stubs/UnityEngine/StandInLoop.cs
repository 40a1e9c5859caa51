// Stand-in for the Unity engine's main loop: the queue of work handed to the main thread, the
// count of requests in flight, and the per-frame hook that the tween, timer and HTTP stand-ins use.
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandIn
{
    public static class Loop
    {
        static readonly object gate = new object();
        static readonly List<Action> posted = new List<Action>();
        static int inFlight;

        /// <summary>Called once a frame, after every Update, with Time.deltaTime already set.</summary>
        public static event Action OnFrame;

        /// <summary>Hands work to the main thread; it runs at the start of the next frame.</summary>
        public static void Post(Action work)
        {
            lock (gate) posted.Add(work);
        }

        /// <summary>A request in flight: the host waits (bounded) for it before each frame.</summary>
        public static void BeginWork() { Interlocked.Increment(ref inFlight); }
        public static void EndWork() { Interlocked.Decrement(ref inFlight); }
        public static int InFlight => Volatile.Read(ref inFlight);

        internal static void RunPosted()
        {
            List<Action> now;
            lock (gate) { now = new List<Action>(posted); posted.Clear(); }
            foreach (Action a in now) Guard(a);
        }

        internal static bool HasPosted { get { lock (gate) return posted.Count > 0; } }

        internal static void RaiseFrame() { if (OnFrame != null) foreach (Action a in OnFrame.GetInvocationList()) Guard(a); }

        /// <summary>As Unity does, an exception in one callback is logged and the others still run.</summary>
        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { UnityEngine.Debug.LogError(e); }
        }

        internal static void Clear()
        {
            lock (gate) posted.Clear();
            OnFrame = null;
        }
    }
}
