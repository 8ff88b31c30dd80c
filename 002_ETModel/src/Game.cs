using UnityEngine;
using Object = UnityEngine.Object;

namespace ETModel
{
    /// <summary>
    /// The game's globals. Scene, EventSystem and Hotfix are made on first use; Close disposes
    /// the scene (and with it every component added to it) and resets every global, so that the
    /// game can be booted again in the same process.
    /// </summary>
    public static class Game
    {
        private static SceneEntity scene;
        private static EventSystem eventSystem;
        private static Hotfix hotfix;
        private static bool closing;

        public static SceneEntity Scene
        {
            get
            {
                // While Close disposes it, the old scene is still the scene.
                if (scene == null || (scene.IsDisposed && !closing))
                {
                    scene = new SceneEntity();
                }
                return scene;
            }
        }

        public static EventSystem EventSystem
        {
            get
            {
                return eventSystem ?? (eventSystem = new EventSystem());
            }
        }

        public static Hotfix Hotfix
        {
            get
            {
                return hotfix ?? (hotfix = new Hotfix());
            }
        }

        public static AAComponent AAComponent;

        public static UnitComponent UnitComponent;

        public static DelegateComponent DelegateComponent;

        public static UIComponent UIComponent;

        public static LocalSaveComponent SaveComponent;

        public static bool isInited;

        /// <summary>
        /// Disposes the scene while the globals still point at its components (their Dispose
        /// methods use them), then clears them all.
        /// </summary>
        public static void Close()
        {
            closing = true;
            try
            {
                scene?.Dispose();
            }
            finally
            {
                closing = false;
                scene = null;
            }

            eventSystem = null;
            hotfix = null;
            AAComponent = null;
            UnitComponent = null;
            DelegateComponent = null;
            UIComponent = null;
            SaveComponent = null;
            isInited = false;
            ComponentFactory.ClearPool();
            OneThreadSynchronizationContext.Instance.Clear();
        }

        /// <summary>
        /// A GameObject made by Addressables is released through it (which destroys it); any other
        /// object is destroyed at the end of the frame. Null or already destroyed: nothing.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go && AAComponent != null && !AAComponent.IsDisposed && AAComponent.ReleaseInstance(go))
            {
                return;
            }
            Object.Destroy(obj);
        }

        /// <summary>
        /// Destroys a component or object at the end of the frame; null or already destroyed: nothing.
        /// </summary>
        public static void DestroyUnityObject(Object obj)
        {
            if (!obj)
            {
                return;
            }
            Object.Destroy(obj);
        }
    }
}
