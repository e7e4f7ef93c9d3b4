/*
 * Checks and launches Defensive First Fire by the defender against the stack that last moved into
 * the location the defender selected. Test checks the actor, the target stack and any chosen hex
 * vertex or hex side. It then builds fireAttack and fireGroup from the selected support weapons,
 * guns and units, limiting each shooter by the movement factors the stack spent in its last move.
 * Command_FirstFire reruns Test and uses those fields to queue the attack and covered arc events.
 */
using System.Collections.Generic;

public class FirstFireRule : AbstractPhaseRule
{
    /// <summary>
    /// Built by Test on its passing path and used for Test_UI's tooltip and by Command_FirstFire.
    /// </summary>
    private FireAttack fireAttack;
    private FireGroup fireGroup;
    /// <summary>
    /// The last stack at the defender's selected location. Test sets it, and it only means
    /// something once that check has passed.
    /// </summary>
    private MovingStack movingStack;
    
    public FirstFireRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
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
            vM.Display("EnableButton", new object[] { "Defensive\nFirst Fire" });
            // fireAttack exists only on the passing path of Test, which is the only case that
            // reads it here.
            tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Defensive\nFirst Fire" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        // Only the defender may First Fire, and only while the base rule allows it.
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
            // The defender must first pick the location being fired at.
            if (ww2t.selection.GetDefenderLocation() == null)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_LOC;
                canDo = false;
            }
        }
        if (canDo)
        {
            Location location = ww2t.selection.GetDefenderLocation();
            // Only a stack that is still moving, has units left and is on board can be First Fired
            // at.
            movingStack = ww2t.scenario.GetLastMovingStackAtLocation(location);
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
            // At least one of the actor's own counters must be selected to fire.
            if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_UNITS;
                canDo = false;
            }
        }
        // These defaults are used only when no vertex or hex side is chosen. The attack receives
        // them together with flags that tell whether a vertex or side was picked.
        VertexDirection target_vertexDir = VertexDirection.East;
        HexVertex target_hexVertex = null;
        Direction target_dir = Direction.North;
        HexSide target_hexSide = null;
        if (canDo)
        {
            // After a bypass move the defender may aim at a hex vertex; if none is selected, the
            // attack has no vertex target.
            if (movingStack.HasBypassedDuringLastMove())
            {
                if (ww2t.selection.IsDefenderHexVertexSelected())
                {
                    target_hexVertex = ww2t.selection.GetDefenderHexVertex();
                    target_vertexDir = target_hexVertex.direction;
                }
            }
            else if (movingStack.HasBypassedRowHouseDuringLastMove())
            {
                // For a row house bypass, a selected vertex must match the one the stack last
                // bypassed, compared by direction index. Selecting no vertex is also allowed.
                target_hexVertex = ww2t.selection.GetDefenderHexVertex();
                if (target_hexVertex != null)
                {
                    if (movingStack.GetDirectionIndexOfLastBypassedHexVertex() != (int)target_hexVertex.direction)
                    {
                        tooltip = Tooltip.TOOLTIP_FIRST_FIRE_ROWHOUSE_BYPASS_VERTEX;
                        canDo = false;
                    }
                    else
                    {
                        target_vertexDir = target_hexVertex.direction;
                    }
                }
            }
            else
            {
                // Otherwise the defender may aim at a hex side; if none is selected, the attack
                // has no side target.
                target_hexSide = ww2t.selection.GetDefenderHexSide();
                if (target_hexSide != null)
                {
                    target_dir = target_hexSide.direction;
                }
            }
        }
        if (canDo)
        {
            fireAttack = new FireAttack(ww2t, FireAttackType.FirstFire);
            // Passes the moving stack, so the targets come from the stack that moved, narrowed by
            // any chosen vertex or side.
            fireAttack.SetupAttackedUnitsAndLocations(actor, movingStack, ww2t.selection.GetLocations(actor), target_hexVertex != null, target_vertexDir, target_hexSide != null, target_dir, ref canDo, ref tooltip);

            if (canDo)
            {
                fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
                List<SupportWeapon> playerSWs = ww2t.selection.GetSupportWeapons(actor, actor);
                foreach (SupportWeapon sw in playerSWs)
                {
                    // A shooter is refused once its recorded shots at this stack equal the stack's
                    // last MF spent. For example, with 2 shots recorded and 2 MF spent, the weapon
                    // cannot fire again.
                    if (movingStack.GetShotsFiredByDefender(sw) == movingStack.GetLastMFSpent())
                    {
                        tooltip = Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF;
                        canDo = false;
                        break;
                    }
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
                    // Checks the infantry holding the weapon using the PrepFireRule helper.
                    if (!PrepFireRule.InfantryIsCapableOfFiringSW(sw.isPossessedByInfantry, ref tooltip))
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
                    // A weapon that already holds a fire lane is refused. One that has only
                    // declared a lane marks the attack as a fire lane attack and still joins.
                    if (sw.hasFireLane)
                    {
                        tooltip = Tooltip.TOOLTIP_SW_FIRE_LANE;
                        canDo = false;
                        break;
                    }
                    if (sw.hasDeclaredFireLane)
                    {
                        fireAttack.isFireLaneDeclared = true;
                    }

                    // The group may still reject the weapon itself.
                    fireGroup.AddSupportWeapon(sw, ref canDo, ref tooltip, fireAttack);
                    if (!canDo)
                    {
                        break;
                    }
                }
            }
            if (canDo)
            {
                List<Gun> playerGuns = ww2t.selection.GetGuns(actor, actor);
                foreach (Gun gun in playerGuns)
                {
                    // Guns follow the same MF limit as support weapons.
                    if (movingStack.GetShotsFiredByDefender(gun) == movingStack.GetLastMFSpent())
                    {
                        tooltip = Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF;
                        canDo = false;
                        break;
                    }
                    if (!gun.isPossessed)
                    {
                        tooltip = Tooltip.TOOLTIP_WEAPON_UNPOSSESSED;
                        canDo = false;
                        break;
                    }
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
                    // Area fire must target every location of the first selected location's hex;
                    // any other target type may take at most one location.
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
                        if (fireAttack.target.fireAttackTargetLocations.Count > 1)
                        {
                            tooltip = Tooltip.TOOLTIP_FIRE_ORDNANCE_LOCATIONS;
                            canDo = false;
                            break;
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
                // Units follow the same MF limit, plus the hex side rule below.
                List<Unit> playerUnits = ww2t.selection.GetUnits(actor, actor);
                foreach (Unit unit in playerUnits)
                {
                    if (movingStack.GetShotsFiredByDefender(unit) == movingStack.GetLastMFSpent())
                    {
                        tooltip = Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF;
                        canDo = false;
                        break;
                    }
                    // A unit with one recorded shot at this stack cannot take part in an attack
                    // aimed at a hex side.
                    if (movingStack.GetShotsFiredByDefender(unit) == 1 && fireAttack.target.isAimedAtHexSide)
                    {
                        tooltip = Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF_SNAPSHOT;
                        canDo = false;
                        break;
                    }
                    if (unit.Is(typeof(Infantry)))
                    {
                        Infantry infantry = (Infantry)unit;
                        // Infantry must pass the local capability checks; other unit kinds go
                        // straight to the group.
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
                // Every check can pass on an empty selection, so the group must hold at least one
                // entry in mmcs, sws or guns.
                if (fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0 && fireGroup.guns.Count == 0)
                {
                    tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_UNITS;
                    canDo = false;
                }
            }
        }
        if (canDo)
        {
            // The attack then checks itself against the finished group.
            fireAttack.TestValidity(ref canDo, ref tooltip, fireGroup);
        }
        return canDo;
    }

    /// <summary>
    /// This differs from the Final Fire version: it has no final-fired or dummy checks. Instead, a
    /// unit that has already first fired is refused when any of its support weapons holds a fire
    /// lane.
    /// </summary>
    private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip)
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
        else if (infantry.hasFirstFired && infantry.weapons.Count > 0)
        {
            // This loop runs only for a unit with a non-empty weapons list, and it stops at the
            // first support weapon holding a fire lane.
            foreach (SupportWeapon sw in infantry.supportWeapons)
            {
                if (sw.hasFireLane)
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_OPERATOR_FIRE_LANE_FIRST_FIRE;
                    result = false;
                    break;
                }
            }
        }
        return result;
    }
    
    public bool Command_FirstFire(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            // Small arms queue a fire attack event, loaded by type name, plus covered arc events
            // for support weapons with a movable arc in Wood or Building. Any other weapon type
            // queues a to-hit event plus one covered arc event per gun.
            if (fireAttack.weaponType == FireAttackWeaponType.SmallArms)
            {
                ww2t.scenario.QueueEventFirst((WW2TFireAttackEvent)ww2t.scenarioPlayer.LoadClassDynamically(typeof(WW2TFireAttackEvent).ToString(), new object[] { WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName }));
                foreach (SupportWeapon sw in fireGroup.sws)
                {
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
                foreach (Gun gun in fireGroup.guns)
                {
                    ww2t.scenario.QueueEventFirst(new WW2TSetCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.defender, gun, fireAttack.target.fireAttackTargetLocations, SetCAEventCase.FireAttack));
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
    
    public bool Command_AskCanFirstFire(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
