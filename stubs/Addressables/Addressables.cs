// Stand-in for Addressables' Addressables (UnityEngine.AddressableAssets): the static API over a
// local catalog, the project's Assets/ folder (Application.dataPath). A key is an asset's path
// from the project root as the code writes it ("Assets/Prefabs/Prop/0/ToRandom.prefab"), a folder
// path (every asset under it), or an address (file name without extension). Every operation
// completes on a later frame (ResourceManager); an unknown key fails it with an error in the log.
// Scenes are not files: any scene key loads an empty scene through SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// Addressables also has None and UseFirst, both 0. They are not named here, and any value
        /// other than Union or Intersection keeps the first key's locations, as UseFirst does.
        /// </summary>
        public enum MergeMode
        {
            Union = 1,
            Intersection = 2
        }

        private static readonly List<IResourceLocator> Locators = new List<IResourceLocator>();

        // Instances made with trackHandle, for ReleaseInstance(GameObject).
        private static readonly HashSet<GameObject> TrackedInstances = new HashSet<GameObject>();

        // Load operations not yet released, for Release(object).
        private static readonly List<AsyncOperationHandle> LoadHandles = new List<AsyncOperationHandle>();

        static Addressables()
        {
            Engine.OnReset += Locators.Clear;
            Engine.OnReset += TrackedInstances.Clear;
            Engine.OnReset += LoadHandles.Clear;
        }

        public static string StreamingAssetsSubFolder => "aa";

        // Where a player keeps built content: Assets/StreamingAssets/aa, as in the Editor.
        public static string RuntimePath => Application.dataPath + "/StreamingAssets/" + StreamingAssetsSubFolder;

        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        // The catalog of Assets/ is read on first use.
        public static IList<IResourceLocator> ResourceLocators
        {
            get
            {
                if (Locators.Count == 0)
                {
                    Locators.Add(new FolderLocator(Path.GetDirectoryName(Application.dataPath), Application.dataPath));
                }
                return Locators;
            }
        }

        public static AsyncOperationHandle<IResourceLocator> InitializeAsync()
        {
            return ResourceManager.StartOperation<IResourceLocator>("InitializeAsync", () => ResourceLocators[0]);
        }

        // The catalog here is a folder of assets, a full path or one from the project root.
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            return ResourceManager.StartOperation<IResourceLocator>($"LoadContentCatalogAsync({catalogPath})", () =>
            {
                string projectRoot = Path.GetDirectoryName(Application.dataPath);
                string folder = Path.GetFullPath(Path.Combine(projectRoot, catalogPath));
                if (!Directory.Exists(folder))
                {
                    throw new DirectoryNotFoundException($"no catalog folder '{catalogPath}'");
                }
                IResourceLocator locator = new FolderLocator(projectRoot, folder);
                ResourceLocators.Add(locator);
                return locator;
            });
        }

        // Unknown keys give an empty list, not a failure.
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            return ResourceManager.StartOperation<IList<IResourceLocation>>($"LoadResourceLocationsAsync({key})",
                () => Locate(key, type) ?? new List<IResourceLocation>());
        }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IEnumerable keys, MergeMode mode, Type type = null)
        {
            return ResourceManager.StartOperation<IList<IResourceLocation>>("LoadResourceLocationsAsync",
                () => Locate(keys, mode, type) ?? new List<IResourceLocation>());
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            AsyncOperationHandle<TObject> handle = ResourceManager.StartOperation<TObject>($"LoadAssetAsync<{typeof(TObject).Name}>({key})",
                () => AssetLoader.Load(LocateOrThrow(key, typeof(TObject))[0], typeof(TObject)));
            LoadHandles.Add(handle);
            return handle;
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback, MergeMode mode)
        {
            return LoadAssets("LoadAssetsAsync", () => Locate(keys, mode, typeof(TObject))
                ?? throw new InvalidOperationException($"no {typeof(TObject).Name} for the keys"), callback);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            return LoadAssets($"LoadAssetsAsync({key})", () => LocateOrThrow(key, typeof(TObject)), callback);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IList<IResourceLocation> locations, Action<TObject> callback)
        {
            return LoadAssets("LoadAssetsAsync", () => locations, callback);
        }

        // Every asset loads, then the callback runs for each in order.
        private static AsyncOperationHandle<IList<TObject>> LoadAssets<TObject>(string name, Func<IList<IResourceLocation>> locate, Action<TObject> callback)
        {
            AsyncOperationHandle<IList<TObject>> handle = ResourceManager.StartOperation<IList<TObject>>(name, () =>
            {
                List<TObject> assets = locate().Select(x => (TObject)AssetLoader.Load(x, typeof(TObject))).ToList();
                assets.ForEach(x => callback?.Invoke(x));
                return assets;
            });
            LoadHandles.Add(handle);
            return handle;
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return InstantiateAsync(key, new InstantiationParameters(parent, instantiateInWorldSpace), trackHandle);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            return InstantiateAsync(key, new InstantiationParameters(position, rotation, parent), trackHandle);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, InstantiationParameters instantiateParameters, bool trackHandle = true)
        {
            return ResourceManager.StartOperation<GameObject>($"InstantiateAsync({key})", () =>
            {
                GameObject prefab = (GameObject)AssetLoader.Load(LocateOrThrow(key, typeof(GameObject))[0], typeof(GameObject));
                GameObject instance = instantiateParameters.Instantiate(prefab);
                if (trackHandle)
                {
                    TrackedInstances.Add(instance);
                }
                return instance;
            });
        }

        // In Single mode SceneManager destroys every root object that is not DontDestroyOnLoad.
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            // activateOnLoad and priority are ignored here, and the scene is active once loaded.
            // In Addressables, activateOnLoad false keeps the scene waiting until
            // SceneInstance.ActivateAsync is called.
            string sceneName = Path.GetFileNameWithoutExtension((key as IResourceLocation)?.PrimaryKey ?? key.ToString());
            return ResourceManager.StartOperation<SceneInstance>($"LoadSceneAsync({sceneName})", () =>
            {
                SceneManager.LoadScene(sceneName, loadMode);
                return new SceneInstance { Scene = SceneManager.GetSceneByName(sceneName) };
            });
        }

        /// <summary>
        /// autoReleaseHandle is ignored in this overload, so the returned handle is never released
        /// on its own. In Addressables, true releases the returned handle once the unload
        /// completes.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
        {
            return ResourceManager.StartOperation<SceneInstance>($"UnloadSceneAsync({scene.Scene.name})", () =>
            {
                SceneManager.UnloadSceneAsync(scene.Scene);
                return scene;
            });
        }

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle handle, bool autoReleaseHandle = true)
        {
            AsyncOperationHandle<SceneInstance> unload = UnloadSceneAsync((SceneInstance)handle.Result, autoReleaseHandle);
            if (autoReleaseHandle)
            {
                unload.Completed += x => Release(handle);
            }
            return unload;
        }

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
        {
            return UnloadSceneAsync((AsyncOperationHandle)handle, autoReleaseHandle);
        }

        // Content is local: nothing to download.
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            return ResourceManager.StartOperation<long>($"GetDownloadSizeAsync({key})", () =>
            {
                LocateOrThrow(key, null);
                return 0L;
            });
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
        {
            return ResourceManager.CompletedOperation<object>($"DownloadDependenciesAsync({key})", () => LocateOrThrow(key, null));
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            Release((AsyncOperationHandle)handle);
        }

        /// <summary>
        /// There is no reference count here: one Release marks the operation released and unloads
        /// nothing. Addressables counts each load of an asset and unloads it only when every handle
        /// to it is released.
        /// </summary>
        public static void Release(AsyncOperationHandle handle)
        {
            if (handle.Operation == null || handle.Operation.Released)
            {
                Debug.LogError("Addressables.Release: the handle is not valid (never started or already released)");
                return;
            }
            handle.Operation.Released = true;
            LoadHandles.Remove(handle);
        }

        // Finds the load handle through its result.
        public static void Release<TObject>(TObject obj)
        {
            int index = LoadHandles.FindIndex(x => x.IsDone && Equals(x.Result, obj));
            if (index < 0)
            {
                Debug.LogError($"Addressables.Release: {obj} was not loaded through Addressables");
                return;
            }
            Release(LoadHandles[index]);
        }

        // Destroys an instance made with trackHandle; false for any other object.
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !TrackedInstances.Remove(instance))
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }

        public static bool ReleaseInstance(AsyncOperationHandle handle)
        {
            if (handle.Result is GameObject instance)
            {
                TrackedInstances.Remove(instance);
                Object.Destroy(instance);
                handle.Operation.Released = true;
                return true;
            }
            return false;
        }

        public static bool ReleaseInstance(AsyncOperationHandle<GameObject> handle)
        {
            return ReleaseInstance((AsyncOperationHandle)handle);
        }

        // Replaces each {Namespace.Type.Member} token with that static property or field's value.
        public static string ResolveInternalId(string id)
        {
            return Regex.Replace(id, @"\{([\w.]+)\.(\w+)\}", match =>
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(x => x.GetType(match.Groups[1].Value)).FirstOrDefault(x => x != null);
                MemberInfo member = type?.GetMember(match.Groups[2].Value, BindingFlags.Public | BindingFlags.Static).FirstOrDefault();
                object value = (member as PropertyInfo)?.GetValue(null) ?? (member as FieldInfo)?.GetValue(null);
                return value?.ToString() ?? match.Value;
            });
        }

        // The locations of key (an IResourceLocation stands for itself) that can load as type; null if none.
        internal static IList<IResourceLocation> Locate(object key, Type type)
        {
            if (key is IResourceLocation location)
            {
                return AssetLoader.CanLoad(location, type) ? new List<IResourceLocation> { location } : null;
            }
            if (key is IEnumerable keys && !(key is string))
            {
                return Locate(keys, MergeMode.Union, type);
            }
            List<IResourceLocation> found = new List<IResourceLocation>();
            foreach (IResourceLocator locator in ResourceLocators)
            {
                if (locator.Locate(key, type, out IList<IResourceLocation> locations))
                {
                    found.AddRange(locations.Where(x => !found.Contains(x)));
                }
            }
            return found.Count > 0 ? found : null;
        }

        private static IList<IResourceLocation> Locate(IEnumerable keys, MergeMode mode, Type type)
        {
            IEnumerable<IResourceLocation> merged = null;
            foreach (object key in keys)
            {
                IEnumerable<IResourceLocation> found = Locate(key, type) ?? Enumerable.Empty<IResourceLocation>();
                merged = merged == null ? found
                    : mode == MergeMode.Intersection ? merged.Intersect(found)
                    : mode == MergeMode.Union ? merged.Union(found)
                    : merged;
            }
            List<IResourceLocation> result = merged?.ToList();
            return result?.Count > 0 ? result : null;
        }

        private static IList<IResourceLocation> LocateOrThrow(object key, Type type)
        {
            return Locate(key, type) ?? throw new KeyNotFoundException($"no asset{(type != null ? " of type " + type.Name : "")} for key '{key}'");
        }
    }
}
