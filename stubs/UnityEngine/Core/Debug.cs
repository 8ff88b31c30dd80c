// Stand-in for Unity's Debug (UnityEngine): the log, written to standard output (warnings and errors
// prefixed "[Warning] " / "[Error] "); line drawing has nothing to draw on.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);

        public static void LogException(Exception exception) => Write("[Error] ", exception);

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
            Console.Out.WriteLine(prefix + text);
        }
    }
}
