// Stand-in for UniRx's ObservablePointerDownTrigger (UniRx.Triggers): the pointer down events the
// event system delivers to its GameObject, as an observable.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        private Stream<PointerEventData> onPointerDown;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            onPointerDown?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            return onPointerDown ??= new Stream<PointerEventData>(this);
        }
    }
}
