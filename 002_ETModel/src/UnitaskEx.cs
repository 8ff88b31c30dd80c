/*
 * Bridges Unity and Addressables asynchronous operations to the awaitable task types UniTask and
 * ETTask. Addressables handles are awaited by treating them as coroutine enumerators, and WhenAll
 * combines many of them into one UniTask. The ToEtTask overloads complete an
 * ETTaskCompletionSource either from a handle's Completed callback or from a local async method
 * that awaits a Unity request.
 */
using System.Collections;
using System.Collections.Generic;
using ETModel;
using UniRx.Async;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace ETModel
{
    public static class UnitaskEx
    {
        public static UniTask WhenAll(IEnumerable<AsyncOperationHandle> handles)
        {
            List<UniTask> tasks = new List<UniTask>();

            foreach (AsyncOperationHandle handle in handles)
            {
                // Each AsyncOperationHandle is used as an IEnumerator, which lets it be awaited as
                // a coroutine.
                tasks.Add(((IEnumerator)handle).ToUniTask());
            }

            return UniTask.WhenAll(tasks);
        }

        /// <summary>
        /// Awaits a handle that may be absent (LocalizationComponent.InitializationOperation). No
        /// handle means nothing to wait for, so the task is already complete.
        /// </summary>
        public static UniTask ToUniTask<T>(this AsyncOperationHandle<T>? handle)
        {
            if (handle == null)
            {
                return default(UniTask);
            }

            // Unwraps the nullable with Value, then awaits the handle as a coroutine enumerator.
            return ((IEnumerator)handle.Value).ToUniTask();
        }

        public static ETTask<T> ToEtTask<T>(this AsyncOperationHandle<T> t)
        {
            ETTaskCompletionSource<T> utcs = new ETTaskCompletionSource<T>();
            // The callback runs whatever the handle's final status is and passes on its Result.
            // The ETTask completes only through this callback.
            t.Completed += (x) =>
            {
                utcs.SetResult(t.Result);
            };
            return utcs.Task;
        }

        public static ETTask<T> ToEtTask<T>(this ResourceRequest t) where T : class
        {
            ETTaskCompletionSource<T> utcs = new ETTaskCompletionSource<T>();
            InnerCoroutine();
            return utcs.Task;

            async void InnerCoroutine()
            {
                // The method resumes once the request finishes. The result is set only if isDone
                // holds, and an asset that is not a T becomes null through the as cast.
                await t;

                if (t.isDone)
                {
                    utcs.TrySetResult(t.asset as T);
                }
            }
        }

        public static ETTask<AssetBundle> ToEtTask(this AssetBundleCreateRequest t)
        {
            ETTaskCompletionSource<AssetBundle> utcs = new ETTaskCompletionSource<AssetBundle>();
            InnerCoroutine();
            return utcs.Task;

            async void InnerCoroutine()
            {
                await t;

                if (t.isDone)
                {
                    // Unity gives a null assetBundle when the bundle could not be loaded, and that
                    // null is passed on as the result.
                    utcs.TrySetResult(t.assetBundle);
                }
            }
        }

        public static ETTask<T> ToEtTask<T>(this AssetBundleRequest t) where T : class
        {
            ETTaskCompletionSource<T> utcs = new ETTaskCompletionSource<T>();
            InnerCoroutine();
            return utcs.Task;

            async void InnerCoroutine()
            {
                await t;

                if (t.isDone)
                {
                    utcs.TrySetResult(t.asset as T);
                }
            }
        }
    }
}
