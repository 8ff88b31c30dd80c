using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.ResourceManagement.Util;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;

using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using Quaternion = UnityEngine.Quaternion;
using System.Collections.Generic;
using System;

namespace ETModel
{
    /// <summary>
    /// Thin pass-through to the static Addressables API. Every handle returned here belongs to the
    /// caller and must be given back exactly once through Release, ReleaseInstance or UnloadScene,
    /// or its assets stay loaded.
    /// </summary>
    public class AAComponent : EtComponent
    {
        public string RuntimePath => Addressables.RuntimePath;

        public string StreamingAssetsSubFolder => Addressables.StreamingAssetsSubFolder;

        public ResourceManager ResourceManager => Addressables.ResourceManager;

        public IList<IResourceLocator> ResourceLocators => Addressables.ResourceLocators;

        /// <summary>
        /// When parent is null, the instance is parented under this component's GameObject.
        /// Destroying that object therefore destroys these instances too.
        /// </summary>
        public AsyncOperationHandle<GameObject> InstantiateDontDestroy(object key, Transform parent = null,
            bool isWorldPos = false, bool trackHandle = true)
        {
            if (parent == null)
            {
                parent = GameObject.transform;
            }

            return Addressables.InstantiateAsync(key, parent, isWorldPos, trackHandle);
        }

        /// <summary>
        /// Same parenting rule as the overload above: a null parent means this component's
        /// GameObject.
        /// </summary>
        public AsyncOperationHandle<GameObject> InstantiateDontDestroy(object key, Vector3 position,
            Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            if (parent == null)
            {
                parent = GameObject.transform;
            }

            return Addressables.InstantiateAsync(key, position, rotation, parent, trackHandle);
        }

        /// <summary>
        /// The returned handle must be released after completion, or the downloaded bundles stay
        /// referenced.
        /// </summary>
        public AsyncOperationHandle DownloadDependencies(object key)
        {
            return Addressables.DownloadDependenciesAsync(key);
        }

        /// <summary>
        /// 获得需要下载的文件大小
        /// </summary>
        public AsyncOperationHandle<long> GetDownloadSize(object key)
        {
            // The result is in bytes, and 0 means everything for the key is already cached.
            return Addressables.GetDownloadSizeAsync(key);
        }

        /// <summary>
        /// Awaiting this before other calls ensures the content catalog is loaded before any key is
        /// resolved.
        /// </summary>
        public AsyncOperationHandle<IResourceLocator> Initialize()
        {
            return Addressables.InitializeAsync();
        }

        /// <summary>
        /// A null parent places the instance at the scene root. trackHandle must stay true for
        /// ReleaseInstance(GameObject) to find the instance later.
        /// </summary>
        public AsyncOperationHandle<GameObject> Instantiate(IResourceLocation location, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(location, parent, instantiateInWorldSpace, trackHandle);
        }

        public AsyncOperationHandle<GameObject> Instantiate(IResourceLocation location, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(location, position, rotation, parent, trackHandle);
        }

        public AsyncOperationHandle<GameObject> Instantiate(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(key, parent, instantiateInWorldSpace, trackHandle);
        }

        public AsyncOperationHandle<GameObject> Instantiate(object key, InstantiationParameters instantiateParameters, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(key, instantiateParameters, trackHandle);
        }

        public AsyncOperationHandle<GameObject> Instantiate(IResourceLocation location, InstantiationParameters instantiateParameters, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(location, instantiateParameters, trackHandle);
        }

        public AsyncOperationHandle<GameObject> Instantiate(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            return Addressables.InstantiateAsync(key, position, rotation, parent, trackHandle);
        }

        /// <summary>
        /// Asynchronously load an asset given a key.  The type is the type of the requested asset, not the object used for the key.  If key is not type-compatible with the usable types of the Addressable, then the usable types will be searched to find any matching key.
        /// </summary>
        /// <typeparam name="TObject">The requested object type.</typeparam>
        /// <param name="key">The key for the addressable.</param>
        /// <returns>Operation handle for the asynchronous load.</returns>
        public AsyncOperationHandle<TObject> LoadAsset<TObject>(object key)
        {
            // Each successful load adds one reference to the asset and its bundles. It needs
            // exactly one matching Release.
            return Addressables.LoadAssetAsync<TObject>(key);
        }

