// Stand-in for DOTween (Transform shortcuts and the updater): tweens are advanced each engine
// frame by a hidden behaviour on a kept "[DOTween]" object, made again after the engine is reset.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            // The start scale is read when the tween is made, while DOTween reads a tween's start
            // value when the tween starts, usually on a later update.
            Vector3 from = target.localScale;
            return TweenRunner.Add(new Tweener(target, duration, e => target.localScale = new Vector3(
                Tween.Lerp(from.x, endValue, e), Tween.Lerp(from.y, endValue, e), Tween.Lerp(from.z, endValue, e))));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return LocalMove(target, endValue, duration, true, true, true);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return LocalMove(target, new Vector3(endValue, 0f, 0f), duration, true, false, false);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return LocalMove(target, new Vector3(0f, endValue, 0f), duration, false, true, false);
        }

        /// <summary>Kills this target's tweens where they are; returns how many.</summary>
        public static int DOKill(this Transform target)
        {
            return TweenRunner.Kill(target);
        }

        private static Tweener LocalMove(Transform target, Vector3 end, float duration, bool x, bool y, bool z)
        {
            Vector3 from = target.localPosition;
            return TweenRunner.Add(new Tweener(target, duration, e =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(x ? Tween.Lerp(from.x, end.x, e) : p.x,
                    y ? Tween.Lerp(from.y, end.y, e) : p.y, z ? Tween.Lerp(from.z, end.z, e) : p.z);
            }));
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static TweenRunner instance;

        internal static Tweener Add(Tweener tween)
        {
            if (instance == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static int Kill(Transform target)
        {
            if (instance == null)
            {
                tweens.Clear();
            }
            List<Tween> killed = tweens.FindAll(t => ReferenceEquals(t.target, target));
            tweens.RemoveAll(killed.Contains);
            foreach (Tween t in killed)
            {
                t.alive = false;
            }
            return killed.Count;
        }

        private void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.alive)
                {
                    t.Step(Time.deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.alive);
        }
    }
}
