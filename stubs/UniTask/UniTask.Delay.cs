// Stand-in for UniTask's waits (UniRx.Async): Delay in scaled or unscaled seconds, DelayFrame in
// frames, at a player-loop timing, and WhenAll. A wait does not count the frame it starts in, as
// UniTask does not.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Async
{
    public readonly partial struct UniTask
    {
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming);
        }

        /// <summary>
        /// At FixedUpdate timing each fixed step counts Time.fixedDeltaTime (the fixed steps are
        /// in scaled time); otherwise each frame counts deltaTime, or unscaledDeltaTime when
        /// ignoreTimeScale.
        /// </summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
        {
            float delay = (float)delayTimeSpan.TotalSeconds;
            float elapsed = 0f;
            return Wait(delayTiming, () =>
            {
                elapsed += delayTiming == PlayerLoopTiming.FixedUpdate ? Time.fixedDeltaTime
                    : ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                return elapsed >= delay - 1e-5f;
            });
        }

        /// <summary>Completes after delayFrameCount frames (fixed steps at FixedUpdate timing).</summary>
        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
        {
            int frames = 0;
            return Wait(delayTiming, () => ++frames >= delayFrameCount);
        }

        /// <summary>Completes when every task has; fails with the first failure among them.</summary>
        public static UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            var source = new UniTaskSource { HandedOut = true };
            Exception failure = null;
            int pending = 1;
            void OneDone()
            {
                if (--pending > 0)
                {
                    return;
                }
                if (failure != null)
                {
                    source.SetException(failure);
                }
                else
                {
                    source.SetResult();
                }
            }
            foreach (var task in tasks)
            {
                pending++;
                var awaiter = task.GetAwaiter();
                awaiter.UnsafeOnCompleted(() =>
                {
                    try
                    {
                        awaiter.GetResult();
                    }
                    catch (Exception e)
                    {
                        failure ??= e;
                    }
                    OneDone();
                });
            }
            OneDone();
            return new UniTask(source);
        }

        // Checks `done` at each run of the timing, from the frame after this one.
        private static UniTask Wait(PlayerLoopTiming timing, Func<bool> done)
        {
            var source = new UniTaskSource { HandedOut = true };
            int startFrame = Time.frameCount;
            PlayerLoopHelper.AddAction(timing, () =>
            {
                if (Time.frameCount == startFrame || !done())
                {
                    return true;
                }
                source.SetResult();
                return false;
            });
            return new UniTask(source);
        }
    }
}
