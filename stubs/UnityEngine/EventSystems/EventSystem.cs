// Plain stand-in for Unity's API (no engine, no rendering): UnityEngine.EventSystems. Engine's `click` and `hover`
// lines send the pointer events; the pointer is over the clicked object during the frame of the click, else over none.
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
    }

    public interface IDragHandler : IEventSystemHandler
    {
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
    }

    public interface IDropHandler : IEventSystemHandler
    {
    }
}
