/*
 * Builds the map's tool bar as one button per entry of ITEMS and keeps the buttons in a dictionary
 * keyed by that same label text, so a button can be tinted on or off, or have the tooltip placed
 * by it, by its label. Clicks and pointer events go from each button to MapToolBarInput, which
 * must be set through SetMapToolBarInput before ShowMapToolBar runs, because ButtonEventHandler is
 * handed its value at build time. Log output is ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The tool bar of the map: switches of what the map shows, their state shown on their buttons.
public class MapToolBarView : AbstractView
{
    /// <summary>
    /// Each label is also the button's dictionary key and the item string passed to
    /// MapToolBarInput.
    /// </summary>
    private static string[] ITEMS = new string[]
    {
        "Show/hide counters [H]",
        "Show moving units only [M]",
        "Show/hide counter names",
        "Show/hide objectives [V]",
        "Follow and watch opponent [F]",
        "Jump to location of last event [J]",
        "Show KIA units and destroyed weapons",
        "Show scenario description"
    };
    private static Color COLOR_ON = new Color(0.2784314f, 0.21960784f, 1.0f, 1.0f);
    private MapToolBarInput mapToolBarInput;
    private Image tooltip;
    private Text tooltipText;
    private Dictionary<string, Button> buttons;

    private void Awake()
    {
        tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();
        tooltipText = tooltip.gameObject.GetComponentInChildren<Text>();
        buttons = new Dictionary<string, Button>();
    }

    public void SetMapToolBarInput(MapToolBarInput mapToolBarInput_)
    {
        mapToolBarInput = mapToolBarInput_;
    }

    public void ShowMapToolBar()
    {
        // Old buttons are destroyed and the dictionary cleared first; without the Clear, a second
        // call would throw in Dictionary.Add on the repeated labels.
        foreach (KeyValuePair<string, Button> entry in buttons)
        {
            Destroy(entry.Value.gameObject);
        }
        buttons.Clear();

        foreach (string item in ITEMS)
        {
            GameObject button = vM.game.CreateButton();
            Button b = button.GetComponent<Button>();
            buttons.Add(item, b);
            button.transform.SetParent(this.transform, false);
            button.GetComponentInChildren<Text>().text = item;
            string clickReason = item;
            b.onClick.AddListener(() => { mapToolBarInput.Clicked(clickReason); });
            button.GetComponent<ButtonEventHandler>().Initialize(mapToolBarInput, item);
        }
    }

    public void SwitchButtonStateOn(string item)
    {
        // Labels not on the bar are ignored.
        if (buttons.ContainsKey(item))
        {
            buttons[item].GetComponent<Image>().color = COLOR_ON;
        }
    }

    public void SwitchButtonStateOff(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].GetComponent<Image>().color = Color.white;
        }
    }

    public void ShowMapToolBarTooltip(string item)
    {
        if (buttons.ContainsKey(item))
        {
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order, so corners[2] puts the tooltip at the button's top-right corner.
            Vector3[] corners = new Vector3[4];
            buttons[item].GetComponent<RectTransform>().GetWorldCorners(corners);
            tooltip.GetComponent<RectTransform>().position = corners[2];
            tooltip.enabled = true;
            tooltipText.text = item;
        }
    }

    public override void Log(string output)
    {
    }

    public override void Log(string output, int logType)
    {
    }
}
