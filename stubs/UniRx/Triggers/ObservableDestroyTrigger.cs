// Stand-in for UniRx's ObservableDestroyTrigger (UniRx.Triggers): the hidden component AddTo puts on
// a GameObject; its OnDestroy disposes everything added to it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly List<IDisposable> disposables = new List<IDisposable>();
        private bool disposedAll;

        internal void Add(IDisposable disposable)
        {
            if (disposedAll)
            {
                disposable.Dispose();
                return;
            }
            disposables.Add(disposable);
        }

        private void OnDestroy()
        {
            disposedAll = true;
            foreach (var disposable in disposables.ToArray())
            {
                disposable.Dispose();
            }
            disposables.Clear();
        }
    }
}
