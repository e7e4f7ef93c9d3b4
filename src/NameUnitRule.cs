/// <summary>
/// Name an unit
/// </summary>
public class NameUnitRule : AbstractPhaseRule {
    private Unit unit;

    /// <summary>
    /// Incoming names carry this character in place of spaces; Command_NameUnit turns it back into
    /// spaces.
    /// </summary>
    public static char SPACE_REPLACEMENT_CHAR = 'ȹ';

    public NameUnitRule(Phase phase_) : base(phase_) {
        priority = 160;
    }

    public override bool Test_UI(string actor) {
        bool result = Test(actor);
        if (result) {
            vM.Display("EnableButton", "Name Unit");
            tooltip = "Assign a military signature to your unit";
        } else {
            vM.Display("DisableButton", "Name Unit");
        }
        return result;
    }

    /// <summary>
    /// Requires exactly one own unit to be selected and keeps it in unit for Command_NameUnit.
    /// </summary>
    public override bool Test(string actor) {
        canDo = base.Test(actor);
        unit = null;

        if (canDo && ww2t.selection.GetUnits(actor, actor).Count != 1) {
            tooltip = Tooltip.TOOLTIP_CHANGE_UNIT_NAME;
            canDo = false;
        }

        if (canDo) {
            unit = ww2t.selection.GetUnits(actor, actor)[0];
        }

        // Also reached when the selection check failed, since unit is reset to null at the start
        // of every test.
        if (unit == null) {
            tooltip = Tooltip.TOOLTIP_CHANGE_UNIT_NAME;
            canDo = false;
        }

        return canDo;
    }

    /// <summary>
    /// Re-runs Test so the name goes to the currently selected unit, then refreshes that unit.
    /// </summary>
    public bool Command_NameUnit(string actor, string name_) {
        bool result = Test(actor);
        if (result) {
            unit.name = name_.Replace(SPACE_REPLACEMENT_CHAR, ' ');
            unit.Refresh();
        } else {
            Log();
        }
        return result;
    }

    public bool Command_AskCanNameUnit(string actor, string item) {
        ShowTooltip(actor, item);
        return true;
    }
}
