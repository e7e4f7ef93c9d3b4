// Plain stand-in for Unity's API (no engine, no rendering): the UI controls. Engine's `click` and `type` lines work them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text = "";

        // Called with the text when typing ends (Engine's `type` line).
        public SubmitEvent onEndEdit = new SubmitEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float current;

        public float maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        // Kept between 0 and maxValue (whole if wholeNumbers); a change is reported to onValueChanged.
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, 0f, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class Dropdown : Selectable, EventSystems.IPointerClickHandler
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        public int value;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        // A click (Engine's `click <object name>`) chooses the next option, as opening the list and picking it would.
        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (options.Count > 0)
            {
                value = (value + 1) % options.Count;
                onValueChanged.Invoke(value);
            }
        }

        // The text showing the chosen option: the Text of the child "Label".
        public Text captionText { get { return transform.Find("Label").GetComponent<Text>(); } }
    }

    public class LayoutElement : EventSystems.UIBehaviour
    {
        public float preferredWidth = -1f, preferredHeight = -1f;
    }

    public class AspectRatioFitter : EventSystems.UIBehaviour
    {
        public float aspectRatio = 1f;
    }
}
