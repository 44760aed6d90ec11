// Stand-in for DOTween (tweens and eases): a tween eases a value from its value at creation to
// its end over a duration of simulated time, then sets the end exactly.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only three eases, whereas DOTween's Ease enum has many more, such as InQuad
    /// and InOutSine.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutElastic,
    }

    public abstract class Tween
    {
        internal Ease ease = Ease.OutQuad;
        internal bool alive = true;
        internal readonly Transform target;
        internal readonly Action<float> apply;
        private readonly float duration;
        private float elapsed;

        internal Tween(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
        }

        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            alive = target != null && elapsed < duration;
            if (target != null)
            {
                apply(alive ? Evaluate(ease, elapsed / duration) : 1f);
            }
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutElastic:
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1);
                default:
                    return t * (2f - t);
            }
        }

        /// <summary>An eased fraction of 1 gives the end exactly.</summary>
        internal static float Lerp(float from, float to, float eased)
        {
            return eased == 1f ? to : from + (to - from) * eased;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Transform target, float duration, Action<float> apply) : base(target, duration, apply)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }
}
