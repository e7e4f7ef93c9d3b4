/*
 * Lets the defender declare machine guns for a fire lane against the stack that last moved into a
 * selected location. Test repeats the First Fire checks on the actor and the target stack, then
 * collects the selected support weapons into sws, refusing the whole declaration at the first
 * weapon that fails. Command_FirstFireWithFireLane reruns Test, marks each collected weapon as
 * declared and registers it with the current event. That event must be a movement-phase MF
 * expenditure event.
 */
using System.Collections.Generic;

public class FirstFireWithFireLaneRule : AbstractPhaseRule
{
    /// <summary>
    /// Filled by Test and read by the command; it holds only weapons that passed every check.
    /// </summary>
    private List<SupportWeapon> sws;
    private MovingStack movingStack;
    /// <summary>
    /// Reset to null at the start of each Test, so a failed test keeps no stale target.
    /// </summary>
    private Location targetLocation;
    
    public FirstFireWithFireLaneRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 200;
        ww2tEvent = ww2tEvent_;
    }
    
    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", new object[] { "Declare\nFire Lane" });
            tooltip = "Declare MGs to set a Fire Lane during next First Fire";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Declare\nFire Lane" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo)
        {
            if (actor != ww2t.scenario.defender)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_PLAYER;
                canDo = false;
            }
        }
        if (canDo)
        {
            if (ww2t.selection.GetDefenderLocation() == null)
            {
                tooltip = Tooltip.TOOLTIP_FIRE_LANE_SELECT_LOC;
                canDo = false;
            }
        }
        targetLocation = null;
        if (canDo)
        {
            targetLocation = ww2t.selection.GetDefenderLocation();
            movingStack = ww2t.scenario.GetLastMovingStackAtLocation(targetLocation);
            if (movingStack == null || movingStack.hasMoveEnded)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_LOC_2;
                canDo = false;
            }
            else if (movingStack.GetUnits().Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT;
                canDo = false;
            }
        }
        if (canDo)
        {
            if (movingStack.IsOffboard())
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_OFFBOARD;
                canDo = false;
            }
        }
        if (canDo)
        {
            // A fresh list is made on each Test, so weapons from an earlier selection never carry
            // over.
            sws = new List<SupportWeapon>();
            List<SupportWeapon> playerSWs = ww2t.selection.GetSupportWeapons(actor, actor);
            foreach (SupportWeapon sw in playerSWs)
            {
                if (!sw.isPossessed)
                {
                    tooltip = Tooltip.TOOLTIP_WEAPON_UNPOSSESSED;
                    canDo = false;
                    break;
                }
                if (sw.isMalfunctioned)
                {
                    tooltip = Tooltip.TOOLTIP_WEAPON_MALFUNCTIONED;
                    canDo = false;
                    break;
                }
                // A weapon can declare a fire lane only once.
                if (sw.hasDeclaredFireLane)
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_LANE_ALREADY;
                    canDo = false;
                    break;
                }
                // A weapon whose operator is pinned cannot set a lane.
                if (sw.isPossessedByInfantry.isPinned)
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_LANE_OPERATOR_PINNED;
                    canDo = false;
                    break;
                }
                // Range compares hex distance with the weapon's range. For example, with a range
                // of 8, a target 9 hexes away is refused and one 8 hexes away is allowed.
                if (sw.location.hex.DistanceFrom(targetLocation.hex) > sw.GetRange())
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_LANE_RANGE;
                    canDo = false;
                    break;
                }
                // The weapon's location and the target must lie on a continuous slope.
                if (!sw.location.IsOnContinuousSlope(targetLocation))
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_LANE_LEVEL;
                    canDo = false;
                    break;
                }
                // Neither the weapon nor the infantry that possesses it may have fired yet.
                if (sw.hasFirstFired || sw.hasFinalFired || sw.isPossessedByInfantry.hasFired)
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_LANE_FIRST_FIRE;
                    canDo = false;
                    break;
                }
                // Only light, medium or heavy machine guns qualify.
                if (!(sw.Is(typeof(LightMachineGun)) || sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun))))
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_LANE_MG;
                    canDo = false;
                    break;
                }
                // The possessing infantry must also pass the PrepFireRule support weapon checks.
                if (!PrepFireRule.InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip))
                {
                    canDo = false;
                    break;
                }
                sws.Add(sw);
            }
            if (canDo)
            {
                // If every check passes but no support weapon was selected, the test still fails.
                if (sws.Count == 0)
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_LANE_SELECT_UNITS;
                    canDo = false;
                }
            }
        }

        return canDo;
    }
    
    public bool Command_FirstFireWithFireLane(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            foreach (SupportWeapon sw in sws)
            {
                // Marks the weapon, records it on the current event through a cast to the MF
                // expenditure event type, and then redraws it.
                sw.hasDeclaredFireLane = true;
                ((WW2TMFExpenditureInMovementPhaseEvent)ww2tEvent).AddSWDeclaredFireLane(sw);
                sw.Refresh();
            }

            // Retests the phase buttons for the GUI actor.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }
    
    public bool Command_AskCanFirstFireWithFireLane(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
