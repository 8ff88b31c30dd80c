// Stand-in for UniRx's ObservablePointerUpTrigger (UniRx.Triggers): the pointer up events the
// event system delivers to its GameObject, as an observable.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        private Stream<PointerEventData> onPointerUp;

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            return onPointerUp ??= new Stream<PointerEventData>(this);
        }
    }
}
