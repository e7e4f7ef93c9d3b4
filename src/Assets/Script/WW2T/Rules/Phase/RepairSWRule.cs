/*
 * Handles an attempt to repair a malfunctioned support weapon held by an infantry unit. Test
 * validates the selection and stores the repairing infantry, the weapon and the infantry's earlier
 * attempt count in fields. Command_RepairSW reads those fields after rerunning Test, so they only
 * describe the current selection right after a passing Test. Every attempt, whatever its outcome,
 * is recorded in the scenario's infantrySWRepairAttempts list as an infantry/weapon id pair. Later
 * Tests count those pairs to refuse a repeat on the same weapon, or one attempt too many for the
 * unit.
 */
using System.Collections.Generic;
public class RepairSWRule : AbstractPhaseRule
{
    private Infantry repairingInfantry;
    private Weapon repairedWeapon;
    private int repairAttempts;

    public RepairSWRule(Phase phase_) : base(phase_)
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
            vM.Display("EnableButton", new object[] { "Repair\nSupport Weapon" });
            tooltip = "Repair SW with dr <= Repair Number";
        }
        else
            vM.Display("DisableButton", new object[] { "Repair\nSupport Weapon" });
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
            canDo = false;
        }
        if (canDo)
        {
            List<PlayerCounter> pcs = ww2t.selection.GetPlayerCounters(actor, actor);
            repairingInfantry = null;
            repairedWeapon = null;
            // Reset before each scan so values from an earlier Test are not reused.
            repairAttempts = 0;
            foreach (PlayerCounter pc in pcs)
            {
                if (pc.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                    break;
                }
                else if (pc.Is(typeof(Infantry)))
                {
                    // Only one infantry may be selected. Counters that are not Infantry pass
                    // through this loop with no check other than the offboard one.
                    if (repairingInfantry != null)
                    {
                        tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
                        canDo = false;
                        break;
                    }
                    repairingInfantry = (Infantry)pc;
                    if (repairingInfantry.weapons.Count == 0)
                    {
                        tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
                        canDo = false;
                        break;
                    }
                    // Only the first of the infantry's weapons that is also selected is
                    // considered, and it must be malfunctioned. The inner break leaves canDo
                    // false, so the check below stops the outer loop too.
                    foreach (Weapon sw in repairingInfantry.weapons)
                        if (ww2t.selection.IsPlayerCounterSelected(actor, sw))
                        {
                            if (!sw.isMalfunctioned)
                            {
                                tooltip = Tooltip.TOOLTIP_REPAIR_WEAPON_SELECT_MALFUNCTIONED_SW;
                                canDo = false;
                                break;
                            }
                            repairedWeapon = sw;
                            break;
                        }
                    if (!canDo)
                        break;
                    if (repairedWeapon == null)
                    {
                        tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
                        canDo = false;
                        break;
                    }
                }
            }
        }
        if (canDo)
        {
            // Covers a selection in which no infantry was found, since the loop only fails on
            // problems with an infantry it meets.
            if (repairingInfantry == null || repairedWeapon == null)
            {
                tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
                canDo = false;
            }
        }
        if (canDo)
        {
            // Counts every recorded attempt by this infantry on any weapon. A pair that also
            // matches this weapon means this unit has already tried it.
            foreach (KeyPair keyPair in ww2t.scenario.infantrySWRepairAttempts)
                if (keyPair.x == repairingInfantry.id)
                {
                    repairAttempts++;
                    if (keyPair.y == repairedWeapon.id)
                    {
                        tooltip = Tooltip.TOOLTIP_REPAIR_WEAPON_ALREADY_TRIED;
                        canDo = false;
                        break;
                    }
                }
        }
        if (canDo)
        {
            bool isRepairAttemptPossible = false;
            // isRepairAttemptPossible set to true here means the limit is reached, and it blocks
            // the repair. A Squad is refused after two recorded attempts, and a HalfSquad, Crew or
            // SMC after one. Other infantry types get no limit from this check. For example, a
            // Squad with one earlier attempt on a different weapon still passes.
            if (repairingInfantry.Is(typeof(Squad)))
            {
                if (repairAttempts >= 2)
                    isRepairAttemptPossible = true;
            }
            else if (repairingInfantry.Is(typeof(HalfSquad)) || repairingInfantry.Is(typeof(Crew)) || repairingInfantry.Is(typeof(SMC)))
            {
                if (repairAttempts >= 1)
                    isRepairAttemptPossible = true;
            }
            if (isRepairAttemptPossible)
            {
                tooltip = Tooltip.TOOLTIP_REPAIR_WEAPON_TOO_MANY_REPAIR_ATTEMPTS;
                canDo = false;
            }
        }
        return canDo;
    }

    public bool Command_RepairSW(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            ViewEvent ev = new ViewEvent(repairedWeapon.location);
            // new line
            ev.AddLine();
            // repair weapon
            ev.AddValue("Repair Weapon", UnityEngine.Color.black);
            ev.AddValue(ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);
            ev.AddLine();
            // With repair number 2, a roll of 1 or 2 repairs the weapon, 6 destroys it, and 3 to 5
            // only fails. Because success is tested first, a weapon with repair number 6 is
            // repaired even on a 6.
            DiceRoll dr = ww2t.dice.Roll(1, 1, 6);
            int sum = dr.sum;
            ev.AddValue("Weapon #" + repairedWeapon.id + "  dr " + sum, UnityEngine.Color.black);
            if (sum <= repairedWeapon.repairNumber)
            {
                repairedWeapon.Repair();
                ev.AddValue("Succeeded");
            }
            else if (sum == 6)
            {
                repairingInfantry.Report(new object[] { ReportEvent.WEAPON_REPAIR_FAILED_AND_DESTROYED_ID, repairedWeapon.id, sum });
                repairedWeapon.Destroy();
                ev.AddValue("Destroyed");
            }
            else
            {
                repairingInfantry.Report(new object[] { ReportEvent.WEAPON_REPAIR_FAILED_ID, repairedWeapon.id, sum });
                ev.AddValue("Failed");
            }
            ww2t.game.vM.Display("ShowEvent", new object[] { ev });
            // remember repairing
            ww2t.scenario.infantrySWRepairAttempts.Add(new KeyPair(repairingInfantry.id, repairedWeapon.id));
            phase.Test_UI(ww2t.guiActor);
        }
        else
            vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        return canDo;
    }

    public bool Command_AskCanRepairSW(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
