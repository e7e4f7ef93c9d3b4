/*
 * Decides whether the attacking player's current selection can make a Prep Fire attack and, if so,
 * queues the events that resolve it. Test runs a chain of checks, each skipped once an earlier one
 * has failed, and the first failure leaves a tooltip explaining why. Along the way it builds the
 * FireAttack (the targets) and the FireGroup (the firers) and keeps both in fields. Test_UI and
 * Command_PrepFire both call Test first, so what they display or launch comes from the latest
 * Test. The three infantry checks report their failures through the same ref tooltip.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows how to atomically fire prep
/// </summary>
public class PrepFireRule : AbstractPhaseRule
{
    /// <summary>
    /// Built by Test from the selected locations. Test_UI reads it for the enabled tooltip, and
    /// Command_PrepFire reads its weapon type and target locations.
    /// </summary>
    private FireAttack fireAttack;
    /// <summary>
    /// Holds the support weapons, guns and units that Test accepted. A new group is created on each
    /// Test run that gets past the target checks.
    /// </summary>
    private FireGroup fireGroup;

    public PrepFireRule(Phase phase_) : base(phase_)
    {
        priority = 160;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    //*******START OF THE TESTERS*******
    public override bool Test_UI(string actor)
    {
        // Test must run first, because the enabled tooltip reads the fireAttack and fireGroup that
        // Test has just rebuilt.
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Prep Fire" });
            tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Prep Fire" });
        }
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Only the scenario's attacker may prep fire, so the defender is refused here.
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_PREP_FIRE_PLAYER;
            canDo = false;
        }

        //test selection of at least 1 unit
        if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
            canDo = false;
        }

        //test for at least 1 attackedUnit in 1 attackedLoc that can be attacked by PF
        if (canDo)
        {
            // SetupAttackedUnitsAndLocations can clear canDo and set the tooltip through its ref
            // arguments, which is why every later block checks canDo again.
            fireAttack = new FireAttack(ww2t, FireAttackType.PrepFire);
            fireAttack.SetupAttackedUnitsAndLocations(actor, ww2t.selection.GetLocations(actor), ref canDo, ref tooltip);
        }

        //test for all the attacking SHCs to see if they can take part to PF
        //the attack is invalid if at least one of the SHCs is part
        //test SWs first
        if (canDo)
        {
            fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
            List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons(actor, actor);
            // Each selected support weapon is checked in turn, and the loop stops at the first one
            // refused, leaving that weapon's reason as the tooltip. A weapon that passes is handed
            // to the group, which may still refuse it through canDo.
            foreach (SupportWeapon sw in sws)
            {

                if (!sw.isPossessed)
                {
                    tooltip = Tooltip.TOOLTIP_WEAPON_UNPOSSESSED;
                    canDo = false;
                    break;
                }

                if (sw.hasPrepFired)
                {
                    tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
                    canDo = false;
                    break;
                }

                if (sw.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
                    canDo = false;
                    break;
                }

                if (sw.isMalfunctioned)
                {
                    tooltip = Tooltip.TOOLTIP_WEAPON_MALFUNCTIONED;
                    canDo = false;
                    break;
                }

                // The infantry possessing the weapon must be in good order, on board and not
                // temporarily immobilized. The helper sets the tooltip itself.
                if (!InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip))
                {
                    canDo = false;
                    break;
                }
                // Demolition charges are refused for a fire attack even after every earlier check
                // has passed.
                if (sw.Is(typeof(DemolitionCharge)))
                {
                    tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
                    canDo = false;
                    break;
                }

                fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
                if (!canDo)
                {
                    break;
                }
            }
        }

        //test on modified gun rules
        if (canDo)
        {
            List<Gun> guns = ww2t.selection.GetGuns(actor, actor);
            foreach (Gun gun in guns)
            {

                if (!gun.isPossessed)
                {
                    tooltip = Tooltip.TOOLTIP_WEAPON_UNPOSSESSED;
                    canDo = false;
                    break;
                }

                // A gun that has changed its covered arc is refused without running the fired,
                // malfunction and crew checks.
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

                    if (!InfantryIsCapableOfFiringGun(gun.isPossessedByInfantry, ref tooltip))
                    {
                        canDo = false;
                        break;
                    }
                }

                if (gun.wouldBeTargetType == Gun.TARGET_AREA)
                {
                    // An area-target gun must attack every location of the selected hex. For
                    // example, if the first selected location's hex holds two locations, exactly
                    // two target locations are needed.
                    if (fireAttack.target.fireAttackTargetLocations.Count != ww2t.selection.GetLocations(actor)[0].hex.locations.Count)
                    {
                        tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_AREA_LOCATIONS;
                        canDo = false;
                        break;
                    }
                }
                else
                {
                    // Any other target type allows at most one target location.
                    if (fireAttack.target.fireAttackTargetLocations.Count > 1)
                    {
                        tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_LOCATIONS;
                        canDo = false;
                        break;
                    }

                    // Smoke is refused in heavy winds. It is also refused when the gun last used
                    // an ammo other than smoke (an unused gun is allowed) and when the first
                    // selected location is in the gun's own hex.
                    if (gun.wouldBeAmmo == Gun.AMMO_SMOKE)
                    {
                        if (ww2t.scenario.ecConditions.windForce == WindForce.HeavyWinds)
                        {
                            tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_SMOKE_WIND;
                            canDo = false;
                            break;
                        }
                        else if (gun.lastAmmoUsed != Gun.AMMO_NOT_USED
                                    && gun.lastAmmoUsed != Gun.AMMO_SMOKE)
                        {
                            tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_SMOKE_AMMO;
                            canDo = false;
                            break;
                        }
                        else if (ww2t.selection.GetLocations(actor)[0].hex == gun.hex)
                        {
                            tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_SMOKE_HEX;
                            canDo = false;
                            break;
                        }
                    }
                }

                fireGroup.AddGun(gun, ref canDo, ref tooltip, fireAttack);
                break;
            }
        }

        //test on unmodified gun rules
        if (canDo)
        {
            List<Unit> units = ww2t.selection.GetUnits(actor, actor);
            foreach (Unit unit in units)
            {
                // Only infantry runs the personal firing checks. Other unit types go straight to
                // AddUnit, which can still refuse them.
                if (unit.Is(typeof(Infantry)))
                {
                    Infantry inf = (Infantry)unit;
                    if (!InfantryIsCapableOfFiring(inf, ref tooltip))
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

        //no fire group...
        if (canDo && fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0 && fireGroup.guns.Count == 0)
        {
            // Reached when the group kept no MMC, support weapon or gun. The same tooltip as for
            // an empty selection is used.
            tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
            canDo = false;
        }

        //enough support touching targeted hexes
        if (canDo)
        {
            // This runs last, and only with the group complete, so TestValidity judges the
            // finished group against the targets built earlier.
            fireAttack.TestValidity(ref canDo, ref tooltip, fireGroup);
        }


        return canDo;
    }

    /// <summary>
    /// Checks, in order: prior prep fire, bounding fire, good order, offboard and temporary
    /// immobilization. The first one that fails sets the tooltip. A Leader that has already prep
    /// fired still passes the first check.
    /// </summary>
    private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
    {

        bool result = true;

        if (infantry.hasPrepFired && !infantry.Is(typeof(Leader)))
        {
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
            result = false;
        }
        else if (infantry.isBoundingFire)
        {
            tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
            result = false;
        }
        else if (!infantry.IsInGoodOrder())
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

    /// <summary>
    /// Same order as the unit check but without the prep and bounding fire tests, which are done on
    /// the weapon itself. Being static, it can be called without a rule instance.
    /// </summary>
    public static bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip)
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

    /// <summary>
    /// Adds a manning test in front of the usual checks: only a Crew or an MMC may fire a gun.
    /// </summary>
    public static bool InfantryIsCapableOfFiringGun(Infantry infantry, ref string tooltip)
    {

        bool result = true;

        if (!infantry.Is(typeof(Crew)) && !infantry.Is(typeof(MMC)))
        {
            tooltip = Tooltip.TOOLTIP_FIRE_GUN_MANNING;
            result = false;
        }
        else if (!infantry.IsInGoodOrder())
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




    //*******START OF THE COMMANDS*******

    public bool Command_PrepFire(string actor)
    {
        // Test runs again so the queued events carry a fireAttack and fireGroup built from the
        // current selection.
        bool worked = Test(actor);
        if (worked)
        {
            //spawn the complex event: Attack, with the OIP, FF and FFTL present in the2 FAs
            if (fireAttack.weaponType == FireAttackWeaponType.SmallArms)
            {
                //spawn the atk event
                ww2t.scenario.QueueEventFirst((WW2TFireAttackEvent)ww2t.scenarioPlayer.LoadClassDynamically(typeof(WW2TFireAttackEvent).ToString(), new object[] { WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName }));
                //spawn the CA events for each SW of each weapon
                foreach (SupportWeapon sw in fireGroup.sws)
                {
                    // A support weapon gets a covered arc event only when it has an arc that is
                    // not fixed and its location's terrain is Wood or a Building.
                    if (sw.HasCoveredArc() && !sw.coveredArc.isFixed)
                    {
                        if (sw.location.terrain.Is(typeof(Wood)) || sw.location.terrain.Is(typeof(Building)))
                        {
                            ww2t.scenario.QueueEventFirst(new WW2TSetCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.attacker, sw, fireAttack.target.fireAttackTargetLocations, SetCAEventCase.FireAttack));
                        }
                    }
                }
            }
            else
            {
                //spawn the FE
                ww2t.scenario.QueueEventFirst(new WW2TToHitEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));
                //we force a CA change on all the guns in the attack (fire or ff)
                foreach (Gun gun in fireGroup.guns)
                {
                    // Every gun in the group gets a covered arc event aimed at the attack's target
                    // locations, with the scenario's acting side passed in both actor arguments.
                    ww2t.scenario.QueueEventFirst(new WW2TSetCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.actor, gun, fireAttack.target.fireAttackTargetLocations, SetCAEventCase.FireAttack));
                }

            }

            // Re-tests the phase for the GUI side so its buttons reflect the state after the
            // attack was queued.
            phase.Test_UI(ww2t.guiActor);
        }
        else Log();

        return worked;
    }

    public bool Command_AskCanPrepFire(string actor, string item)
    {
        // Shows the tooltip left by the last test and returns true whatever that tooltip says.
        ShowTooltip(actor, item);
        return true;
    }
}
