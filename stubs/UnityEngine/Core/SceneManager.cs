// Stand-in for Unity's SceneManager, Scene and LoadSceneMode (UnityEngine.SceneManagement). Scene
// files are not kept: a scene loads empty. A Single load destroys at once every root object that is
// not DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly string m_name;

        internal Scene(string name)
        {
            m_name = name;
        }

        public string name => m_name ?? "";

        public bool Equals(Scene other) => m_name == other.m_name;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static Scene s_active = new Scene("");
        static readonly List<string> s_loaded = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => s_active;

        /// <summary>A loaded scene by name; an invalid Scene when none of that name is loaded.</summary>
        public static Scene GetSceneByName(string name) => s_loaded.Contains(name) ? new Scene(name) : default;

        /// <summary>
        /// Loads a scene (empty). Single: every root object not marked DontDestroyOnLoad is destroyed
        /// now, with OnDestroy, and the scene becomes the active one.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroySceneRoots();
                s_active = new Scene(sceneName);
                s_loaded.Clear();
            }
            if (!s_loaded.Contains(sceneName)) s_loaded.Add(sceneName);
            Debug.Log("Loaded scene " + sceneName + " (" + mode + ")");
            sceneLoaded?.Invoke(new Scene(sceneName), mode);
        }

        /// <summary>Unloads an additively loaded scene (scenes hold no objects of their own) next frame.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation(() =>
            {
                s_loaded.Remove(scene.name);
                Debug.Log("Unloaded scene " + scene.name);
            });
            Engine.CompleteLater(op);
            return op;
        }

        internal static void ResetState()
        {
            s_active = new Scene("");
            s_loaded.Clear();
        }
    }
}
