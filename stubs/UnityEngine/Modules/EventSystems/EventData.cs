// Stand-in for Unity's BaseEventData and PointerEventData (UnityEngine.EventSystems): the data
// a pointer event carries to its handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        // Screen position of the pointer for this event.
        public Vector2 position { get; set; }

        // Where the pointer went down.
        public Vector2 pressPosition { get; set; }

        // The object the pointer went down on (the one that took the press).
        public GameObject pointerPress { get; set; }

        // The object the pointer was over when the event was raised.
        public GameObject pointerEnter { get; set; }

        public int clickCount { get; set; }

        public bool eligibleForClick { get; set; }
    }
}
