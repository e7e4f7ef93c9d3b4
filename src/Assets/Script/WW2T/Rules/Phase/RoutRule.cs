/*
 * Carries out the move of a unit that must or can rout, answering the WW2TMustOrCanRoutEvent given
 * at construction. Test accepts a selection of the routing unit plus any unbroken, unpinned
 * leaders in its location, and one destination. The destination must be adjacent (or the unit's
 * own location for a unit with crest status), enterable under the event's rules, affordable in MF
 * and on a valid path. A rowhouse bypass also needs a vertex in that hex. Command_Rout drops
 * weapons that broken infantry cannot carry, or queues their abandonment, and then queues a
 * WW2TRoutEvent with the values Test stored in fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
// 10.4
public class RoutRule : AbstractPhaseRule
{
    /// <summary>
    /// Holds the routing unit and its accompanying leaders as chosen by the last passing Test;
    /// Command_Rout reads it.
    /// </summary>
    public List<Unit> units;
    private float mfCost;
    private float terrainEntranceCost;
    private Location location;
    private WW2TMustOrCanRoutEvent mustRoutEvent;
    private bool isRowhouseBypass;
    private HexVertex rowhouseBypassVertex;

    public RoutRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 122;
        ww2tEvent = ww2tEvent_;
        mustRoutEvent = (WW2TMustOrCanRoutEvent)ww2tEvent;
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
            vM.Display("EnableButton", new object[] { "Rout" });
            tooltip = "Rout Unit";
        }
        else
            vM.Display("DisableButton", new object[] { "Rout" });
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo)
        {
            units = new List<Unit>();
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                // Each selected unit must be either the routing unit or an unbroken, unpinned
                // leader sharing its location. Any other unit fails the whole selection.
                if (unit == mustRoutEvent.routingUnit)
                {
                    if (unit.isPinned)
                    {
                        tooltip = Tooltip.TOOLTIP_ROUT_IS_PINNED;
                        canDo = false;
                        break;
                    }
                    units.Add(unit);
                }
                else if (unit.Is(typeof(Leader)))
                {
                    Leader leader = (Leader)unit;
                    if (!leader.isBroken && !leader.isPinned && leader.location == mustRoutEvent.routingUnit.location)
                        units.Add(leader);
                    else
                    {
                        tooltip = Tooltip.TOOLTIP_ROUT_SELECT_LEADER;
                        canDo = false;
                        break;
                    }
                } else
                {
                    tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT_MUST_ROUT;
                    canDo = false;
                    break;
                }
            }
        }
        // A selection of leaders alone is refused.
        if (canDo && !units.Contains(mustRoutEvent.routingUnit))
        {
            tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
            canDo = false;
        }
        if (canDo && mustRoutEvent.targetLocations.Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_ROUT_NO_ROUT_PATH;
            canDo = false;
        }
        if (canDo && ww2t.selection.GetLocations(actor).Count != 1)
        {
            tooltip = Tooltip.TOOLTIP_ROUT_SELECT_HEX;
            canDo = false;
        }
        if (canDo)
        {
            location = ww2t.selection.GetLocations(actor)[0];
            if (!mustRoutEvent.routingUnit.hasCrestStatus && !location.IsADJACENT(mustRoutEvent.routingUnit.location))
            {
                tooltip = Tooltip.TOOLTIP_ROUT_NOT_ADJACENT;
                canDo = false;
            }
            else if (mustRoutEvent.routingUnit.hasCrestStatus && location != mustRoutEvent.routingUnit.location)
            {
                tooltip = Tooltip.TOOLTIP_ROUT_NOT_ADJACENT;
                canDo = false;
            }
        }
        if (canDo)
        {
            isRowhouseBypass = false;
            // An adjacent rowhouse location turns the move into a rowhouse bypass, which then
            // needs a selected vertex in the destination hex.
            if (location.IsAdjacentRowhouseLocation(mustRoutEvent.routingUnit.location))
            {
                isRowhouseBypass = true;
                rowhouseBypassVertex = null;
            }
            if (!mustRoutEvent.CanEnterLocation(mustRoutEvent.routingUnit, location))
            {
                tooltip = Tooltip.TOOLTIP_ROUT_CLOSER_TO_ENEMY;
                canDo = false;
            }
        }
        if (canDo)
        {
            // The cost is the routing unit's would-be MF cost, not a value computed from the
            // chosen location. For example, a cost of 3 against 2 available MF (including would-be
            // bonuses) fails.
            mfCost = mustRoutEvent.routingUnit.mfCostWouldBe;
            if (mfCost > mustRoutEvent.routingUnit.GetMFWithWouldBeBonuses())
            {
                tooltip = Tooltip.TOOLTIP_ROUT_NOT_ENOUGH_MF;
                canDo = false;
            }
        }
        if (canDo)
        {
            if (!mustRoutEvent.IsOnePathValid(location,mfCost))
            {
                tooltip = Tooltip.TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH;
                canDo = false;
            }
        }
        if (canDo && isRowhouseBypass)
        {
            rowhouseBypassVertex = ww2t.selection.GetHexVertex(actor);
            if (rowhouseBypassVertex == null || rowhouseBypassVertex.hex != location.hex)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_ROWHOUSE_SELECT_VERTEX;
                canDo = false;
            }
        }
        return canDo;
    }   

    public bool Command_Rout(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            // abandon any SW required for movement
            // drop any gun for movement
            WW2TEvent afterAbandon = null;
            // Only broken infantry are checked. With a positive GetPPMFMalus, several support
            // weapons lead to a blocking abandonment event in which the player chooses, while a
            // single one is dropped at once. Every gun held by broken infantry is dropped.
            foreach (Unit unit in units)
                if (unit.Is(typeof(Infantry)) && unit.isBroken)
                {
                    Infantry infantry = (Infantry)unit;
                    if (infantry.GetPPMFMalus() > 0)
                    {
                        if (infantry.supportWeapons.Count > 1)
                        {
                            WW2TEvent event_ = new WW2TAbandonSWEvent(WW2TEvent.BLOCKING, actor, infantry);
                            // Only the first abandonment event queued is kept; the rout is queued
                            // after it.
                            if (afterAbandon == null)
                                afterAbandon = event_;
                            ww2t.scenario.QueueEventFirst(event_);
                        } 
                        else if (infantry.supportWeapons.Count == 1)
                        {
                            SupportWeapon infantrySW = infantry.supportWeapons[0];
                            infantrySW.DropFromInfantry();
                            vM.Log("Infantry #" + infantry.id + " abandones SW # " + infantrySW.id + " due to lack of IPC");
                        }
                    }
                    if (infantry.guns.Count > 0)
                        foreach (Gun gun in infantry.guns.ToArray())
                            gun.DropFromInfantry();
                }
            // Queuing behind the abandonment event makes the rout wait for the abandonment choice.
            // Without one, the rout goes to the front of the queue. Either way it moves from the
            // routing unit's current location to the chosen one.
            if (afterAbandon != null)
                ww2t.scenario.QueueEventAfter(new WW2TRoutEvent(WW2TEvent.NON_BLOCKING, actor, mustRoutEvent.routingUnit.location, location, units, mfCost, false,rowhouseBypassVertex), afterAbandon);
            else
                ww2t.scenario.QueueEventFirst(new WW2TRoutEvent(WW2TEvent.NON_BLOCKING, actor, mustRoutEvent.routingUnit.location, location, units, mfCost, false, rowhouseBypassVertex));
            phase.Test_UI(ww2t.guiActor);
        }
        else
            Log();
        return canDo;
    }

    public bool Command_AskCanRout(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
