/*
 * Lets the attacking side dig or extend a foxhole. Test checks the selection, the terrain and any
 * existing foxhole, and stores the MMC, optional leader, location, foxhole and DRM in fields that
 * the command reads, so Command_DigFoxhole re-runs Test first. Test_UI uses the same result for
 * the button and puts the total DRM into the tooltip. A successful roll creates or enlarges the
 * foxhole and entrenches the units, a failed one raises the MMC's labor status, and either way the
 * units count as having prep fired.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prep Fire Phase, attacker only: a squad, half squad or crew (optionally assisted by 1 leader) digs a foxhole
/// or extends the foxhole of its location in lieu of firing. dr + DRM &lt; 6 succeeds and the units become entrenched,
/// a failed attempt increases the entrenchment labor status (-1 DRM, max -2) for the next attempt.
/// </summary>
public class DigFoxholeRule : AbstractPhaseRule
{
    /// <summary>
    /// Filled by Test and valid only after it returned true; foxhole stays null when a new foxhole
    /// is to be dug.
    /// </summary>
    private MMC mmc;
    private Leader leader;
    private Location location;
    private Foxhole foxhole;
    private DRM drm;

    public DigFoxholeRule(Phase phase_)
        : base(phase_)
    {
        priority = 160;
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
            vM.Display("EnableButton", "Dig Foxhole");
            // drm and mmc are always set when Test returned true, so they are read only on this
            // success path.
            tooltip = "Dig Foxhole with dr < 6 with DRM " + (drm.result + mmc.laborEntrenchment) + " instead of firing";
        }
        else
        {
            vM.Display("DisableButton", "Dig Foxhole");
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_PLAYER;
            canDo = false;
        }

        if (canDo)
        {
            mmc = null;
            leader = null;
            // A fresh DRM per test, so modifiers from earlier selections do not accumulate.
            drm = new DRM();
            foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
            {
                // Only the first leader and the first squad, half squad or crew are taken; a
                // second leader or MMC, or any other unit, falls through to the final else and
                // fails the test.
                if (u.Is(typeof(Leader)) && leader == null)
                {
                    leader = (Leader)u;
                    drm.AddModifier(DRModifier.LEADERSHIP(leader.GetLeadershipDRM()));
                }
                else if ((u.Is(typeof(Squad)) || u.Is(typeof(HalfSquad)) || u.Is(typeof(Crew))) && mmc == null)
                {
                    mmc = (MMC)u;
                    if (mmc.isExhausted)
                    {
                        drm.AddModifier(DRModifier.CX());
                    }
                    if (mmc.guns.Count > 0)
                    {
                        tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_GUN;
                        canDo = false;
                        break;
                    }
                }
                else
                {
                    tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_SELECT;
                    canDo = false;
                    break;
                }

                // These checks run for each accepted unit, leader included.
                if (u.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                    break;
                }
                if (!u.IsInGoodOrder() || u.isPinned)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_GOOD_ORDER;
                    canDo = false;
                    break;
                }
                if (u.hasPrepFired || u.HasUsedWeapon())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                    canDo = false;
                    break;
                }
            }
        }

        // An MMC is required, and a leader may assist only from the same location.
        if (canDo && (mmc == null || (leader != null && leader.location != mmc.location)))
        {
            tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_SELECT;
            canDo = false;
        }

        if (canDo)
        {
            location = mmc.location;
            Terrain2D terrain = location.terrain;
            if (terrain.Is(typeof(Bridge)) || terrain.Is(typeof(Building)) || terrain.Is(typeof(Gully)) || location.HasRubble()
                || (terrain.Is(typeof(Road)) && ((Road)terrain).type == Road.TYPE_PAVED))
            {
                tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_TERRAIN;
                canDo = false;
            }
        }

        if (canDo)
        {
            // Reset each test; if it stays null, the command digs a new foxhole instead of
            // extending one.
            foxhole = null;
            if (location.HasEntrenchment())
            {
                if (location.GetEntrenchment().Is(typeof(Trench)))
                {
                    tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_TRENCH;
                    canDo = false;
                }
                else
                {
                    foxhole = (Foxhole)location.GetEntrenchment();
                    // Occupancy after the dig: the units already counted in the foxhole plus each
                    // selected unit not yet entrenched.
                    float occupancy = foxhole.GetOccupancy(actor);
                    foreach (Unit u in new Unit[] { mmc, leader })
                    {
                        if (u != null && !u.isEntrenched)
                        {
                            occupancy += StackingLimit.DetermineStackingLimitUnitSize(u);
                        }
                    }
                    // A 3S foxhole cannot grow; otherwise the occupancy must fit the next size, 2S
                    // for a 1S foxhole and 3S for any other.
                    if (foxhole.capacity.Equals(Entrenchment.CAPACITY_3S))
                    {
                        tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_EXTEND;
                        canDo = false;
                    }
                    else if (occupancy > (foxhole.capacity.Equals(Entrenchment.CAPACITY_1S) ? Entrenchment.CAPACITY_2S : Entrenchment.CAPACITY_3S))
                    {
                        tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_EXTEND_2;
                        canDo = false;
                    }
                }
            }
        }

        return canDo;
    }

    public bool Command_DigFoxhole(string actor)
    {
        bool canDo = Test(actor);

        if (canDo)
        {
            List<Unit> units = new List<Unit>();
            units.Add(mmc);
            if (leader != null)
            {
                units.Add(leader);
            }

            ViewEvent viewEvent = new ViewEvent(location);
            viewEvent.AddLine();
            viewEvent.AddValue(foxhole == null ? "Dig Foxhole" : "Extend Foxhole", Color.black);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);

            int roll = ww2t.dice.Roll(1, 1, 6).sum;
            // Labor status adds to the leadership and CX modifiers; for example, with drm.result
            // -1 and laborEntrenchment -1, a dr of 6 gives 4, which is below 6 and succeeds.
            float totalDRM = drm.result + mmc.laborEntrenchment;
            float total = roll + totalDRM;
            viewEvent.AddLine();
            // The sign is printed separately and the magnitude with Mathf.Abs, so a DRM of -2 on a
            // dr of 6 shows as "dr 6 -2 DRM = 4".
            viewEvent.AddValue(mmc.GetType().ToString() + " #" + mmc.id + "  dr " + roll + (totalDRM < 0 ? " -" : " +") + Mathf.Abs(totalDRM) + " DRM = " + total, Color.black);
            viewEvent.AddLine();
            if (total < 6)
            {
                if (foxhole == null)
                {
                    ww2t.scenario.AddCounter(new Foxhole(location.id));
                }
                else
                {
                    foxhole.IncreaseCapacity();
                    foxhole.Refresh();
                }
                location.hex.Refresh();
                // Labor status resets after a success, and only units not yet entrenched are
                // entrenched, so an extension leaves already entrenched occupants untouched.
                mmc.laborEntrenchment = 0;
                foreach (Unit u in units)
                {
                    if (!u.isEntrenched)
                    {
                        u.Entrench();
                    }
                }
                viewEvent.AddValue("Success, units entrenched", Color.red);
            }
            else
            {
                // The labor from a failed attempt carries over to the next attempt's DRM through
                // laborEntrenchment.
                mmc.IncreaseEntrenchmentLabor();
                viewEvent.AddValue("Failed, but labor status increased", Color.red);
            }
            ww2t.game.vM.Display("ShowEvent", viewEvent);

            // Every unit is marked prep fired on success or failure, and the hasPrepFired check in
            // Test then blocks another attempt by these units.
            foreach (Unit u in units)
            {
                u.PrepFire();
                u.Refresh();
            }

            // Re-tests the phase's UI for the GUI actor so the buttons reflect the changed units.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }

        return canDo;
    }

    public bool Command_AskCanDigFoxhole(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
