// Stand-in for UniRx's ObservableCollision2DTrigger (UniRx.Triggers): the OnCollisionEnter2D
// messages its GameObject receives, as an observable.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableCollision2DTrigger : ObservableTriggerBase
    {
        private Stream<Collision2D> onCollisionEnter2D;

        private void OnCollisionEnter2D(Collision2D coll)
        {
            onCollisionEnter2D?.OnNext(coll);
        }

        public IObservable<Collision2D> OnCollisionEnter2DAsObservable()
        {
            return onCollisionEnter2D ??= new Stream<Collision2D>(this);
        }
    }
}
