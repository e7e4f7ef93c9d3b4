/*
 * Moves a stack of attacking units from one Location across an adjacent road Location toward a
 * Location two hexes away, and charges the MF for both legs in advance. Test validates the units
 * and the two selected Locations, checks defender units on the road and at the target, checks
 * stacking and moving-stack state, and checks whether each unit can pay the combined cost. It
 * caches Locations, units, the stack query and concealment flags. Command_Dash runs Test again,
 * resolves concealed defenders on the road Location, moves the units, and raises the concealment,
 * residual firepower, moving target and MF expenditure events. The event chain is skipped only
 * when a Dummy stack enters an enemy-occupied Location.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// movement phase.
/// Use one rule for moving all units because can be from different locations.
/// dash from between movement phase rule.
/// They can be non-moving units if stacking allows.
/// If moving stack is assaulting, he cannot dash because Melee and Assault with use up all MF
/// </summary>
public class DashRule : AbstractPhaseRule
{
    /// <summary>
    /// In Test this holds the cost computed for the last unit checked. Command_Dash resets it and
    /// then keeps the highest MF that any one unit actually spent.
    /// </summary>
    public float mfCost;

    /// <summary>
    /// The selected Location adjacent to the origin. It must be a road hex and is where the stack
    /// actually ends up, unless the stack is forced back.
    /// </summary>
    private Location roadLocation;
    /// <summary>
    /// The selected Location that is not adjacent to the origin. It must be enterable and must be
    /// adjacent to the road Location.
    /// </summary>
    private Location dashTargetLocation;
    /// <summary>
    /// Location shared by all moving units; it is also where a forced-back stack is returned to.
    /// </summary>
    private Location originLocation;
    private List<Unit> movingUnits;
    private List<Unit> defenderUnits;
    private MovingStackQuery movingStackQuery;
    /// <summary>
    /// True when the road Location holds at least one concealed defender unit. Test rejects any
    /// unconcealed defender there.
    /// </summary>
    private bool locationContainsConcealedUnit;
    /// <summary>
    /// Starts true and is cleared by any concealed defender that is not a Dummy. It is only read
    /// when locationContainsConcealedUnit is true, so its value for an empty road Location is never
    /// used.
    /// </summary>
    private bool locationContainsDummyStack;

    public DashRule(Phase phase_)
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
            vM.Display("EnableButton", "Street Dash");
            tooltip = "Dash across the street at full MF cost";
        }
        else
        {
            vM.Display("DisableButton", "Street Dash");
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Only the attacker may dash.
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
            canDo = false;
        }

        if (canDo)
        {
            movingUnits = new List<Unit>();
            originLocation = null;
            // All selected units must share one origin Location and be free to start a new move.
            // Any failing check breaks out and leaves its tooltip.
            foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
            {
                if (u.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
                    canDo = false;
                    break;
                }
                if (originLocation == null)
                {
                    originLocation = u.location;
                }
                else if (u.location != originLocation)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }
                if (u.hasMoveEnded)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                    canDo = false;
                    break;
                }
                if (u.isPinned)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
                    canDo = false;
                    break;
                }
                if (u.hasPrepFired)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                    canDo = false;
                    break;
                }
                if (u.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                    canDo = false;
                    break;
                }
                if (u.isBroken)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
                    canDo = false;
                    break;
                }
                if (u.isInMelee)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MELEE;
                    canDo = false;
                    break;
                }
                if (u.isTemporarilyImmobilized)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
                    canDo = false;
                    break;
                }
                if (u.isAssaulting)
                {
                    tooltip = Tooltip.TOOLTIP_DASH_ASSAULTING;
                    canDo = false;
                    break;
                }
                if (u.HasUsedWeapon())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
                    canDo = false;
                    break;
                }
                // An MMC may still dash if the only MF it has spent went to placing smoke, because
                // mfSpent is compared with smokePlacedMF. Other units must have spent no MF at
                // all.
                if (u.Is(typeof(MMC)))
                {
                    MMC m = (MMC)u;
                    if (m.mfSpent > m.smokePlacedMF)
                    {
                        tooltip = Tooltip.TOOLTIP_DASH_MF_SPENT;
                        canDo = false;
                        break;
                    }
                }
                else
                {
                    if (u.mfSpent > 0)
                    {
                        tooltip = Tooltip.TOOLTIP_DASH_MF_SPENT;
                        canDo = false;
                        break;
                    }
                }

                movingUnits.Add(u);
            }

            // An empty unit selection would otherwise pass, so it is rejected here.
            if (canDo && movingUnits.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
                canDo = false;
            }
        }

        if (canDo)
        {
            roadLocation = null;
            dashTargetLocation = null;
            // Each selected Location is sorted by adjacency to the origin. An adjacent one becomes
            // the road Location and a non-adjacent one becomes the target, and at most one of each
            // is accepted.
            foreach (Location location in ww2t.selection.GetLocations(actor))
            {
                if (location.IsADJACENT(originLocation))
                {
                    // one location must be adjacent
                    if (!location.hex.IsRoad())
                    {
                        tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION;
                        canDo = false;
                        break;
                    }
                    else if (roadLocation != null)
                    {
                        tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
                        canDo = false;
                        break;
                    }
                    roadLocation = location;
                }
                else
                {
                    // other location must not be adjacent
                    if (dashTargetLocation != null)
                    {
                        tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
                        canDo = false;
                        break;
                    }
                    else if (!location.CanUnitMoveInto())
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_NON_ENTERABLE_LOC;
                        canDo = false;
                        break;
                    }
                    dashTargetLocation = location;
                }
            }

            // Both roles must be filled. Selecting only one Location, or none, fails here.
            if (roadLocation == null || dashTargetLocation == null)
            {
                tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
                canDo = false;
            }
        }

        if (canDo)
        {
            // players select two Locations one of them must be ADJACENT
            if (!roadLocation.IsADJACENT(dashTargetLocation) || originLocation.hex.DistanceFrom(dashTargetLocation.hex) != 2)
            {
                tooltip = Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT;
                canDo = false;
            }
        }

        if (canDo)
        {
            // Any unconcealed defender unit on the road Location blocks the dash. Concealed
            // defender units only set the flags that Command_Dash uses to decide what happens on
            // entry.
            defenderUnits = roadLocation.GetUnits(ww2t.scenario.defender);

            locationContainsConcealedUnit = false;
            locationContainsDummyStack = true;

            foreach (Unit u in defenderUnits)
            {
                if (u.IsConcealed())
                {
                    locationContainsConcealedUnit = true;

                    if (!u.Is(typeof(Dummy)))
                        locationContainsDummyStack = false;
                }
                else
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
                    canDo = false;
                    break;
                }
            }

        }

        if (canDo)
        {
            // At the target Location, concealed defender units are allowed, but any unconcealed
            // one blocks the dash.
            defenderUnits = dashTargetLocation.GetUnits(ww2t.scenario.defender);

            foreach (Unit u in defenderUnits)
            {
                if (!u.IsConcealed())
                {
                    tooltip = Tooltip.TOOLTIP_DASH_ENEMY_UNITS_IN_LOCATION;
                    canDo = false;
                    break;
                }
            }
        }

        if (canDo)
        {
            //If old units are moving with new units tell NOT to Execute.
            movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);

            if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                canDo = false;
            }
            else
            {
                // A dash cannot start while an earlier bypass or dash stack is still unfinished.
                // The bypass check runs first, so its tooltip wins when both apply.
                MovingStack stack = ww2t.scenario.GetLastUnfinishedBypassStack();
                if (stack != null)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                    canDo = false;
                }
                else
                {
                    stack = ww2t.scenario.GetLastUnfinishedDashStack();
                    if (stack != null)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                        canDo = false;
                    }
                }
            }
        }

        if (canDo)
        {
            // Both simulations are reset once before the loop and not per unit, so each unit's
            // simulated addition is made on top of the units simulated before it.
            StackingLimit road = roadLocation.GetStackingLimit(actor);
            road.ResetSimulation();
            StackingLimit target = dashTargetLocation.GetStackingLimit(actor);
            target.ResetSimulation();

            foreach (Unit u in movingUnits)
            {
                // due to untried pinned we need to include the MF for road and target
                float untriedPinned = road.SimulateAddCounter(u);
                float adjacentCost = target.SimulateAddCounter(u);
                // Cost is the terrain MF for origin to road plus road to target, plus what the two
                // stacking simulations return. For example, if the terrain costs are 1 and 1 and
                // the simulations return 0 and 1, the cost is 3, so a unit with 2 MF including
                // would-be bonuses fails.
                mfCost = ww2t.terrainChart.GetMF(u.location, roadLocation, u)
                    + ww2t.terrainChart.GetMF(roadLocation, dashTargetLocation, u)
                    + untriedPinned
                    + adjacentCost;


                if (u.GetMFWithWouldBeBonuses() < mfCost)
                {
                    tooltip = Tooltip.TOOLTIP_DASH_NOT_ENOUGH_MF + " MF required: " + mfCost;
                    canDo = false;
                    break;
                }
            }
        }

        return canDo;
    }

    public bool Command_Dash(string actor)
    {
        bool canDo = Test(actor);

        if (canDo)
        {
            // The field is reused from here on to hold the highest MF actually spent by any unit,
            // which is reported to stack.Dash and to the expenditure event.
            mfCost = 0;
            float extraMF = 0;
            MovingStack stack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
            bool isEnemyOccupiedLocation = false;
            bool isDummyStackRemoved = false;
            bool isForcedBackByEnemyOccupiedLocation = false;
            Location moveToLocation = roadLocation;
            // Concealed defenders on the road Location lead to one of three outcomes. If the
            // moving stack is itself a Dummy stack, it enters an enemy-occupied Location. If the
            // defenders are all Dummies, they are removed. Otherwise the stack is forced back to
            // its origin.
            if (locationContainsConcealedUnit)
            {
                if (stack.IsDummyStack())
                {
                    isEnemyOccupiedLocation = true;
                }
                else if (locationContainsDummyStack)
                {
                    isDummyStackRemoved = true;
                }
                else
                {
                    isForcedBackByEnemyOccupiedLocation = true;
                    moveToLocation = originLocation;
                }
            }
            foreach (Unit u in stack.GetUnits())
            {
                // due to untried pinned we need to include the MF for the road
                float extraMFForRoad = roadLocation.SimulateStackingLimitAddCounter(actor, u);
                extraMF = ww2t.terrainChart.GetMF(u.location, moveToLocation, u) + extraMFForRoad;
                if (isForcedBackByEnemyOccupiedLocation)
                {
                    // A forced-back unit is charged its MF into the road Location as well, and at
                    // least its full MF including would-be bonuses because of the Mathf.Max.
                    extraMF += ww2t.terrainChart.GetMF(u.location, roadLocation, u);
                    extraMF = Mathf.Max(extraMF, u.GetMFWithWouldBeBonuses());
                }
                u.Move(extraMF, moveToLocation);
                // Units of a Dummy stack that enter an enemy-occupied Location lose concealment.
                if (isEnemyOccupiedLocation)
                    u.Unconceal();
                mfCost = Mathf.Max(extraMF, mfCost);
            }
            stack.Dash(originLocation, moveToLocation, dashTargetLocation, mfCost);
            stack.SyncUnits(stack.GetUnits());

            // Entering an enemy-occupied Location only shows its event. The concealment checks and
            // fire events in the other branch are not raised for it.
            if (isEnemyOccupiedLocation)
            {
                MovementRule.ShowEnteredEnemyOccupiedLocationEvent(ww2t, actor, originLocation, moveToLocation);
            }
            else
            {
                if (isDummyStackRemoved)
                {
                    // Defender units on the road Location are unconcealed before the removal event
                    // is shown for that Location.
                    foreach (Unit u in roadLocation.GetUnits(ww2t.scenario.defender))
                        u.Unconceal();
                    MovementRule.ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, moveToLocation);
                }
                else if (isForcedBackByEnemyOccupiedLocation)
                {
                    MovementRule.ShowForcedBackEvent(ww2t, actor, moveToLocation, stack.GetUnits());
                }

                // Moving units may lose concealment if they are seen by good order enemy ground
                // units, and the other side is asked to reveal what it saw. The stack is synced
                // again afterwards.
                ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(stack.GetUnits(), true, false, false);
                concealmentCheck.RequestRevealEvent(stack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
                stack.SyncUnits(stack.GetUnits());
                // Residual and fire lane residual firepower at the Location the stack ended in are
                // queued as non-blocking events.
                ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, moveToLocation));
                ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, moveToLocation));
                WW2TAcquireMovingTargetEvent.TestAndRaiseEvent(ww2t, stack, ww2t.scenario.defender, ww2t.scenario.attacker, false);
                // The MF expenditure event is queued as blocking and carries the highest MF spent
                // by any unit.
                ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Street Dash", originLocation, moveToLocation, mfCost));
            }

            ww2t.inspection.Refresh();
            // Locations are deselected so that the road and target selections are not reused by a
            // later action.
            ww2t.selection.DeselectAllLocations(actor);
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }

        return canDo;
    }
    public bool Command_AskCanDash(string actor, string item)
    {
        // Always returns true; it only shows the tooltip that the last Test left for the given
        // item.
        ShowTooltip(actor, item);
        return true;
    }
}
