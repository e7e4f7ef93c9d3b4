/*
 * Performs a search by the attacker's moving stack in its own location. Test validates every
 * selected unit and requires them all to share one location. It builds the search drm from the
 * stack's makeup, exhaustion and best leader, checks the moving stack state, and stores units,
 * origin and drm in fields. Command_Search spends one MF for each unit in place and marks them TI.
 * It then rolls, turns the modified roll into an onFire value, and queues residual firepower, fire
 * lane, search and MF expenditure events in that order.
 */
using System.Collections.Generic;

public class SearchRule : AbstractPhaseRule
{
    private List<Unit> movingUnits;
    private List<MMC> mmcs;
    private Leader leader;
    private float drm;
    private float leadershipDRM;
    private MovingStackQuery movingStackQuery;
    private Location originLocation;

    public SearchRule(Phase phase_) : base(phase_)
    {
        priority = 180;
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
            vM.Display("EnableButton", new object[] { "Search" });
            // drm is the value computed by the Test just run.
            tooltip = "Search for hidden Units, ends move, becomes TI, drm " + drm;
        }
        else
            vM.Display("DisableButton", new object[] { "Search" });
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_SEARCH_ACTOR;
            canDo =false;
        }
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_SEARCH_SELECT;
            canDo = false;
        }
        if (canDo)
        {
            // Reset so values from an earlier Test are not added to.
            drm = 0;
            leadershipDRM = 0;
            mmcs = new List<MMC>();
            originLocation = null;
            movingUnits = new List<Unit>();
            leader = null;
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                if (unit.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_OFFBOARD;
                    canDo = false;
                    break;
                }
                else if (unit.isPinned)
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_PINNED;
                    canDo = false;
                    break;
                }
                else if (!unit.IsInGoodOrder())
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_GOOD_ORDER;
                    canDo = false;
                    break;
                }
                else if (unit.hasMoveEnded || unit.GetMFWithWouldBeBonuses() < 1)
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_MF;
                    canDo = false;
                    break;
                }
                else if (unit.hasPrepFired || unit.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_FIRE;
                    canDo = false;
                    break;
                }
                else if (unit.isAssaulting)
                {
                    tooltip = Tooltip.TOOLTIP_SEARCH_ASSAULTING;
                    canDo = false;
                    break;
                }
                else if (unit.HasUsedWeapon())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
                    canDo = false;
                    break;
                }
                else if (unit.Is(typeof(Squad)))
                {
                    // An MMC's drm depends on whether an MMC came before it: a Squad gives -1 if
                    // first and -2 otherwise; a HalfSquad or Crew gives 0 if first and -1
                    // otherwise. For example, Squad, Squad, HalfSquad gives -1, -2, -1 = -4, while
                    // HalfSquad, Squad gives 0, -2 = -2.
                    if (mmcs.Count == 0)
                        drm--;
                    else
                        drm -= 2;
                    mmcs.Add((MMC)unit);
                }
                else if (unit.Is(typeof(HalfSquad)) || unit.Is(typeof(Crew)))
                {
                    if (mmcs.Count > 0)
                        drm--;
                    mmcs.Add((MMC)unit);
                } else if (unit.Is(typeof(Leader)))
                {
                    Leader unitAsLeader = (Leader)unit;
                    // Keeps the leader with the lowest leadership DRM, which is added once after
                    // the loop.
                    if (leader == null || unitAsLeader.GetLeadershipDRM() < leader.GetLeadershipDRM())
                        if (!unitAsLeader.isPinned)
                        {
                            leader = unitAsLeader;
                            leadershipDRM = leader.GetLeadershipDRM();
                        }
                }
                // Each exhausted unit, leader or not, adds +1.
                if (unit.isExhausted)
                    drm++;
                movingUnits.Add(unit);
                // The first unit fixes the origin, and any unit elsewhere fails the search.
                if (originLocation == null)
                    originLocation = unit.location;
                else if (originLocation != unit.location)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }
            }
            drm += leadershipDRM;
        }
        if (canDo)
        {
            movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
            // A stack that mixes units new to this move with units already moving is refused
            // unless MF were spent only on non-movement actions. An unfinished bypass or dash
            // stack also blocks the search.
            if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                canDo = false;
            }
            else
            {
                MovingStack lastUnfinishedBypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
                if (lastUnfinishedBypassStack != null)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                    canDo = false;
                }
                else
                {
                    MovingStack lastUnfinishedDashStack = ww2t.scenario.GetLastUnfinishedDashStack();
                    if (lastUnfinishedDashStack != null)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                        canDo = false;
                    }
                }
            }
        }
        return canDo;
    }

    public bool Command_Search(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            // Gets the moving stack that matches the query made in Test.
            MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
            foreach (Unit unit in movingStack.GetUnits())
            {
                unit.Move(1, originLocation);
                unit.TI();
                unit.Refresh();
            }
            DiceRoll dr = ww2t.dice.Roll(1, 1, 6);
            int sum = dr.sum;
            // onFire is 6 minus the result clamped to 0..6. A roll of 3 with drm -2 gives result 1
            // and onFire 5. A roll of 1 with drm -3 gives -2, clamped to 0, so onFire 6. Any
            // result of 6 or more gives 0. The cast truncates drm toward zero.
            int result = sum + (int)drm;
            int onFire = 6 - UnityEngine.Mathf.Max(UnityEngine.Mathf.Min(result, 6), 0);
            movingStack.Search(originLocation, 1);
            movingStack.SyncUnits(movingStack.GetUnits());
            ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
            // Concealment loss is checked for the searching units, and a reveal event is requested
            // for them toward the other side.
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, false, false);
            concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
            // Queued with QueueEvent, not at the front, in this order. The search event and the MF
            // expenditure event are blocking.
            ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, originLocation));
            ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, originLocation));
            ww2t.scenario.QueueEvent(new WW2TSearchEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, originLocation, onFire, sum, result, (int)drm));
            ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Search (MF spent)", originLocation, originLocation, 1));
            ww2t.inspection.Refresh();
            ww2t.selection.DeselectAllLocations(actor);
            phase.Test_UI(ww2t.guiActor);
        }
        else
            Log();
        return canDo;
    }

    public bool Command_AskCanSearch(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
