// Plain stand-in for Unity's API (no engine, no rendering): UnityEngine.EventSystems. Engine's `click`, `hover` and
// `drag` lines send the pointer events; the pointer is over a UI object during the frame it is clicked, dragged onto or
// slid, else over none (over the map objects it points at, IsPointerOverGameObject stays false).
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get { return GameObject.Find("/EventSystem").GetComponent<EventSystem>(); } }

        public bool IsPointerOverGameObject() { return Engine.pointerOverObject; }
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left, Right
        }

        public InputButton button;
        public GameObject pointerDrag;

        internal PointerEventData() { }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
