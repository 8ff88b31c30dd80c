// Stand-in for Unity's player loop (UnityEngine): the simulated frame loop that the host and the tests
// step. It owns the scene registry, simulated time, the message calls (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit), coroutines,
// end-of-frame destruction, and hooks for the other stand-ins. Everything runs on the calling thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_scene = new List<GameObject>();
        static readonly List<GameObject> s_assets = new List<GameObject>();
        static readonly List<Component> s_looped = new List<Component>();
        static readonly List<Component> s_pendingStarts = new List<Component>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double time)> s_pendingDestroys = new List<(Object, double)>();
        static readonly List<AsyncOperation> s_pendingOperations = new List<AsyncOperation>();

        // Simulated clock (double to avoid drift over long runs).
        static double s_time;
        static double s_unscaledTime;
        static double s_fixedTime;
        static float s_deltaTime;
        static float s_unscaledDeltaTime;
        static bool s_inFixedStep;
        static bool s_inFrame;
        internal static int s_frameCount;
        internal static float s_timeScale = 1f;
        internal static float s_fixedDeltaTime = 0.02f;

        /// <summary>Physics of the fixed step (Physics2D), run before OnFixedUpdate.</summary>
        public static event Action OnPhysicsStep;

        /// <summary>Raised in each fixed step after the MonoBehaviours' FixedUpdate.</summary>
        public static event Action OnFixedUpdate;

        /// <summary>Raised each frame after Update and the coroutines.</summary>
        public static event Action OnUpdate;

        /// <summary>Raised each frame after LateUpdate.</summary>
        public static event Action OnLateUpdate;

        /// <summary>Raised by Reset after the scene is cleared, for stand-ins holding static state.</summary>
        public static event Action OnReset;

        /// <summary>Unscaled seconds per frame: 1/Application.targetFrameRate when above 0, else 1/60.</summary>
        public static float frameLength => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;

        internal static IReadOnlyList<GameObject> SceneObjects => s_scene;

        internal static double ScaledTimeExact => s_inFixedStep ? s_fixedTime : s_time;
        internal static float Time => (float)(s_inFixedStep ? s_fixedTime : s_time);
        internal static float UnscaledTime => (float)s_unscaledTime;
        internal static float DeltaTime => s_inFixedStep ? s_fixedDeltaTime : s_deltaTime;
        internal static float UnscaledDeltaTime => s_inFixedStep ? s_fixedDeltaTime : s_unscaledDeltaTime;

        // ---- the loop ----

        /// <summary>Runs one frame: input, Start, fixed steps, Update + coroutines, LateUpdate, destroys.</summary>
        public static void Frame()
        {
            if (s_inFrame) throw new InvalidOperationException("Engine.Frame called from inside a frame.");
            s_inFrame = true;
            try
            {
                s_frameCount++;
                // Each frame advances by this fixed length instead of by the measured time between
                // frames as in Unity, so runs repeat exactly. For example, at 60 fps with
                // timeScale 2, scaled time gains 1/30 s per frame.
                float dt = frameLength;
                s_unscaledDeltaTime = dt;
                s_unscaledTime += dt;
                s_deltaTime = dt * s_timeScale;
                s_time += s_deltaTime;

                // 1. input edges of this frame
                Input.BeginFrame();

                // 2. Start of the components that became live since the last frame
                RunPendingStarts();

                // 3. fixed steps due in scaled time
                while (s_fixedDeltaTime > 0f && s_fixedTime + s_fixedDeltaTime <= s_time + 1e-7)
                {
                    // Unlike Unity's Time.maximumDeltaTime, no cap limits how many fixed steps one
                    // frame may run. For example, with timeScale 3 at 60 fps, each frame adds 0.05
                    // s of scaled time, so frames alternate between two and three 0.02 s steps.
                    s_fixedTime += s_fixedDeltaTime;
                    s_inFixedStep = true;
                    try
                    {
                        RunLoopMessage(t => t.FixedUpdate);
                        Raise(OnPhysicsStep);
                        Raise(OnFixedUpdate);
                    }
                    finally
                    {
                        s_inFixedStep = false;
                    }
                }

                // 4. Update, coroutines, async operations, hooks
                RunLoopMessage(t => t.Update);
                RunCoroutines();
                CompletePendingOperations();
                Raise(OnUpdate);

                // 5. LateUpdate and hooks
                RunLoopMessage(t => t.LateUpdate);
                Raise(OnLateUpdate);

                // 6. end of frame: destroys that are due
                RunPendingDestroys();
            }
            finally
            {
                s_inFrame = false;
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until at least the given unscaled seconds have passed.</summary>
        public static void RunSeconds(float unscaledSeconds)
        {
            double end = s_unscaledTime + unscaledSeconds - 1e-6;
            while (s_unscaledTime < end) Frame();
        }

        static void Raise(Action hooks)
        {
            if (hooks == null) return;
            foreach (Action a in hooks.GetInvocationList())
            {
                try
                {
                    ((Action)a)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ---- input ----

        public static void PressKey(KeyCode key) => Input.Press(key);

        public static void ReleaseKey(KeyCode key) => Input.Release(key);

        // ---- quitting and resetting ----

        /// <summary>Sends OnApplicationQuit to every live component of the scene, as Unity does on exit.</summary>
        public static void Quit()
        {
            foreach (GameObject go in s_scene.ToArray())
            {
                if (go.m_destroyed) continue;
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (c.m_destroyed) continue;
                    MethodInfo m = MessageTable.Get(c.GetType()).OnApplicationQuit;
                    if (m != null) Invoke(m, c, null);
                }
            }
        }

        /// <summary>
        /// For tests: destroys every object at once, clears time, input and the scene, then raises
        /// OnReset so stand-ins with static state clear it. Hooks stay subscribed.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in s_scene.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
            }
            foreach (GameObject go in s_assets.ToArray()) MarkDestroyed(go);
            s_scene.Clear();
            s_assets.Clear();
            s_looped.Clear();
            s_pendingStarts.Clear();
            s_coroutines.Clear();
            s_pendingDestroys.Clear();
            s_pendingOperations.Clear();
            s_time = s_unscaledTime = s_fixedTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            s_frameCount = 0;
            s_timeScale = 1f;
            s_fixedDeltaTime = 0.02f;
            Application.ResetState();
            Input.ResetState();
            Random.ResetState();
            PlayerPrefs.ResetCache();
            ProjectSettings.ResetCache();
            SceneManager.ResetState();
            Raise(OnReset);
        }

        /// <summary>
        /// A GameObject outside the scene (a prefab template): no messages, not found by Find, not
        /// destroyed by scene loads. Instantiate of it gives a scene object.
        /// </summary>
        public static GameObject NewAsset(string name) => new GameObject(name, true, false);

        // ---- registries ----

        internal static void RegisterSceneObject(GameObject go) => s_scene.Add(go);

        internal static void UnregisterSceneObject(GameObject go) => s_scene.Remove(go);

        internal static void RegisterAsset(GameObject go) => s_assets.Add(go);

        internal static void RegisterComponent(Component c)
        {
            if (MessageTable.Get(c.GetType()).HasLoopMessages) s_looped.Add(c);
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_scene.Remove(go)) return;
            int rootsSeen = 0;
            for (int i = 0; i < s_scene.Count; i++)
            {
                if (s_scene[i].transform.m_parent != null) continue;
                if (rootsSeen == index)
                {
                    s_scene.Insert(i, go);
                    return;
                }
                rootsSeen++;
            }
            s_scene.Add(go);
        }

        // ---- messages ----

        internal static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.m_gameObject != null && mb.m_gameObject.activeInHierarchy)
                    StartCoroutine(mb, routine, m.Name);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Awake (once) and OnEnable (when enabled) for a component whose object is live and active.</summary>
        internal static void AwakeAndEnable(Component c)
        {
            if (c.m_destroyed) return;
            MessageTable table = MessageTable.Get(c.GetType());
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                if (table.Awake != null) Invoke(table.Awake, c, null);
                if (c.m_destroyed || !c.m_gameObject.activeInHierarchy) return;
            }
            if (c.IsEnabledForMessages && !c.m_enableDelivered)
            {
                c.m_enableDelivered = true;
                if (table.OnEnable != null) Invoke(table.OnEnable, c, null);
                QueueStart(c);
            }
        }

        static void QueueStart(Component c)
        {
            if (c.m_started || c.m_startQueued) return;
            c.m_startQueued = true;
            s_pendingStarts.Add(c);
        }

        static void Disable(Component c)
        {
            if (!c.m_enableDelivered) return;
            c.m_enableDelivered = false;
            MethodInfo m = MessageTable.Get(c.GetType()).OnDisable;
            if (m != null) Invoke(m, c, null);
        }

        /// <summary>An object became active in the hierarchy: Awake/OnEnable down its active subtree.</summary>
        internal static void ActivateTree(GameObject go)
        {
            if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.ComponentList.ToArray())
            {
                AwakeAndEnable(c);
                if (go.m_destroyed || !go.activeInHierarchy) return;
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.m_parent == go.transform && child.m_gameObject.m_activeSelf) ActivateTree(child.m_gameObject);
            }
        }

        /// <summary>An object stopped being active: OnDisable down its subtree; its coroutines stop.</summary>
        internal static void DeactivateTree(GameObject go)
        {
            if (go.m_isAsset) return;
            foreach (Component c in go.ComponentList.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.m_gameObject.m_activeSelf) DeactivateTree(child.m_gameObject);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            GameObject go = b.m_gameObject;
            if (go == null || go.m_isAsset || b.m_destroyed || !b.m_awoken || !go.activeInHierarchy) return;
            if (b.m_enabled) AwakeAndEnable(b);
            else Disable(b);
        }

        static void RunPendingStarts()
        {
            if (s_pendingStarts.Count == 0) return;
            Component[] pending = s_pendingStarts.ToArray();
            s_pendingStarts.Clear();
            foreach (Component c in pending)
            {
                if (c.m_destroyed || c.m_started) continue;
                GameObject go = c.m_gameObject;
                if (go.m_isAsset) continue;
                if (!go.activeInHierarchy || !c.IsEnabledForMessages)
                {
                    // Waits until it is enabled again (OnEnable queues it anew).
                    c.m_startQueued = false;
                    continue;
                }
                c.m_started = true;
                c.m_startQueued = false;
                MethodInfo m = MessageTable.Get(c.GetType()).Start;
                if (m != null) Invoke(m, c, null);
            }
        }

        static void RunLoopMessage(Func<MessageTable, MethodInfo> pick)
        {
            int count = s_looped.Count;
            bool anyDead = false;
            for (int i = 0; i < count && i < s_looped.Count; i++)
            {
                Component c = s_looped[i];
                if (c.m_destroyed)
                {
                    anyDead = true;
                    continue;
                }
                if (!c.m_started || !c.m_enableDelivered || c.m_gameObject.m_isAsset) continue;
                MethodInfo m = pick(MessageTable.Get(c.GetType()));
                if (m != null) Invoke(m, c, null);
            }
            if (anyDead) s_looped.RemoveAll(c => c.m_destroyed);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            s_coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (ReferenceEquals(co.m_owner, owner) && match(co)) co.Stop();
            }
        }

        static void RunCoroutines()
        {
            int count = s_coroutines.Count;
            for (int i = 0; i < count && i < s_coroutines.Count; i++)
            {
                Coroutine co = s_coroutines[i];
                if (co.m_finished) continue;
                MonoBehaviour owner = co.m_owner;
                if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
                {
                    co.Stop();
                    continue;
                }
                if (co.IsReady()) co.Step();
            }
            s_coroutines.RemoveAll(c => c.m_finished);
        }

        // ---- Invoke ----

        // ---- async operations ----

        /// <summary>An operation that completes in the Update stage of a later frame.</summary>
        internal static void CompleteLater(AsyncOperation op) => s_pendingOperations.Add(op);

        static void CompletePendingOperations()
        {
            if (s_pendingOperations.Count == 0) return;
            AsyncOperation[] ops = s_pendingOperations.ToArray();
            s_pendingOperations.Clear();
            foreach (AsyncOperation op in ops) op.SetDone();
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroys.Add((obj, delay > 0f ? s_time + delay : double.NegativeInfinity));
        }

        static void RunPendingDestroys()
        {
            // Destroys scheduled by OnDestroy handlers run in the same pass.
            for (int pass = 0; pass < 100 && s_pendingDestroys.Count > 0; pass++)
            {
                var due = new List<Object>();
                for (int i = s_pendingDestroys.Count - 1; i >= 0; i--)
                {
                    if (s_pendingDestroys[i].time <= s_time + 1e-6)
                    {
                        due.Add(s_pendingDestroys[i].obj);
                        s_pendingDestroys.RemoveAt(i);
                    }
                }
                if (due.Count == 0) return;
                due.Reverse();
                foreach (Object o in due) DestroyNow(o);
            }
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy (children included), then removal.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (!go.m_isAsset && go.activeInHierarchy) DeactivateTree(go);
                    SendDestroy(go);
                    go.transform.m_parent?.m_children.Remove(go.transform);
                    MarkDestroyed(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    Disable(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
                    if (c.m_awoken)
                    {
                        MethodInfo m = MessageTable.Get(c.GetType()).OnDestroy;
                        if (m != null) Invoke(m, c, null);
                    }
                    c.m_gameObject?.RemoveComponent(c);
                    c.m_destroyed = true;
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (c.m_destroyed || !c.m_awoken) continue;
                if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
                MethodInfo m = MessageTable.Get(c.GetType()).OnDestroy;
                if (m != null) Invoke(m, c, null);
            }
            foreach (Transform child in go.transform.m_children.ToArray()) SendDestroy(child.m_gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            if (go.m_isAsset) s_assets.Remove(go);
            else s_scene.Remove(go);
            foreach (Component c in go.ComponentList)
            {
                c.m_destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
            }
            foreach (Transform child in go.transform.m_children) MarkDestroyed(child.m_gameObject);
        }

        /// <summary>Single scene load: every root object not marked DontDestroyOnLoad is destroyed now.</summary>
        internal static void DestroySceneRoots()
        {
            foreach (GameObject go in s_scene.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroyOnLoad) DestroyNow(go);
            }
        }
    }
}
