// Stand-in for the Unity engine's event system: EventSystem.current, PointerEventData and the pointer
// and drag handler interfaces. The host plays the input module: it builds PointerEventData and calls
// the handlers itself.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>The EventSystem most recently enabled; cleared when it is disabled and on host reset.</summary>
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
    }

    public class PointerEventData
    {
        public Vector2 position, delta, pressPosition;
        public int pointerId;
        public bool dragging;
        /// <summary>The object that receives OnDrag/OnEndDrag for this pointer.</summary>
        public GameObject pointerDrag;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