        /// <summary>
        /// Asynchronously load an asset from a given location.
        /// </summary>
        /// <typeparam name="TObject">The type of asset to be loaded.</typeparam>
        /// <param name="location">The location of the asset to be loaded.</param>
        /// <returns>Operation handle for the asynchronous load.</returns>
        public AsyncOperationHandle<TObject> LoadAsset<TObject>(IResourceLocation location)
        {
            return Addressables.LoadAssetAsync<TObject>(location);
        }

        /// <summary>
        /// Asynchronously loads assets for the collection of keys and calls Action after each asset is loaded.  See remarks for settings of MergeMode.
        /// </summary>
        /// <typeparam name="TObject">The object type to load.</typeparam>
        /// <param name="keys">The keys for the values that determine the locations to be loaded.</param>
        /// <param name="callback">The Action to be called for each loaded asset.</param>
        /// <param name="mode">How to combine the results from multiple keys into matching locations.  Union will take assets that match any of the keys and Intersection will take assets that match all of the keys.</param>
        public AsyncOperationHandle<IList<TObject>> LoadAssets<TObject>(IList<object> keys, Action<TObject> callback, Addressables.MergeMode mode)
        {
            // The callback runs once per asset as each one loads, before the whole list is
            // available. The handle is released once, not once per asset.
            return Addressables.LoadAssetsAsync<TObject>(keys, callback, mode);
        }

        /// <summary>
        /// Asynchronously loads assets for the collection of keys and calls Action after each asset is loaded.  Results will be a list of resource locations that match all of the keys (Intersection of results).
        /// </summary>
        /// <typeparam name="TObject">The object type to load.</typeparam>
        /// <param name="key">The key for the asset to load.</param>
        /// <param name="callback">The Action to be called on each asset that is loaded.</param>
        public AsyncOperationHandle<IList<TObject>> LoadAssets<TObject>(object key, Action<TObject> callback)
        {
            return Addressables.LoadAssetsAsync<TObject>(key, callback);
        }

        /// <summary>
        /// Asynchronously loads assets for the collection of resource locations and calls Action after each asset is loaded.  Results will be a list of resource locations that match all of the keys (Intersection of results).
        /// </summary>
        /// <typeparam name="TObject">The object type to load.</typeparam>
        /// <param name="locations">The locations of the assets to load.</param>
        /// <param name="callback">The Action to be called on each asset that is loaded.</param>
        public AsyncOperationHandle<IList<TObject>> LoadAssets<TObject>(IList<IResourceLocation> locations, Action<TObject> callback)
        {
            return Addressables.LoadAssetsAsync<TObject>(locations, callback);
        }

        /// <summary>
        /// providerSuffix is appended to provider ids, so identical locations from two catalogs do
        /// not clash.
        /// </summary>
        public AsyncOperationHandle<IResourceLocator> LoadContentCatalog(string catalogPath, string providerSuffix = null)
        {
            return Addressables.LoadContentCatalogAsync(catalogPath, providerSuffix);
        }

        public AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocations(IList<object> keys, Addressables.MergeMode mode)
        {
            return Addressables.LoadResourceLocationsAsync(keys, mode);
        }

        /// <summary>
        /// Loads only the locations, not the assets, which is a cheap way to check that a key
        /// exists before loading it.
        /// </summary>
        public AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocations(object key)
        {
            return Addressables.LoadResourceLocationsAsync(key);
        }

        /// <summary>
        /// Loads a scene additively or as a base do not activateOnLoad because this is a sync command.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="loadMode"></param>
        /// <param name="activateOnLoad"></param>
        /// <returns>Operation handle for the asynchronous load.</returns>
        public AsyncOperationHandle<SceneInstance> LoadScene(IResourceLocation location, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            return Addressables.LoadSceneAsync(location, loadMode, activateOnLoad, priority);
        }

