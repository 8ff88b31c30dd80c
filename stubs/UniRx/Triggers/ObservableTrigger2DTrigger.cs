// Stand-in for UniRx's ObservableTrigger2DTrigger (UniRx.Triggers): the OnTriggerEnter2D messages
// its GameObject receives, as an observable.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableTrigger2DTrigger : ObservableTriggerBase
    {
        private Stream<Collider2D> onTriggerEnter2D;

        private void OnTriggerEnter2D(Collider2D other)
        {
            onTriggerEnter2D?.OnNext(other);
        }

        public IObservable<Collider2D> OnTriggerEnter2DAsObservable()
        {
            return onTriggerEnter2D ??= new Stream<Collider2D>(this);
        }
    }
}
