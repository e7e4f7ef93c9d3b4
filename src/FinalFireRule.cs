/*
 * Checks and launches the defender's Final Fire attack from the current selection. Test is more
 * than a check: it builds the fireAttack and fireGroup fields from the selected locations, support
 * weapons, guns and defender units, and it stops at the first failure with the reason in tooltip.
 * Test_UI and Command_FinalFire both call Test first and then read those fields, so they act on
 * the group just built. Command_FinalFire queues a fire attack event for small arms, or a to-hit
 * event otherwise, along with covered arc events, and then retests the phase UI.
 */
using System.Collections.Generic;

public class FinalFireRule : AbstractPhaseRule
{
    /// <summary>
    /// Set by Test once the targets are resolved, and read by Test_UI for the tooltip and by
    /// Command_FinalFire.
    /// </summary>
    private FireAttack fireAttack;
    /// <summary>
    /// Rebuilt on each passing Test and collects the weapons and units that will fire together.
    /// </summary>
    private FireGroup fireGroup;
    
    public FinalFireRule(Phase phase_) : base(phase_)
    {
        priority = 140;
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
            vM.Display("EnableButton", new object[] { "Final Fire" });
            // fireAttack is read only on a true result, because Test builds it only on its passing
            // path.
            tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Final Fire" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        // Only the defender may Final Fire; every later check runs only while canDo still holds.
        if (actor != ww2t.scenario.defender)
        {
            tooltip = Tooltip.TOOLTIP_FINAL_FIRE_PLAYER;
            canDo = false;
        }
        if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_FINAL_FIRE_ATTACKING_UNITS_AND_UNITS_TO_ATTACK;
            canDo = false;
        }
        if (canDo)
        {
            fireAttack = new FireAttack(ww2t, FireAttackType.FinalFire);
            // Resolves the attacked units and locations from the actor's selected locations. It
            // can fail on its own, reporting through the ref arguments.
            fireAttack.SetupAttackedUnitsAndLocations(actor, ww2t.selection.GetLocations(actor), ref canDo, ref tooltip);
        }
        if (canDo)
        {
            fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
            // Support weapons are checked one by one in this order. The first check that fails
            // sets the reason and stops the loop.
            List<SupportWeapon> playerSWs = ww2t.selection.GetSupportWeapons(actor, actor);
            foreach (SupportWeapon sw in playerSWs)
            {
                if (!sw.isPossessed)
                {
                    tooltip = Tooltip.TOOLTIP_ADVANCE_SW_UNPOSSESSED;
                    canDo = false;
                    break;
                }
                if (sw.hasFinalFired)
                {
                    tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
                    canDo = false;
                    break;
                }
                if (sw.isMalfunctioned)
                {
                    tooltip = Tooltip.TOOLTIP_FINAL_FIRE_SW_MALFUNCTIONED;
                    canDo = false;
                    break;
                }
                // This judges the infantry holding the weapon, not the weapon itself.
                if (!InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip))
                {
                    canDo = false;
                    break;
                }
                if (sw.Is(typeof(DemolitionCharge)))
                {
                    tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
                    canDo = false;
                    break;
                }
                // AddSupportWeapon can also reject the weapon, and it reports that through canDo
                // and tooltip.
                fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
                if (!canDo)
                {
                    break;
                }
            }
            if (canDo)
            {
                List<Gun> playerGuns = ww2t.selection.GetGuns(actor, actor);
                foreach (Gun gun in playerGuns)
                {
                    if (!gun.isPossessed)
                    {
                        tooltip = Tooltip.TOOLTIP_WEAPON_UNPOSSESSED;
                        canDo = false;
                        break;
                    }
                    // A gun that has changed its covered arc skips the intensive fire, malfunction
                    // and crew checks in the else branch.
                    if (gun.hasChangedCA)
                    {
                        tooltip = Tooltip.TOOLTIP_GUN_HAS_CHANGED_CA;
                        canDo = false;
                    }
                    else
                    {
                        if (gun.hasIntensiveFired)
                        {
                            tooltip = Tooltip.TOOLTIP_GUN_HAS_INTENSIVE_FIRED;
                            canDo = false;
                            break;
                        }
                        if (gun.isMalfunctioned)
                        {
                            tooltip = Tooltip.TOOLTIP_WEAPON_MALFUNCTIONED;
                            canDo = false;
                            break;
                        }
                        if (!PrepFireRule.InfantryIsCapableOfFiringGun(gun.isPossessedByInfantry, ref tooltip))
                        {
                            canDo = false;
                            break;
                        }
                    }
                    // An area target must cover every location of the first selected location's
                    // hex. For example, if that hex holds three locations, the attack must target
                    // all three.
                    if (gun.wouldBeTargetType == Gun.TARGET_AREA)
                    {
                        if (fireAttack.target.fireAttackTargetLocations.Count != ww2t.selection.GetLocations(actor)[0].hex.locations.Count)
                        {
                            tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_AREA_LOCATIONS;
                            canDo = false;
                            break;
                        }
                    }
                    else
                    {
                        // Any other target type may take at most one target location.
                        if (fireAttack.target.fireAttackTargetLocations.Count > 1)
                        {
                            tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_LOCATIONS;
                            canDo = false;
                            break;
                        }
                        // Smoke needs three things: wind below heavy, a gun whose last ammo was
                        // none or smoke, and a target hex other than the gun's own hex.
                        if (gun.wouldBeAmmo == Gun.AMMO_SMOKE)
                        {
                            if (ww2t.scenario.ecConditions.windForce == WindForce.HeavyWinds)
                            {
                                tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_SMOKE_WIND;
                                canDo = false;
                                break;
                            }
                            if (gun.lastAmmoUsed != Gun.AMMO_NOT_USED && gun.lastAmmoUsed != Gun.AMMO_SMOKE)
                            {
                                tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_SMOKE_AMMO;
                                canDo = false;
                                break;
                            }
                            if (ww2t.selection.GetLocations(actor)[0].hex == gun.hex)
                            {
                                tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_SMOKE_HEX;
                                canDo = false;
                                break;
                            }
                        }
                    }

                    fireGroup.AddGun(gun, ref canDo, ref tooltip, fireAttack);
                    if (!canDo)
                    {
                        break;
                    }
                }
            }
            if (canDo)
            {
                // Only selected units of the defender side are added, and the actor was already
                // required to be the defender.
                List<Unit> defenderUnits = ww2t.selection.GetUnits(actor, ww2t.scenario.defender);
                foreach (Unit unit in defenderUnits)
                {
                    if (unit.Is(typeof(Infantry)))
                    {
                        Infantry infantry = (Infantry)unit;
                        if (!InfantryIsCapableOfFiring(infantry, ref tooltip))
                        {
                            canDo = false;
                            break;
                        }
                    }

                    fireGroup.AddUnit(unit, ref canDo, ref tooltip, fireAttack);
                    if (!canDo)
                    {
                        break;
                    }
                }
            }
            if (canDo)
            {
                // Passing every per-item check is not enough, because the group must hold at least
                // one entry in mmcs, sws or guns.
                if (fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0 && fireGroup.guns.Count == 0)
                {
                    tooltip = Tooltip.TOOLTIP_FINAL_FIRE_SELECT_DEFENDER_UNITS;
                    canDo = false;
                }
            }
        }
        if (canDo)
        {
            // Last, the attack checks itself against the assembled group.
            fireAttack.TestValidity(ref canDo, ref tooltip, fireGroup);
        }
        return canDo;
    }

    private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
    {
        bool result = true;
        // Leaders are exempt from the already-final-fired check, so a leader may join another
        // Final Fire.
        if (infantry.hasFinalFired && !infantry.Is(typeof(Leader)))
        {
            tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
            result = false;
        }
        else if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_FINAL_FIRE_ATTACKING_UNIT_NOT_IN_GOOD_ORDER;
            result = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            result = false;
        }
        else if (infantry.isTemporarilyImmobilized)
        {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
            result = false;
        }
        else if (infantry.Is(typeof(Dummy)))
        {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_DUMMY;
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Same checks as the unit test but without the final-fired and dummy checks, applied to the
    /// infantry that possesses a weapon.
    /// </summary>
    private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip)
    {
        bool result = true;
        if (!infantry.IsInGoodOrder())
        {
            tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
            result = false;
        }
        else if (infantry.IsOffboard())
        {
            tooltip = Tooltip.TOOLTIP_OFFBOARD;
            result = false;
        }
        else if (infantry.isTemporarilyImmobilized)
        {
            tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
            result = false;
        }
        return result;
    }
    
    public bool Command_FinalFire(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            // Small arms get a fire attack event, loaded by type name through the scenario player.
            // Any other weapon type gets a to-hit event instead.
            if (fireAttack.weaponType == FireAttackWeaponType.SmallArms)
            {
                ww2t.scenario.QueueEventFirst((WW2TFireAttackEvent)ww2t.scenarioPlayer.LoadClassDynamically(typeof(WW2TFireAttackEvent).ToString(), new object[] { WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName }));
                foreach (SupportWeapon sw in fireGroup.sws)
                {
                    // A support weapon gets a blocking event to set its covered arc toward the
                    // targets only if it has a covered arc, that arc is not fixed, and it sits in
                    // Wood or Building terrain.
                    if (sw.HasCoveredArc())
                    {
                        if (!sw.coveredArc.isFixed)
                        {
                            if (sw.location.terrain.Is(typeof(Wood)) || sw.location.terrain.Is(typeof(Building)))
                            {
                                ww2t.scenario.QueueEventFirst(new WW2TSetCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.defender, sw, fireAttack.target.fireAttackTargetLocations, SetCAEventCase.FireAttack));
                            }
                        }
                    }
                }
            }
            else
            {
                ww2t.scenario.QueueEventFirst(new WW2TToHitEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));
                // Each gun in the group gets a blocking covered arc event toward the target
                // locations.
                foreach (Gun gun in fireGroup.guns)
                {
                    ww2t.scenario.QueueEventFirst(new WW2TSetCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.actor, gun, fireAttack.target.fireAttackTargetLocations, SetCAEventCase.FireAttack));
                }
            }

            // Retests the phase buttons for the GUI actor after the events are queued.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }

    public bool Command_AskCanFinalFire(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
