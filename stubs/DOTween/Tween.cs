// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening): a tween animates values over
// its duration as the player loop advances it (see DOTween.cs), loops, and calls back on complete and kill.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens keep their progress in position and completedLoops, Advance steps them by frame time
    /// and rewinds at each new loop, and a Sequence plays its children one after another on one
    /// timeline.
    /// </summary>
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal object target;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool playing = true;
        internal bool complete;
        internal float position;
        internal int completedLoops;

        internal abstract float Duration { get; }

        // Sets the animated values as they are `time` seconds into one loop.
        internal abstract void Goto(float time);

        // Puts the animated values back to where they were when the tween started.
        internal abstract void Rewind();

        internal void Advance(float deltaTime)
        {
            if (!active || !playing || complete)
            {
                return;
            }
            float duration = Duration;
            position += deltaTime;
            // The slack lets float sums of frame times reach the end on time.
            while (position >= duration - 1e-5f)
            {
                Goto(duration);
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops || duration <= 0f)
                {
                    complete = true;
                    playing = false;
                    onComplete?.Invoke();
                    if (autoKill)
                    {
                        DoKill();
                    }
                    return;
                }
                position = Math.Max(0f, position - duration);
                Rewind();
            }
            Goto(position);
        }

        internal virtual void DoKill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            playing = false;
            onKill?.Invoke();
        }

        internal void DoRestart()
        {
            position = 0f;
            completedLoops = 0;
            complete = false;
            playing = true;
            Rewind();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tweener of one value from its start (read through the getter when the tween starts) to an
    // end value, written through the setter.
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly float duration;
        private readonly Func<T, T, float, T> lerp;
        private T startValue;
        private bool started;

        public TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override float Duration => duration;

        internal override void Goto(float time)
        {
            if (!started)
            {
                started = true;
                startValue = getter();
            }
            float t = duration > 0f ? time / duration : 1f;
            setter(lerp(startValue, endValue, Easing.Evaluate(ease, t)));
        }

        internal override void Rewind()
        {
            if (started)
            {
                setter(startValue);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> children = new List<(float, Tween)>();
        private float duration;
        private float reached = -1f;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override float Duration => duration;

        internal void AddLast(Tween tween)
        {
            DOTween.Detach(tween);
            children.Add((duration, tween));
            // Only one loop of each child counts here, and Goto plays each child once, so a
            // child's SetLoops is ignored, unlike DOTween, which plays nested loops.
            duration += tween.Duration;
        }

        /// <summary>
        /// Time reaches the children without the sequence's own ease, so SetEase on a Sequence does
        /// nothing here, unlike DOTween, which eases the whole timeline.
        /// </summary>
        internal override void Goto(float time)
        {
            foreach (var (start, tween) in children)
            {
                if (start > time)
                {
                    break;
                }
                float local = Math.Min(time - start, tween.Duration);
                tween.Goto(local);
                if (local >= tween.Duration && start + tween.Duration > reached)
                {
                    tween.onComplete?.Invoke();
                }
            }
            reached = time;
        }

        internal override void Rewind()
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                children[i].tween.Rewind();
            }
            reached = -1f;
        }

        internal override void DoKill()
        {
            if (!active)
            {
                return;
            }
            base.DoKill();
            foreach (var (_, tween) in children)
            {
                tween.DoKill();
            }
        }
    }
}
