/*
 * Once initialized, finds the name input field by its scene path and fills it with the name of the
 * first unit the GUI actor has selected. If nothing is selected, unit stays unset and the field
 * keeps its text. The pointer and log handlers do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NameUnitDialogView : AbstractView
{
    public Unit unit;
    public InputField nameInput;
    public NameUnitDialogView() : base()
    {

    }

    public override void IsInitialized()
    {
        base.IsInitialized();

        // GameObject.Find returns null for a missing path, which would make the GetComponent call
        // throw.
        nameInput = GameObject.Find("Panel/Vert Divider/PanelVert/Name Background/Name Section/Name Input").GetComponent<InputField>();
        List<Unit> selUnits = vM.game.ww2t.selection.GetUnits(vM.game.ww2t.guiActor, vM.game.ww2t.guiActor);
        if (selUnits.Count > 0)
        {
            this.unit = selUnits[0];
            string unitName = this.unit.name;
            // A null name is shown as an empty field.
            if (unitName == null)
            {
                unitName = string.Empty;
            }

            nameInput.text = unitName;
        }
    }

    public void OnPointerEnter(string item)
    {

    }

    public void OnPointerExit(string item)
    {

    }

    public override void Log(string log)
    {

    }

    public override void Log(string log, int logType)
    {

    }
}
