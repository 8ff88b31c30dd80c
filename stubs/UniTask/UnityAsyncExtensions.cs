// Stand-in for UniTask's UnityAsyncExtensions (UniRx.Async): awaiting a UnityEngine.AsyncOperation
// (ResourceRequest, AssetBundleCreateRequest, AssetBundleRequest ...) resumes when the operation
// raises `completed` on the player loop, or at once if it is already done.
using UnityEngine;

namespace UniRx.Async
{
    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            if (asyncOperation.isDone)
            {
                return default(UniTask).GetAwaiter();
            }
            var source = new UniTaskSource { HandedOut = true };
            asyncOperation.completed += _ => source.SetResult();
            return new UniTask(source).GetAwaiter();
        }
    }
}
