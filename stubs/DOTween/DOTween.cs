// Stand-in for DOTween's DOTween class (DG.Tweening): creates tweens and sequences and runs every
// live tween on the player loop (Engine.OnUpdate) in scaled time; a tween whose target object was
// destroyed, or whose update throws, is killed. Not static, since the game derives TweenComponent
// from it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>
        /// Kills every tween whose target is targetOrId; a tween passed itself is killed too.
        /// </summary>
        public static int Kill(object targetOrId)
        {
            int killed = 0;
            foreach (var tween in tweens.ToArray())
            {
                if (tween.active && (tween == targetOrId || tween.target == targetOrId))
                {
                    tween.DoKill();
                    killed++;
                }
            }
            tweens.RemoveAll(t => !t.active);
            return killed;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                Engine.OnUpdate += Update;
                Engine.OnReset += () => tweens.Clear();
            }
            tweens.Add(tween);
            return tween;
        }

        // A tween appended to a sequence is run by the sequence, not by the loop.
        internal static void Detach(Tween tween)
        {
            tweens.Remove(tween);
        }

        private static void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.target is UnityEngine.Object unityObject && unityObject == null)
                {
                    tween.DoKill();
                }
                try
                {
                    tween.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a tween that fails is logged and killed.
                    Debug.LogException(e);
                    tween.DoKill();
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }
}
