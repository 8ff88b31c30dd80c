// Stand-in for UniTask's EnumeratorAsyncExtensions (UniRx.Async): an IEnumerator run as a coroutine
// on the player loop (one step at once, then one per frame at Update; a nested IEnumerator or an
// AsyncOperation is waited for where it is yielded), as a UniTask that fails if the coroutine throws.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Async
{
    public static class EnumeratorAsyncExtensions
    {
        public static UniTask ToUniTask(this IEnumerator enumerator)
        {
            var source = new UniTaskSource();
            var stack = new Stack<IEnumerator>();
            stack.Push(enumerator);
            bool Step()
            {
                try
                {
                    while (stack.Count > 0)
                    {
                        var top = stack.Peek();
                        if (!top.MoveNext())
                        {
                            stack.Pop();
                            continue;
                        }
                        if (top.Current is IEnumerator nested)
                        {
                            stack.Push(nested);
                            continue;
                        }
                        if (top.Current is AsyncOperation operation)
                        {
                            stack.Push(WaitUntilDone(operation));
                        }
                        return true;
                    }
                }
                catch (Exception e)
                {
                    source.SetException(e);
                    return false;
                }
                source.SetResult();
                return false;
            }
            if (Step())
            {
                source.HandedOut = true;
                PlayerLoopHelper.AddAction(PlayerLoopTiming.Update, Step);
            }
            return new UniTask(source);
        }

        private static IEnumerator WaitUntilDone(AsyncOperation operation)
        {
            while (!operation.isDone)
            {
                yield return null;
            }
        }
    }
}
