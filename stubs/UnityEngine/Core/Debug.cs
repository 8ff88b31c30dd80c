// Stand-in for Unity's Debug (UnityEngine): the log, written to standard output (warnings and errors
// prefixed "[Warning] " / "[Error] "); line drawing has nothing to draw on.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogWarning(object message, Object context) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogError(object message, Object context) => Write("[Error] ", message);

        public static void LogFormat(string format, params object[] args) => Write("", string.Format(CultureInfo.InvariantCulture, format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("[Warning] ", string.Format(CultureInfo.InvariantCulture, format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("[Error] ", string.Format(CultureInfo.InvariantCulture, format, args));

        public static void LogException(Exception exception) => Write("[Error] ", exception);
        public static void LogException(Exception exception, Object context) => Write("[Error] ", exception);

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
            Console.Out.WriteLine(prefix + text);
        }
    }
}
