// Stand-in for Unity's Application (UnityEngine): frame rate target, system language from LANG, and
// the project's folders (dataPath = <project>/Assets, persistentDataPath = <project>/Saved unless
// UNITY_PERSISTENT_PATH says otherwise, streamingAssetsPath = Assets/StreamingAssets unless
// UNITY_STREAMING_ASSETS_PATH does; UNITY_PROJECT_PATH overrides the project folder).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static int s_targetFrameRate = -1;

        /// <summary>Frames per second the loop simulates (Engine.frameLength); -1 means the default 60.</summary>
        public static int targetFrameRate
        {
            get => s_targetFrameRate;
            set => s_targetFrameRate = value;
        }

        /// <summary>ChineseSimplified when LANG begins with "zh", English otherwise.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("zh", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
            }
        }

        public static string dataPath => Path.Combine(ProjectRoot, "Assets").Replace('\\', '/');

        /// <summary>UNITY_STREAMING_ASSETS_PATH, else Assets/StreamingAssets; made when missing, as a build has it.</summary>
        public static string streamingAssetsPath
        {
            get
            {
                string overridden = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
                string path = string.IsNullOrEmpty(overridden) ? dataPath + "/StreamingAssets" : Path.GetFullPath(overridden).Replace('\\', '/');
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string overridden = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_PATH");
                string path = string.IsNullOrEmpty(overridden) ? Path.Combine(ProjectRoot, "Saved") : overridden;
                return Path.GetFullPath(path).Replace('\\', '/');
            }
        }

        /// <summary>
        /// The folder holding Assets/: UNITY_PROJECT_PATH, else the first such folder up from the current
        /// directory, then up from the program's folder; the current directory when none is found.
        /// </summary>
        internal static string ProjectRoot
        {
            get
            {
                string overridden = Environment.GetEnvironmentVariable("UNITY_PROJECT_PATH");
                if (!string.IsNullOrEmpty(overridden)) return Path.GetFullPath(overridden);
                return FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory();
            }
        }

        static string FindUp(string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return d.FullName;
            }
            return null;
        }

        internal static void ResetState()
        {
            s_targetFrameRate = -1;
        }
    }

    /// <summary>Stand-in for Unity's SystemLanguage (UnityEngine), with Unity's numbers.</summary>
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }
}
