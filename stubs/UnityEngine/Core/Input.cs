// Stand-in for Unity's Input (UnityEngine): keys fed by the host through Engine.PressKey/ReleaseKey.
// GetKeyDown/GetKeyUp are true during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_pressedPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_releasedPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);

        internal static void Press(KeyCode key)
        {
            if (s_held.Add(key)) s_pressedPending.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            if (s_held.Remove(key)) s_releasedPending.Add(key);
        }

        /// <summary>Start of a frame: edges since the last frame become visible for this frame.</summary>
        internal static void BeginFrame()
        {
            s_down.Clear();
            s_up.Clear();
            s_down.UnionWith(s_pressedPending);
            s_up.UnionWith(s_releasedPending);
            s_pressedPending.Clear();
            s_releasedPending.Clear();
        }

        internal static void ResetState()
        {
            s_held.Clear();
            s_pressedPending.Clear();
            s_releasedPending.Clear();
            s_down.Clear();
            s_up.Clear();
        }
    }
}
