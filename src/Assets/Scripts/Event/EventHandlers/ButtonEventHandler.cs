/*
 * Forwards pointer enter and exit events on a UI element to an InputInterface, tagged with the
 * item string given in Initialize; until Initialize supplies a non-null input, both events are
 * ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ButtonEventHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    InputInterface input;
    string item;

    public ButtonEventHandler()
    {
    }

    public void Initialize(InputInterface input_, string item_)
    {
        input = input_;
        item = item_;
    }

    public virtual void OnPointerEnter(PointerEventData pointerData)
    {
        if (input != null)
        {
            input.OnPointerEnter(item);
        }
    }

    public virtual void OnPointerExit(PointerEventData pointerData)
    {
        if (input != null)
        {
            input.OnPointerExit(item);
        }
    }


}
