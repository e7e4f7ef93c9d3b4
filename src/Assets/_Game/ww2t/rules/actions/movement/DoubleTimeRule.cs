/*
 * Decides whether the acting side may declare Double Time for its selected units, and carries it
 * out by exhausting each unit and adding one MF. Test walks the selection and fills the units
 * field. It stops at the first unit that disqualifies the whole group and leaves a matching
 * tooltip. Command_DoubleTime reruns Test and then acts on that list, so the list only holds good
 * right after a successful Test. Test_UI turns the same result into the button state, and
 * Command_AskCanDoubleTime shows the tooltip.
 */
using System.Collections.Generic;

/// <summary>
/// movement phase.
/// Declare Double Time: units become Exhausted (CX) and gain 1 MF.
/// Not for assaulting, already exhausted or wounded units, nor for units exhausted at the start of the phase.
/// </summary>
public class DoubleTimeRule : AbstractPhaseRule
{
    private List<Unit> units;

    public DoubleTimeRule(Phase phase_)
        : base(phase_)
    {
        priority = 150;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", "Declare\nDouble Time");
            tooltip = "Declare Double Time: +1 MF, units become Exhausted";
        }
        else
        {
            vM.Display("DisableButton", "Declare\nDouble Time");
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Only the scenario attacker may double time; any other actor is refused even when the
        // phase allows the action.
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_PLAYER;
            canDo = false;
        }

        if (canDo)
        {
            units = new List<Unit>();
            foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
            {
                // The checks run in this order and the first that fails names the tooltip; one
                // unfit unit rejects the whole selection instead of being left out.
                if (u.isExhausted)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_EXHAUSTED;
                    canDo = false;
                    break;
                }
                if (u.wasExhausted)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_WAS_EXHAUSTED;
                    canDo = false;
                    break;
                }
                if (u.isAssaulting)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_ASSAULTING;
                    canDo = false;
                    break;
                }
                // The wound check applies only to SMC, so the cast is guarded by the type test.
                if (u.Is(typeof(SMC)) && ((SMC)u).isWounded)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_WOUNDED;
                    canDo = false;
                    break;
                }
                if (u.hasMoveEnded)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                    canDo = false;
                    break;
                }
                if (u.hasPrepFired)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                    canDo = false;
                    break;
                }
                if (!u.IsInGoodOrder() || u.isPinned)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_GOOD_ORDER;
                    canDo = false;
                    break;
                }
                units.Add(u);
            }
        }

        // An empty selection passes the loop untouched, so it is refused here.
        if (canDo && units.Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_SELECTION;
            canDo = false;
        }

        return canDo;
    }

    public bool Command_DoubleTime(string actor)
    {
        // Retesting rebuilds units from the current selection, so the loop below works on the
        // latest list.
        bool canDo = Test(actor);

        if (canDo)
        {
            // Test guarantees at least one unit, so units[0] exists; the event is shown at its
            // location.
            ViewEvent viewEvent = new ViewEvent(units[0].location);
            viewEvent.AddLine();
            viewEvent.AddValue("Double Time declared");
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
            viewEvent.AddLine();
            string unitsString = string.Empty;
            foreach (Unit unit in units)
            {
                unitsString += "#" + unit.id + " ";
                unit.Exhaust();
                unit.mf += 1;
                unit.Refresh();
            }
            viewEvent.AddValue("Units " + unitsString + "+1 MF");
            ww2t.game.vM.Display("ShowEvent", viewEvent);

            MovementPhase.GrantMFWouldBeBonuses(ww2t, actor);

            // Refreshing the phase buttons disables Double Time at once, because the units are now
            // exhausted and the next Test stops at the exhausted check.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }

        return canDo;
    }

    public bool Command_AskCanDoubleTime(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
