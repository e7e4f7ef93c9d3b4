/*
 * Checks and records a declaration that selected units will move into the entrenchment at a
 * Location. Test validates the units, totals their stacking size, picks the target Location
 * according to the phase, and checks that the entrenchment there has room. Command_DeclareEntrench
 * runs Test again and marks each cached unit. No unit moves here; the event text tells the player
 * that a later move performs the actual entry.
 */
using System.Collections.Generic;

/// <summary>
/// Declare in incident fire phase (inf phase for attaceker only) intend of going into entrenchment without moving
/// </summary>
public class DeclareEntrenchRule : AbstractPhaseRule
{
    /// <summary>
    /// Units that passed every per-unit check in the last Test call; Command_DeclareEntrench marks
    /// exactly these.
    /// </summary>
    private List<Unit> units;
    private Location location;
    private Entrenchment entrenchment;
    /// <summary>
    /// Sum of StackingLimit.DetermineStackingLimitUnitSize over the accepted units. It is compared
    /// with the entrenchment's free capacity.
    /// </summary>
    private float addedInfantryStackingLimit;

    public DeclareEntrenchRule(Phase phase_)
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
            vM.Display("EnableButton", "Declare\nEntrenchment Move");
            tooltip = "Declare going into entrenchment with next move";
        }
        else
        {
            vM.Display("DisableButton", "Declare\nEntrenchment Move");
        }

        return canDo;
    }

    public override bool Test(string actor)
    {

        canDo = base.Test(actor);

        // The check is against the scenario's current acting side, not the attacker, so either
        // side may declare when it is acting.
        if (actor != ww2t.scenario.actor)
        {
            tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
            canDo = false;
        }

        if (canDo)
        {
            units = new List<Unit>();
            Location locationFrom = null;
            addedInfantryStackingLimit = 0;
            // The first unit fixes the source Location and every later unit must share it. Any
            // failing check breaks out and leaves its tooltip.
            foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
            {
                if (locationFrom == null)
                {
                    locationFrom = u.location;
                }
                else if (u.location != locationFrom)
                {
                    tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_UNITS_LOC;
                    canDo = false;
                    break;
                }

                if (u.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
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

                // A unit that has already declared an entrenchment move or is already entrenched
                // is refused.
                if (u.hasDeclaredEntrenchMove || u.isEntrenched)
                {
                    tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_ALREADY;
                    canDo = false;
                    break;
                }

                if (u.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                    canDo = false;
                    break;
                }

                if (u.HasUsedWeapon())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
                    canDo = false;
                    break;
                }

                if (!u.IsInGoodOrder())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_GOOD_ORDER;
                    canDo = false;
                    break;
                }

                // Infantry with any guns attached is refused, using the same tooltip as foxhole
                // digging.
                if (u.Is(typeof(Infantry)))
                {
                    Infantry inf = (Infantry)u;
                    if (inf.guns.Count > 0)
                    {
                        tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_GUN;
                        canDo = false;
                        break;
                    }
                }

                units.Add(u);
                addedInfantryStackingLimit += StackingLimit.DetermineStackingLimitUnitSize(u);
            }
        }

        if (canDo && units.Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_UNITS;
            canDo = false;
        }

        if (canDo)
        {
            location = null;
            // In the movement phase the entrenchment is the one in the units' own Location. In
            // other phases it is the Location the player selected.
            if(ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT)
            {
                location = units[0].location;
            }
            else
            {
                location = ww2t.selection.GetLocation(actor);
            }
           
        }

        if (canDo && location == null)
        {
            tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_LOC;
            canDo = false;
        }

        if (canDo)
        {
            entrenchment = null;

            if (!location.HasEntrenchment())
            {
                tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_NO_ENTRENCHMENT;
                canDo = false;
            }
            else
            {
                entrenchment = location.GetEntrenchment();
            }
        }

        // For example, with capacity 3 and an actor occupancy of 1, two units of size 1 give 2 + 1
        // = 3 and pass, while a third unit would give 4 and fail.
        if (canDo && addedInfantryStackingLimit + entrenchment.GetOccupancy(actor) > entrenchment.capacity)
        {
            tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_CAPACITY;
            canDo = false;
        }

        return canDo;
    }

    public bool Command_DeclareEntrench(string actor)
    {
        // Test is run again so that units and location come from the current selection.
        bool canDo = Test(actor);

        if (canDo)
        {

            ViewEvent viewEvent = new ViewEvent(location);
            viewEvent.AddLine();
            viewEvent.AddValue("Move into Entrenchement declared");
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
            viewEvent.AddLine();
            string unitsString = string.Empty;
            foreach (Unit unit in units)
            {
                unitsString += "#" + unit.id + " ";
                // The unit is only marked for entrenchment here; the event text tells the player
                // to perform a move to enter.
                unit.DeclareEntrenchmentMove();
                unit.Refresh();
            }
            viewEvent.AddValue("Units " + unitsString);
            viewEvent.AddLine();
            viewEvent.AddValue("Perform move to move units into entrenchment");
            ww2t.game.vM.Display("ShowEvent", viewEvent);

            // The declaration is followed by MovementPhase.GrantMFWouldBeBonuses for the acting
            // side, the same call CrestRule makes after its declaration.
            MovementPhase.GrantMFWouldBeBonuses(ww2t, actor);

            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }

        return canDo;
    }

    public bool Command_AskCanDeclareEntrench(string actor, string item)
    {
        // Always returns true; it only shows the tooltip that the last Test left for the given
        // item.
        ShowTooltip(actor, item);
        return true;
    }

}
