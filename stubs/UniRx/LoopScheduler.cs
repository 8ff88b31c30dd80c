// Stand-in for UniRx's main-thread scheduler (UniRx): the waits of Timer, TimerFrame and Delay,
// counted in scaled time or in frames at UniTask's Update timing of the player loop. A wait does
// not count the frame it was scheduled in, as a Unity coroutine would not.
using System;
using UniRx.Async;
using UnityEngine;

namespace UniRx
{
    internal static class LoopScheduler
    {
        private sealed class Wait : IDisposable
        {
            public bool disposed;

            public void Dispose()
            {
                disposed = true;
            }
        }

        // Slack for float sums: 30 frames of 1/60 s make 0.5 s.
        private const float Epsilon = 1e-5f;

        public static IDisposable AfterSeconds(float seconds, Action action)
        {
            return Add(() => (seconds -= Time.deltaTime) > Epsilon, action);
        }

        public static IDisposable AfterFrames(int frames, Action action)
        {
            return Add(() => --frames > 0, action);
        }

        private static IDisposable Add(Func<bool> pending, Action action)
        {
            var wait = new Wait();
            int startFrame = Time.frameCount;
            PlayerLoopHelper.AddAction(PlayerLoopTiming.Update, () =>
            {
                if (wait.disposed)
                {
                    return false;
                }
                if (startFrame == Time.frameCount || pending())
                {
                    return true;
                }
                action();
                return false;
            });
            return wait;
        }
    }
}
