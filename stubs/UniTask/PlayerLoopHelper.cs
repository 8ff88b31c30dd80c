// Stand-in for UniTask's PlayerLoopHelper (UniRx.Async), kept internal: the pending waits of each
// timing, stepped from the player loop's hooks; a step returning false is done. Engine.OnReset
// drops every pending wait.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Async
{
    internal static class PlayerLoopHelper
    {
        private static readonly List<Func<bool>> update = new List<Func<bool>>();
        private static readonly List<Func<bool>> fixedUpdate = new List<Func<bool>>();
        private static readonly List<Func<bool>> lateUpdate = new List<Func<bool>>();
        private static bool hooked;

        public static void AddAction(PlayerLoopTiming timing, Func<bool> step)
        {
            // The hooks attach to Engine's events on the first AddAction, whereas UniTask installs
            // its runners into Unity's player loop at startup; Engine.OnReset empties the lists
            // but leaves hooked set, so the hooks are never attached twice.
            if (!hooked)
            {
                hooked = true;
                Engine.OnUpdate += () => Run(update);
                Engine.OnFixedUpdate += () => Run(fixedUpdate);
                Engine.OnLateUpdate += () => Run(lateUpdate);
                Engine.OnReset += () =>
                {
                    update.Clear();
                    fixedUpdate.Clear();
                    lateUpdate.Clear();
                };
            }
            ListOf(timing).Add(step);
        }

        private static List<Func<bool>> ListOf(PlayerLoopTiming timing)
        {
            switch (timing)
            {
                case PlayerLoopTiming.FixedUpdate:
                    return fixedUpdate;
                case PlayerLoopTiming.PreLateUpdate:
                case PlayerLoopTiming.PostLateUpdate:
                    return lateUpdate;
                default:
                    return update;
            }
        }

        // Steps added while running wait for the next call.
        private static void Run(List<Func<bool>> steps)
        {
            var running = steps.ToArray();
            steps.Clear();
            var keep = new List<Func<bool>>();
            foreach (var step in running)
            {
                try
                {
                    if (step())
                    {
                        keep.Add(step);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            steps.InsertRange(0, keep);
        }
    }
}
