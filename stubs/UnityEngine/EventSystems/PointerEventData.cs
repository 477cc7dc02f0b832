// Stand-in of Unity's BaseEventData and PointerEventData: the state of one pointer that the
// EventSystem hands to the handlers (positions in screen pixels, the objects it is over, pressing
// and dragging, and the camera of the canvas it hit).
namespace UnityEngine.EventSystems
{
    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public Camera enterEventCamera { get; set; }
        public Camera pressEventCamera { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
    }
}
