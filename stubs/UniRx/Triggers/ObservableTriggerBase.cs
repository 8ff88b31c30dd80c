// Stand-in for UniRx's ObservableTriggerBase (UniRx.Triggers): a component that turns the Unity
// messages or events it receives into observable sequences; they complete when it is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        private readonly List<Action> completions = new List<Action>();

        // The observers of one message; subscribing adds an observer, disposing removes it.
        internal sealed class Stream<T> : IObservable<T>
        {
            private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

            public Stream(ObservableTriggerBase owner)
            {
                owner.completions.Add(() =>
                {
                    foreach (var observer in observers.ToArray())
                    {
                        observer.OnCompleted();
                    }
                    observers.Clear();
                });
            }

            public void OnNext(T value)
            {
                foreach (var observer in observers.ToArray())
                {
                    observer.OnNext(value);
                }
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                observers.Add(observer);
                return new Subscription(() => observers.Remove(observer));
            }
        }

        private sealed class Subscription : IDisposable
        {
            private Action dispose;

            public Subscription(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                dispose?.Invoke();
                dispose = null;
            }
        }

        private void OnDestroy()
        {
            foreach (var complete in completions)
            {
                complete();
            }
        }
    }
}