        /// <summary>
        /// With Single mode, all other scenes are unloaded. With activateOnLoad false, the scene
        /// waits until SceneInstance.ActivateAsync is called.
        /// </summary>
        public AsyncOperationHandle<SceneInstance> LoadScene(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            return Addressables.LoadSceneAsync(key, loadMode, activateOnLoad, priority);
        }

        /// <summary>
        /// With autoReleaseHandle true, the load handle is released when the unload finishes, so it
        /// must not be released again.
        /// </summary>
        public AsyncOperationHandle<SceneInstance> UnloadScene(AsyncOperationHandle handle, bool autoReleaseHandle = true)
        {
            return Addressables.UnloadSceneAsync(handle, autoReleaseHandle);
        }

        public AsyncOperationHandle<SceneInstance> UnloadScene(SceneInstance scene, bool autoReleaseHandle = true)
        {
            return Addressables.UnloadSceneAsync(scene, autoReleaseHandle);
        }

        public AsyncOperationHandle<SceneInstance> UnloadScene(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
        {
            return Addressables.UnloadSceneAsync(handle, autoReleaseHandle);
        }

        /// <summary>
        /// Releases the asset associated with the handle.  This is preferred when you loaded the asset via an AssetReference or with LoadAssetAsync
        /// </summary>
        /// <param name="handle"></param>
        public void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            Addressables.Release(handle);
        }

        /// <summary>
        /// Releases the asset associated with the handle.  This is preferred when you loaded the asset via an AssetReference or with LoadAssetAsync
        /// </summary>
        /// <param name="handle"></param>
        public void Release(AsyncOperationHandle handle)
        {
            Addressables.Release(handle);
        }

        /// <summary>
        /// Releases the specified asset.
        /// </summary>
        /// <typeparam name="TObject">The type of the object to be released.</typeparam>
        /// <param name="obj">The asset to release.</param>
        public void Release<TObject>(TObject obj)
        {
            // Finds the handle through the object itself. Only objects that came from LoadAsset
            // can be released this way.
            Addressables.Release<TObject>(obj);
        }

        /// <summary>
        /// Releases the instance object by calling Object.Destroy, and decrements the refcount of any dependent assets.
        /// </summary>
        /// <param name="handle"></param>
        public void ReleaseInstance(AsyncOperationHandle handle)
        {
            Addressables.ReleaseInstance(handle);
        }

        /// <summary>
        /// Releases the instance object by calling Object.Destroy, and decrements the refcount of any dependent assets.
        /// </summary>
        /// <param name="handle"></param>
        public void ReleaseInstance(AsyncOperationHandle<GameObject> handle)
        {
            Addressables.ReleaseInstance(handle);
        }

        /// <summary>
        /// Releases the instance object by calling Object.Destroy, and decrements the refcount of any dependent assets.  This method can be more expensive than using another overload as it will search for the provider for the instance.
        /// </summary>
        /// <param name="instance"></param>
        public bool ReleaseInstance(GameObject instance)
        {
            // Returns false when the instance was not created through Addressables with
            // trackHandle true. In that case nothing is released.
            return Addressables.ReleaseInstance(instance);
        }

        /// <summary>
        /// Converts a runtime key into the primary key used by the Addressables system.  Primary keys are used in ProvderOperations.  Often there is a one-to-one mapping of runtime keys and primary keys, where the runtime key is an string address and for the primary key is a GUID.  In the case of some addressables, the runtime key maps to multiple internal representations.  The scene that is to be loaded by a SceneProvider is in this case represented by several chained operations.  These chained operations each have their own primary key and internal ID.  The returned primary key is a combinations of a root primary key and any number of internal primary keys.
        /// </summary>
        /// <param name="id">The key or address to convert to an internal id.</param>
        public string ResolveInternalId(string id)
        {
            return Addressables.ResolveInternalId(id);
        }
    }
}
