// Stand-in for UniRx's ObservablePointerClickTrigger (UniRx.Triggers): the pointer click events the
// event system delivers to its GameObject, as an observable.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        private Stream<PointerEventData> onPointerClick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            onPointerClick?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerClickAsObservable()
        {
            return onPointerClick ??= new Stream<PointerEventData>(this);
        }
    }
}
