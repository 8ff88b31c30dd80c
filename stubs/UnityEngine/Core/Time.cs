// Stand-in for Unity's Time (UnityEngine): the simulated clock of the player loop (Engine), never the
// wall clock. In a fixed step, time and deltaTime are the fixed ones, as in Unity.
using System;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled seconds since start (the fixed time inside FixedUpdate).</summary>
        public static float time => Engine.Time;

        public static float deltaTime => Engine.DeltaTime;

        public static float unscaledDeltaTime => Engine.UnscaledDeltaTime;

        public static float fixedDeltaTime
        {
            get => Engine.s_fixedDeltaTime;
            set => Engine.s_fixedDeltaTime = Math.Max(0.0001f, value);
        }

        public static float timeScale
        {
            get => Engine.s_timeScale;
            set
            {
                if (value < 0f || float.IsNaN(value))
                {
                    Debug.LogWarning("Time.timeScale is out of range. The value must be 0 or above.");
                    return;
                }
                Engine.s_timeScale = value;
            }
        }

        public static int frameCount => Engine.s_frameCount;

        /// <summary>Unscaled simulated seconds since start.</summary>
        public static float realtimeSinceStartup => Engine.UnscaledTime;
    }
}
