// Stand-in for UniRx's main-thread scheduler (UniRx): the waits of Timer, TimerFrame and Delay,
// counted on the player loop's Engine.OnUpdate hook in scaled time or in frames. A wait does not
// count the frame it was scheduled in, as a Unity coroutine would not.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal static class LoopScheduler
    {
        private sealed class Wait : IDisposable
        {
            public float seconds;
            public int frames;
            public bool inFrames;
            public int startFrame;
            public Action action;
            public bool disposed;

            public void Dispose()
            {
                disposed = true;
            }
        }

        // Slack for float sums: 30 frames of 1/60 s make 0.5 s.
        private const float Epsilon = 1e-5f;

        private static readonly List<Wait> waits = new List<Wait>();
        private static bool hooked;

        public static IDisposable AfterSeconds(float seconds, Action action)
        {
            return Add(new Wait { seconds = seconds, action = action });
        }

        public static IDisposable AfterFrames(int frames, Action action)
        {
            return Add(new Wait { frames = frames, inFrames = true, action = action });
        }

        private static Wait Add(Wait wait)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.OnUpdate += Update;
                Engine.OnReset += () => waits.Clear();
            }
            wait.startFrame = Time.frameCount;
            waits.Add(wait);
            return wait;
        }

        private static void Update()
        {
            foreach (var wait in waits.ToArray())
            {
                if (wait.disposed || wait.startFrame == Time.frameCount)
                {
                    continue;
                }
                if (wait.inFrames ? --wait.frames > 0 : (wait.seconds -= Time.deltaTime) > Epsilon)
                {
                    continue;
                }
                wait.disposed = true;
                try
                {
                    wait.action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            waits.RemoveAll(w => w.disposed);
        }
    }
}
