/*
 * Lets the attacker flag selected units as assault moving. Test checks the actor, then each
 * selected own unit, stopping at the first failure and setting the tooltip that explains it; it
 * leaves the qualifying units in the units field. Command_AssaultMove reruns Test, so it acts on a
 * fresh list; it marks those units, shows an event naming them and re-tests the phase's UI.
 * Test_UI enables or disables the button from the same Test.
 */
using System.Collections.Generic;

/// <summary>
/// movement phase.
/// Declare Assault Movement for units that have not spent MF yet: they may move one location only
/// and must keep MF remaining (see MovementRule).
/// </summary>
public class AssaultMovementRule : AbstractPhaseRule
{
    /// <summary>
    /// Filled by Test once the actor check passes; Command_AssaultMove relies on the list from its
    /// own Test call.
    /// </summary>
    private List<Unit> units;

    public AssaultMovementRule(Phase phase_)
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
            vM.Display("EnableButton", "Declare\nAssault Move");
            tooltip = "Declare Assault Movement: move one location only, keeping MF";
        }
        else
        {
            vM.Display("DisableButton", "Declare\nAssault Move");
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        // Every later check runs only while canDo is still true, so the tooltip names the first
        // failure.
        canDo = base.Test(actor);

        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
            canDo = false;
        }

        if (canDo)
        {
            units = new List<Unit>();
            foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
            {
                // Offboard units may declare only in their setup turn.
                if (u.IsOffboard() && !u.IsSetupTurn())
                {
                    tooltip = Tooltip.TOOLTIP_ASSAULT_OFFBOARD;
                    canDo = false;
                    break;
                }
                if (u.isAssaulting)
                {
                    tooltip = Tooltip.TOOLTIP_ASSAULT_ALREADY;
                    canDo = false;
                    break;
                }
                if (u.isExhausted)
                {
                    tooltip = Tooltip.TOOLTIP_ASSAULT_CX;
                    canDo = false;
                    break;
                }
                // Any MF already spent rules a unit out, e.g. a unit that has spent 1 MF.
                if (u.mfSpent > 0)
                {
                    tooltip = Tooltip.TOOLTIP_ASSAULT_MF_SPENT;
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

        // An empty selection fails with a prompt to select units, rather than passing with nothing
        // to do.
        if (canDo && units.Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_ASSAULT_SELECT;
            canDo = false;
        }

        return canDo;
    }

    public bool Command_AssaultMove(string actor)
    {
        bool canDo = Test(actor);

        if (canDo)
        {
            // units has at least one entry because Test passed; the event is placed at the first
            // unit's location.
            ViewEvent viewEvent = new ViewEvent(units[0].location);
            viewEvent.AddLine();
            viewEvent.AddValue("Assault Movement declared");
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
            viewEvent.AddLine();
            string unitsString = string.Empty;
            foreach (Unit unit in units)
            {
                // Builds e.g. "#12 #15 " from the unit ids.
                unitsString += "#" + unit.id + " ";
                unit.isAssaulting = true;
                unit.Refresh();
            }
            viewEvent.AddValue("Units " + unitsString);
            ww2t.game.vM.Display("ShowEvent", viewEvent);

            // Re-tests the phase for the GUI actor so its buttons reflect the new state; for these
            // units this button now fails with the already-assaulting tooltip.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }

        return canDo;
    }

    public bool Command_AskCanAssaultMove(string actor, string item)
    {
        // Answers a hover query by showing the tooltip; returns true whatever Test would decide.
        ShowTooltip(actor, item);
        return true;
    }
}
