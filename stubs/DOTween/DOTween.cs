// Stand-in for DOTween (DG.Tweening): localScale tweens advanced once a frame by Engine.Tick.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        internal Transform target;
        internal Vector3 from, to;
        internal bool onlyY, begun;
        internal float duration, delay, elapsed;
        internal int frame;
        internal TweenCallback onComplete;

        internal static T Run<T>(T t) where T : Tween
        {
            t.frame = Time.frameCount;
            running.Add(t);
            Engine.Tick -= Step; // Engine.Reset drops subscribers: subscribe again, once
            Engine.Tick += Step;
            return t;
        }

        static void Step()
        {
            foreach (var t in running.ToArray())
                if (t.target == null || t.target.gameObject == null) running.Remove(t);
                else if (t.frame != Time.frameCount && t.Advance()) { running.Remove(t); t.onComplete?.Invoke(); }
        }

        // True when it has landed on its end value.
        bool Advance()
        {
            elapsed += Time.deltaTime;
            if (elapsed < delay - 1e-4f) return false;
            if (!begun)
            {
                begun = true;
                from = target.localScale;
                if (onlyY) to = new Vector3(from.x, to.y, from.z);
            }
            float p = duration <= 0 ? 1 : (elapsed - delay) / duration;
            bool done = p >= 1 - 1e-4f;
            // Progress is linear here, while DOTween's default ease is OutQuad, so mid-tween
            // scales differ from the library's.
            target.localScale = done ? to : Vector3.Lerp(from, to, p);
            return done;
        }
    }

    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => Tween.Run(new Tweener { target = t, to = endValue, duration = duration });
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
            => Tween.Run(new Tweener { target = t, to = new Vector3(0, endValue, 0), onlyY = true, duration = duration });
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    }
}
