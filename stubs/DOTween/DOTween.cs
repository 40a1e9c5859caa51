// Stand-in for DOTween (DG.Tweening): tweens that move values over game time, driven by the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, OutQuad, InQuad }

    public class Tween
    {
        internal Action<float> apply;
        internal float duration, elapsed;
        internal Action onComplete;
        internal Ease ease = Ease.OutQuad;
        internal Component target;
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        internal static Tweener Start(Component target, float duration, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply };
            if (!hooked) { hooked = true; StandIn.Loop.OnFrame += Tick; }
            running.Add(t);
            return t;
        }

        static void Tick()
        {
            foreach (Tween t in running.ToArray())
            {
                if (!t.target) { running.Remove(t); continue; }
                t.elapsed += Time.deltaTime;
                float k = t.duration <= 0 ? 1 : Mathf.Clamp01(t.elapsed / t.duration);
                // Every ease except Linear uses the OutQuad curve 1-(1-k)², so InQuad and Unset
                // also start fast and slow down, unlike DOTween, where InQuad starts slow and
                // speeds up.
                t.apply(t.ease == Ease.Linear ? k : 1 - (1 - k) * (1 - k));
                if (k >= 1) { running.Remove(t); t.onComplete?.Invoke(); }
            }
        }

        /// <summary>Drops every tween; the host calls this when it resets.</summary>
        public static void Clear() { running.Clear(); hooked = false; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform t, float to, float duration)
        {
            float from = t.localPosition.x;
            return DOTween.Start(t, duration, k => { Vector3 p = t.localPosition; p.x = from + (to - from) * k; t.localPosition = p; });
        }
        public static Tweener DOLocalMoveY(this Transform t, float to, float duration)
        {
            float from = t.localPosition.y;
            return DOTween.Start(t, duration, k => { Vector3 p = t.localPosition; p.y = from + (to - from) * k; t.localPosition = p; });
        }
        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = t.localPosition;
            return DOTween.Start(t, duration, k => t.localPosition = Vector3.LerpUnclamped(from, to, k));
        }
        public static Tweener DOBlendableScaleBy(this Transform t, Vector3 by, float duration)
        {
            float done = 0;
            return DOTween.Start(t, duration, k => { t.localScale += by * (k - done); done = k; });
        }
        public static Tweener DOFade(this Graphic g, float to, float duration)
        {
            float from = g.color.a;
            return DOTween.Start(g, duration, k => { Color c = g.color; c.a = from + (to - from) * k; g.color = c; });
        }
    }
}
