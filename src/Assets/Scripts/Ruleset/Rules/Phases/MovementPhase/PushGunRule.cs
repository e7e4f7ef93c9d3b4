/*
 * Lets the attacking player manhandle a gun into an adjacent location, together with the units
 * pushing it, during movement. Test checks the selection: one destination adjacent to a single
 * origin, a possessed gun with its operator among the pushers, enough MF, no revealed enemy in the
 * destination, and a compatible moving stack. Test also builds the manhandling DRM and the success
 * chance, and stores the pushers, gun, locations and defenders in fields. Command_PushGun reruns
 * Test and rolls against the gun's manhandling number. It then moves the stack to the destination
 * or back to the origin and queues follow-up events. Test_UI shows the cost and chance that Test
 * computed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows how to atomically push a gun
/// </summary>
public class PushGunRule : AbstractPhaseRule
{
    /// <summary>
    /// MF cost of the push. Test sets it to a unit's doubled cost, and Command_PushGun sets it to
    /// the highest cost found in the moving stack.
    /// </summary>
    public float mfCost;
    /// <summary>
    /// Percent chance from DiceRoll.GetChance, shown in the Test_UI tooltip.
    /// </summary>
    private float probability;
    /// <summary>
    /// Modifiers applied to the manhandling roll. Test creates a new one on each run, so modifiers
    /// do not pile up across repeated tests.
    /// </summary>
    private DRM manhandlingDRM;

    /// <summary>
    /// location is the single selected destination. originLocation is the location shared by all
    /// selected counters.
    /// </summary>
    private Location location, originLocation;
    private List<Unit> pushingUnits;
    /// <summary>
    /// Defender units in the destination. The command uses them to reveal a dummy stack or to
    /// report a forced-back result.
    /// </summary>
    private List<Unit> defenderUnits;

    private Gun gun;
    /// <summary>
    /// Result of querying the pushers as a moving stack. Command_PushGun passes it to
    /// GetMovingStack.
    /// </summary>
    private MovingStackQuery movingStackQuery;
    /// <summary>
    /// Set by Test from the destination's defenders. A dummy stack means no concealed defender
    /// there is anything but a Dummy.
    /// </summary>
    private bool locationContainsConcealedUnit;
    private bool locationContainsDummyStack;

    public PushGunRule(Phase phase_) : base(phase_)
    {
        priority = 150;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    //START OF THE TESTERS

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Push Gun" });
            // mfCost and probability are the values the preceding Test just computed.
            tooltip = "Push Gun for " + mfCost + " MF" + ", Chance: " + probability + "%";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Push Gun" });
        }
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Only the attacker may push a gun.
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
            canDo = false;
        }

        if (canDo)
        {
            // Requires at least one selected own counter and exactly one selected location, which
            // becomes the destination.
            if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0
                    || ww2t.selection.GetLocations(actor).Count != 1)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK;
                canDo = false;
            }
        }

        if (canDo)
        {
            location = ww2t.selection.GetLocations(actor)[0];
            if (!location.CanUnitMoveInto())
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_NON_ENTERABLE_LOC;
                canDo = false;
            }
        }

        if (canDo)
        {
            manhandlingDRM = new DRM();
            // The first modifier comes from the destination's terrain effect.
            manhandlingDRM.AddModifier(DRModifier.PUSH_GUN_TEM(location.GetTEM()));

            List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor, actor);
            pushingUnits = new List<Unit>();
            mfCost = 0;
            originLocation = null;
            this.gun = null;
            // Every selected counter is checked, and the loop stops at the first refusal. A gun is
            // kept in the gun field, while any other unit is checked and added to pushingUnits.
            foreach (PlayerCounter playerCounter in playerCounters)
            {
                // Offboard counters are refused except during the setup turn.
                if (playerCounter.IsOffboard()
                        && !playerCounter.IsSetupTurn())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
                    canDo = false;
                    break;
                }

                // The first counter fixes the origin, which must be adjacent to the destination.
                // Every later counter must share that same origin.
                if (originLocation == null)
                {
                    originLocation = playerCounter.location;
                    if (!originLocation.IsADJACENT(location))
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_LOC_ADJACENT;
                        canDo = false;
                        break;

                    }
                }
                else if (originLocation != playerCounter.location)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }

                // A gun must be possessed, must not have changed its covered arc or fired this
                // phase, and must be either QSU or limbered.
                if (playerCounter.Is(typeof(Gun)))
                {
                    gun = (Gun)playerCounter;
                    if (!gun.isPossessed)
                    {
                        tooltip = Tooltip.TOOLTIP_PUSH_GUN_UNPOSSESSED;
                        canDo = false;
                        break;
                    }
                    if (gun.hasChangedCA)
                    {
                        tooltip = Tooltip.TOOLTIP_PUSH_GUN_CA_CHANGED;
                        canDo = false;
                        break;
                    }
                    if (gun.hasPrepFired || gun.isBoundingFire)
                    {
                        tooltip = Tooltip.TOOLTIP_PUSH_GUN_HAS_FIRED;
                        canDo = false;
                        break;
                    }
                    if (!gun.isQSU
                            && !gun.isLimbered)
                    {
                        tooltip = Tooltip.TOOLTIP_PUSH_GUN_LIMBERED;
                        canDo = false;
                        break;
                    }
                }
                else if (playerCounter.Is(typeof(Unit)))
                {

                    Unit unit = (Unit)playerCounter;
                    if (unit.hasMoveEnded)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                        canDo = false;
                        break;
                    }
                    if (unit.isPinned)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
                        canDo = false;
                        break;
                    }
                    if (unit.hasPrepFired)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                        canDo = false;
                        break;
                    }
                    if (unit.isBoundingFire)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                        canDo = false;
                        break;
                    }
                    if (unit.isBroken)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
                        canDo = false;
                        break;
                    }
                    if (unit.isInMelee)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MELEE;
                        canDo = false;
                        break;
                    }
                    if (unit.isTemporarilyImmobilized)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
                        canDo = false;
                        break;
                    }
                    if (unit.HasUsedWeapon())
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
                        canDo = false;
                        break;
                    }
                    if (unit.isAssaulting)
                    {
                        tooltip = Tooltip.TOOLTIP_PUSH_GUN_NO_ASSAULT;
                        canDo = false;
                        break;
                    }
                    if (unit.Is(typeof(Infantry)))
                    {
                        Infantry infantry = (Infantry)unit;
                        if (infantry.pp > 0)
                        {
                            tooltip = Tooltip.TOOLTIP_PUSH_GUN_PP;
                            canDo = false;
                            break;
                        }
                    }

                    // Pushing costs twice the unit's would-be MF cost, so 2 becomes 4. After the
                    // loop, mfCost holds the last unit's value.
                    mfCost = unit.mfCostWouldBe;
                    mfCost *= 2; //double cost when Manhandling Gun
                    // The MF cost and road modifiers are taken only from the first pushing unit,
                    // so they enter the DRM once rather than once per unit.
                    if (pushingUnits.Count == 0)
                        manhandlingDRM.AddModifier(DRModifier.PUSH_GUN_MF_COST(mfCost));

                    float wouldBeMF = unit.GetMFWithWouldBeBonuses();
                    // A would-be road bonus of exactly 1 takes one MF back off what is available
                    // and adds the road hexside modifier. For example, 5 MF drops to 4, which then
                    // fails against a cost of 6.
                    if (unit.mfRoadBonusWouldBe == 1)
                    {
                        wouldBeMF -= 1;
                        if (pushingUnits.Count == 0)
                            manhandlingDRM.AddModifier(DRModifier.PUSH_GUN_CROSSING_ROAD_HEXSIDE());
                    }
                    if (wouldBeMF < mfCost)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: " + mfCost;
                        canDo = false;
                        break;
                    }

                    pushingUnits.Add(unit);
                }
            }

            // A push needs both a gun and at least one pushing unit.
            if (canDo && (pushingUnits.Count == 0 || this.gun == null))
            {
                tooltip = Tooltip.TOOLTIP_PUSH_GUN_SELECT;
                canDo = false;
            }

            // The infantry possessing the gun must be one of the pushers.
            if (canDo && !pushingUnits.Contains(this.gun.isPossessedByInfantry))
            {
                tooltip = Tooltip.TOOLTIP_PUSH_GUN_OPERATOR;
                canDo = false;
            }
        }

        if (canDo)
        {
            // Any unconcealed defender blocks the push. Concealed defenders are allowed, and
            // Command_PushGun uses them to decide the outcome.
            defenderUnits = location.GetUnits(ww2t.scenario.defender);

            locationContainsConcealedUnit = false;
            // This flag starts true and turns false at the first concealed defender that is not a
            // Dummy. With no defenders it stays true, but locationContainsConcealedUnit stays
            // false, so it has no effect.
            locationContainsDummyStack = true;

            foreach (Unit unit in defenderUnits)
            {
                if (unit.IsConcealed())
                {
                    locationContainsConcealedUnit = true;
                    if (!unit.Is(typeof(Dummy)))
                    {
                        locationContainsDummyStack = false;
                    }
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
            movingStackQuery = ww2t.scenario.QueryMovingStack(pushingUnits);

            // A stack mixing new and old units is refused unless the query reports that only
            // non-movement MF was spent. An unfinished bypass or dash stack in the scenario also
            // blocks the push.
            if (movingStackQuery.containsNewUnit
                    && movingStackQuery.containsOldUnit
                    && !movingStackQuery.hasSpentNonMovementMFOnly)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                canDo = false;
            }
            else
            {
                MovingStack lastUnfinishedBypass = ww2t.scenario.GetLastUnfinishedBypassStack();
                if (lastUnfinishedBypass != null)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                    canDo = false;
                }
                else
                {
                    MovingStack lastUnfinishedDash = ww2t.scenario.GetLastUnfinishedDashStack();
                    if (lastUnfinishedDash != null)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                        canDo = false;
                    }
                }
            }
        }

        if (canDo)
        {
            // Labor builds a negative manpower modifier from the helpers. Each non-operator Squad
            // gives -2, each non-operator HalfSquad or Crew gives -1, and an operator that is a
            // Squad gives -1. For example, a Crew operator helped by one Squad and one HalfSquad
            // gives -3.
            float labor = 0;
            foreach (Unit unit in pushingUnits)
            {
                if (unit != this.gun.isPossessedByInfantry)
                {
                    Infantry pusher = unit as Infantry;
                    // A helper that already holds guns of its own cannot help push.
                    if (pusher != null && pusher.guns.Count > 0)
                    {
                        tooltip = Tooltip.TOOLTIP_PUSH_GUN_OTHER_UNITS_GUNS;
                        canDo = false;
                        break;
                    }
                    else
                    {
                        if (unit.Is(typeof(Squad)))
                        {
                            labor -= 2;
                        }
                        else if (unit.Is(typeof(HalfSquad)) || unit.Is(typeof(Crew)))
                        {
                            labor--;
                        }
                    }
                }
                else if (unit.Is(typeof(Infantry)) && unit.Is(typeof(Squad)))
                {
                    labor--;
                }
            }

            if (canDo)
            {
                manhandlingDRM.AddModifier(DRModifier.PUSH_GUN_MANPOWER(labor));
                manhandlingDRM.AddModifier(DRModifier.PUSH_GUN_LABOR(this.gun.isPossessedByInfantry.laborManhandling));

                // The push succeeds when the modified roll is at or under the gun's manhandling
                // number, so the chance is taken for the unmodified roll at or under this target.
                // For example, an M# of 9 with a DRM of -2 gives a target of 11.
                int target = gun.manhandlingNumber - (int)manhandlingDRM.result;
                probability = DiceRoll.GetChance(target);
            }
        }



        return canDo;
    }


    //*******START OF THE COMMANDS*******
    public bool Command_PushGun(string actor)
    {
        // Test runs again so every field used below reflects the current selection.
        bool worked = Test(actor);
        if (worked)
        {
            // mfCost is reset here and rebuilt as the highest cost among the stack's units.
            mfCost = 0;
            float originalMfCost = 0f;
            MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, pushingUnits, originLocation);
            bool isUnconcealed = false;
            bool isDummyRemoved = false;
            bool isForced = false;
            bool isOffboardMove = false;
            Location manhandlingLocation = location;


            DiceRoll diceRoll = ww2t.dice.Roll(2, 1, 6);
            int DR = diceRoll.sum;
            // A modified roll above the manhandling number fails, and the stack stays in its
            // origin. Otherwise three cases are checked in order: a move offboard, revealing a
            // dummy stack, and being forced back by real concealed units.
            int modifiedDR = DR + (int)manhandlingDRM.result;
            if (modifiedDR > gun.manhandlingNumber)
            {
                manhandlingLocation = originLocation;
            }
            else if (!originLocation.hex.IsOffboard() && manhandlingLocation.hex.IsOffboard())
            {
                isOffboardMove = true;
            }
            else if (locationContainsConcealedUnit)
            {
                if (locationContainsDummyStack)
                {
                    isDummyRemoved = true;
                }
                else
                {
                    isForced = true;
                    // When forced back, the move resolves into the origin instead of the
                    // destination.
                    manhandlingLocation = originLocation;
                }
            }

            ViewEvent evt = new ViewEvent(manhandlingLocation);
            evt.AddLine();
            evt.AddValue("Manhandling Gun", Color.red);
            evt.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            evt.AddLine();
            evt.AddValue("M# " + gun.manhandlingNumber + ", Original/Final DR " + DR + "/" + modifiedDR);
            evt.AddLine();
            foreach (Unit unit in movingStack.GetUnits())
            {
                // Each unit's cost is recomputed from its own would-be cost, doubled as in Test.
                originalMfCost = unit.mfCostWouldBe * 2;

                if (isForced)
                {
                    // A forced-back unit also pays the terrain MF for the destination and is
                    // charged at least its full MF with bonuses. For example, 4 + 2 = 6 against 7
                    // MF becomes 7.
                    originalMfCost += ww2t.terrainChart.GetMF(unit.location, location, unit);
                    originalMfCost = Mathf.Max(originalMfCost, unit.GetMFWithWouldBeBonuses());
                }

                unit.PushGun(originalMfCost, manhandlingLocation);
                if (isOffboardMove)
                {
                    unit.RemoveFromPlayDueToOffboardMove();
                }
                else if (isUnconcealed)
                {
                    unit.Unconceal();
                }
                // A roll equal to the M# succeeds but resets labor, drops the gun's acquisition
                // and ends the move. A roll above it raises the labor status. Both cases make the
                // unit TI and set hasMoveEnded.
                if (modifiedDR >= gun.manhandlingNumber)
                {
                    if (modifiedDR > gun.manhandlingNumber)
                    {
                        unit.IncreaseManhandlingLabor();
                        evt.AddValue("Failed, but labor status increased");
                    }
                    else
                    {
                        unit.laborManhandling = 0;
                        evt.AddValue("Succeeded, but move ends here");
                        gun.RemoveAcquisition();
                    }
                    unit.TI();
                    unit.hasMoveEnded = true;
                }
                else
                {
                    // A roll below the M# is a full success: labor resets and the gun's
                    // acquisition is removed, while hasMoveEnded is left unchanged.
                    evt.AddValue("Succeeded");
                    unit.laborManhandling = 0;
                    unit.hasPushedGun = true;
                    gun.RemoveAcquisition();
                }

                unit.Refresh();

                // For example, units costing 4 and 6 leave the stack's cost at 6.
                mfCost = Mathf.Max(originalMfCost, mfCost);
            }

            // The stack moves once using the highest cost and is then resynced with its units.
            movingStack.Move(manhandlingLocation, mfCost);
            movingStack.SyncUnits(movingStack.GetUnits());

            ww2t.game.vM.Display("ShowEvent", new object[] { evt });

            // An offboard move only shows its event. The concealment, residual fire and MF events
            // below apply to on-board results.
            if (isOffboardMove)
            {
                MovementRule.ShowMovedOffboardEvent(ww2t, actor, originLocation, manhandlingLocation);
            }
            else
            {
                if (isDummyRemoved)
                {
                    // Every defender of a dummy stack is unconcealed before the removal event is
                    // shown.
                    foreach (Unit defenderUnit in defenderUnits)
                    {
                        defenderUnit.Unconceal();
                    }
                    MovementRule.ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, location);
                }
                else if (isForced)
                {
                    MovementRule.ShowForcedBackEvent(ww2t, actor, manhandlingLocation, defenderUnits);
                }

                // Concealment loss and reveal requests are handled for the moved units before the
                // stack is synced again.
                ConcealmentCheck cCheck = new ConcealmentCheck(ww2t);
                cCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, false, false);
                cCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
                movingStack.SyncUnits(movingStack.GetUnits());

                // Follow-up events: residual and fire lane residual firepower at the result
                // location, a covered arc event for the pushed gun with no target locations, a
                // moving-target acquisition test for the defender, and the MF expenditure record.
                ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, manhandlingLocation));
                ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, manhandlingLocation));
                ww2t.scenario.QueueEvent(new WW2TSetCoveredArcEvent(WW2TEvent.BLOCKING, actor, actor, gun, new Dictionary<Location, FireAttackTargetLocation>(), SetCAEventCase.PushGun));
                WW2TAcquireMovingTargetEvent.TestAndRaiseEvent(ww2t, movingStack, ww2t.scenario.defender, ww2t.scenario.attacker, false);
                ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker,
                        "Push Gun", originLocation, manhandlingLocation, mfCost));

            }

            ww2t.inspection.Refresh();
            // Clears the actor's selected locations once the push is resolved.
            ww2t.selection.DeselectAllLocations(actor);
            phase.Test_UI(ww2t.guiActor);
        }
        else Log();
        return worked;
    }

    public bool Command_AskCanPushGun(string actor, string item)
    {
        // Shows the tooltip left by the last test and returns true whatever that tooltip says.
        ShowTooltip(actor, item);
        return true;
    }
}
