/*
 * Test runs a chain of checks, each only while canDo is still true and each setting the tooltip
 * when it fails. The selection must hold own units from one location, exactly one target location
 * and some hexsides. The target must be the center of an adjacent wood or building hex with no
 * unconcealed defender. Each unit must be free to move and afford its mfCostWouldBe. The hexsides
 * must run around the hex from the origin side, and every unit must keep enough MF to leave. The
 * fields Test fills are then used by Command_Bypass, which reruns Test first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// movement phase.
/// Bypass a wood or building obstacle along up to 3 open ground hexsides of its hex.
/// The units stay in the hex outside of the obstacle (first non center location) and have to continue
/// their move into one of the hexes connecting to the last bypassed hexside.
/// Direction of bypass: 1 clockwise, -1 counter clockwise (as MovingStack and MapView read it).
/// </summary>
public class BypassRule : AbstractPhaseRule
{
    /// <summary>
    /// Largest mfCostWouldBe among the moving units; shown in the button tooltip, and recomputed in
    /// Command_Bypass over the stack's units.
    /// </summary>
    private float highestMFCost;
    private Location location;
    /// <summary>
    /// First non-center location of the obstacle hex, where the units end up.
    /// </summary>
    private Location bypassLocation;
    private Location originLocation;
    private List<Unit> movingUnits;
    private List<HexSide> hexSides;
    /// <summary>
    /// 1 or -1, taken from whichever turning direction first matched the selected hexsides.
    /// </summary>
    private int bypassDirection;
    private MovingStackQuery movingStackQuery;

    public BypassRule(Phase phase_)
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
            vM.Display("EnableButton", "Bypass");
            tooltip = "Bypass obstacle for MF cost " + highestMFCost;
        }
        else
        {
            vM.Display("DisableButton", "Bypass");
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
            canDo = false;
        }

        // Needs at least one own unit, exactly one location (the obstacle's center) and at least
        // one hexside.
        if (canDo && (ww2t.selection.GetUnits(actor, actor).Count == 0 || ww2t.selection.GetLocations(actor).Count != 1 || ww2t.selection.GetHexSides(actor).Count == 0))
        {
            tooltip = Tooltip.TOOLTIP_BYPASS_SELECT_STACK;
            canDo = false;
        }

        if (canDo)
        {
            location = ww2t.selection.GetLocations(actor)[0];
            if (location.type != Location.TYPE_CENTER)
            {
                tooltip = Tooltip.TOOLTIP_BYPASS_CENTER_LOC;
                canDo = false;
            }
            else if (!location.hex.IsWood() && !location.hex.IsBuilding())
            {
                tooltip = Tooltip.TOOLTIP_BYPASS_TERRAIN;
                canDo = false;
            }
        }

        if (canDo)
        {
            // Concealed defenders do not block the bypass; any unconcealed defender in the hex
            // does.
            foreach (Unit u in location.hex.GetUnits(ww2t.scenario.defender))
            {
                if (!u.IsConcealed())
                {
                    tooltip = Tooltip.TOOLTIP_BYPASS_ENEMY_UNITS_IN_LOCATION;
                    canDo = false;
                    break;
                }
            }
        }

        if (canDo)
        {
            movingUnits = new List<Unit>();
            highestMFCost = 0.0f;
            originLocation = null;
            foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
            {
                if (u.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
                    canDo = false;
                    break;
                }
                // The first unit fixes the origin, and every later unit must share it.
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
                // Depends only on originLocation, so it fails at the first unit if it fails at
                // all.
                if (!originLocation.hex.IsAdjacent(location.hex))
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_LOC_ADJACENT;
                    canDo = false;
                    break;
                }
                if (u.isAssaulting)
                {
                    tooltip = Tooltip.TOOLTIP_BYPASS_NO_ASSAULT;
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
                if (u.HasUsedWeapon())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
                    canDo = false;
                    break;
                }
                // Example: a cost of 3 against 4 MF with bonuses passes; a cost of 5 fails, with
                // "MF required: 5" appended to the tooltip.
                if (u.mfCostWouldBe > u.GetMFWithWouldBeBonuses())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF required: " + u.mfCostWouldBe;
                    canDo = false;
                    break;
                }
                highestMFCost = Mathf.Max(u.mfCostWouldBe, highestMFCost);
                movingUnits.Add(u);
            }
        }

        if (canDo)
        {
            // hexsides must follow each other around the obstacle, starting next to the hexside towards the origin hex
            int count = ww2t.selection.GetHexSides(actor).Count;
            // The candidate hexsides are counted by turns from this side, the one facing the
            // origin hex.
            Direction originDirection = Map.GetDirectionFromHexToHex(location.hex, originLocation.hex);
            hexSides = null;
            // Clockwise is tried before counter clockwise, and the first to match wins.
            foreach (int direction in new int[] { 1, -1 })
            {
                List<HexSide> path = new List<HexSide>();
                // With four or more hexsides selected, count <= 3 stops the loop at once, so path
                // stays empty and neither direction matches.
                for (int i = 1; i <= count && count <= 3; i++)
                {
                    // Step i takes the hexside i turns from the origin side, e.g. two selected and
                    // direction 1 means the hexsides at +1 and +2. A selected hexside outside this
                    // run, or one that is not open ground, leaves path shorter than count, so that
                    // direction fails.
                    HexSide hs = location.hex.GetHexSideByDirection(Map.TurnDirectionBy(originDirection, i * direction));
                    if (ww2t.selection.GetHexSides(actor).Contains(hs) && hs.terrain.Is(typeof(OpenGround)))
                    {
                        path.Add(hs);
                    }
                }
                if (path.Count == count)
                {
                    hexSides = path;
                    bypassDirection = direction;
                    break;
                }
            }
            if (hexSides == null)
            {
                tooltip = Tooltip.TOOLTIP_BYPASS_HEXSIDES;
                canDo = false;
            }
        }

        if (canDo)
        {
            bypassLocation = location.hex.GetFirstNonCenterLocation();
            // The last entry of hexSides is the one furthest round from the origin, because the
            // path was built outward.
            List<Hex> enterableHexes = GetEnterableHexesFromBypass(ww2t, location.hex, hexSides[hexSides.Count - 1].direction, bypassDirection);
            foreach (Unit u in movingUnits)
            {
                bool canEnter = false;
                foreach (Hex h in enterableHexes)
                {
                    // Example: 6 MF with bonuses and a bypass cost of 4 leaves 2, enough if the
                    // terrain chart asks 2 or less from the bypass location into that hex.
                    if (u.GetMFWithWouldBeBonuses() - u.mfCostWouldBe >= ww2t.terrainChart.GetMF(bypassLocation, h.GetLocation(), u))
                    {
                        canEnter = true;
                        break;
                    }
                }
                if (!canEnter)
                {
                    tooltip = Tooltip.TOOLTIP_BYPASS_MF_AFTER;
                    canDo = false;
                    break;
                }
            }
        }

        if (canDo)
        {
            movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
            // A stack mixing new and old units is refused unless hasSpentNonMovementMFOnly holds.
            if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                canDo = false;
            }
            else if (ww2t.scenario.GetLastUnfinishedBypassStack() != null)
            {
                // Reached when an earlier bypass stack is still unfinished; an unfinished dash
                // stack blocks in the same way below.
                tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                canDo = false;
            }
            else if (ww2t.scenario.GetLastUnfinishedDashStack() != null)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                canDo = false;
            }
        }

        return canDo;
    }

    /// <summary>
    /// The hexes sharing the end vertex of the last bypassed hexside (besides the bypassed hex itself)
    /// </summary>
    public static List<Hex> GetEnterableHexesFromBypass(WW2T ww2t, Hex hex, Direction lastBypassedHexSideDirection, int bypassDirection)
    {
        // Up to two hexes: the neighbour across the last bypassed hexside and the neighbour one
        // turn further in the bypass direction. Off-map neighbours come back null and are skipped,
        // so the list can be empty.
        List<Hex> hexes = new List<Hex>();
        Hex h = ww2t.map.GetHexInDirectionOfHex(hex, lastBypassedHexSideDirection);
        if (h != null)
        {
            hexes.Add(h);
        }
        h = ww2t.map.GetHexInDirectionOfHex(hex, Map.TurnDirectionBy(lastBypassedHexSideDirection, bypassDirection));
        if (h != null)
        {
            hexes.Add(h);
        }
        return hexes;
    }

    public bool Command_Bypass(string actor)
    {
        bool canDo = Test(actor);

        if (canDo)
        {
            // The stack comes from the query made in Test.
            MovingStack stack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
            // Recomputed over the stack's units as they move, and used for both the stack's Bypass
            // record and the MF expenditure event.
            highestMFCost = 0.0f;
            foreach (Unit u in stack.GetUnits())
            {
                float mfCost = u.mfCostWouldBe;
                // Each unit pays its own cost, while the stack is given the highest.
                u.Move(mfCost, bypassLocation);
                u.Refresh();
                highestMFCost = Mathf.Max(mfCost, highestMFCost);
            }
            stack.Bypass(bypassLocation, hexSides, bypassDirection, highestMFCost);
            // Synced once after moving and again after the concealment checks.
            stack.SyncUnits(stack.GetUnits());

            ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(stack, true, false);
            concealmentCheck.RequestRevealEvent(stack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
            stack.SyncUnits(stack.GetUnits());

            // residual firepower of bypassing units is placed in the obstacle's (center) location
            ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, location));
            ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, location));
            WW2TAcquireMovingTargetEvent.TestAndRaiseEvent(ww2t, stack, ww2t.scenario.defender, ww2t.scenario.attacker, false);
            // A blocking event reporting the MF spent from the origin to the bypass location, at
            // the highest cost.
            ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Bypass", originLocation, bypassLocation, highestMFCost));

            ww2t.inspection.Refresh();
            // Only the location selection is cleared here.
            ww2t.selection.DeselectAllLocations(actor);
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }

        return canDo;
    }

    public bool Command_AskCanBypass(string actor, string item)
    {
        // Answers a hover query by showing the tooltip; returns true whatever Test would decide.
        ShowTooltip(actor, item);
        return true;
    }
}
