using System;

namespace ETModel
{
    /// <summary>
    /// The game's log, written to Unity's: Debug, DebugRed and TestBlue as messages (the colour
    /// names were for the editor console), Warning and WarningYellow as warnings, Error as errors.
    /// </summary>
    public static class Log
    {
        public static void Debug(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void DebugRed(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void TestBlue(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void Warning(string msg)
        {
            UnityEngine.Debug.LogWarning(msg);
        }

        public static void WarningYellow(string msg)
        {
            UnityEngine.Debug.LogWarning(msg);
        }

        public static void Error(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }

        public static void Error(Exception e)
        {
            UnityEngine.Debug.LogError(e.ToString());
        }
    }
}
