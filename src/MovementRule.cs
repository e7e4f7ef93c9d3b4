/*
 * Checks and carries out one movement step for the attacker's selected units into a single
 * selected location, then applies what follows from it. Test runs a chain of checks. The first one
 * that fails sets tooltip and clears canDo. When all pass, it leaves the target, the origin, the
 * unit lists, the defender data and the moving-stack query in fields. Command_Move reads those
 * fields, so it re-runs Test before it does anything. It then moves each unit and updates crest
 * and entrenchment status, handles an exit offboard or a concealed defender, moves the stack
 * record and queues concealment, residual-fire and MF events. The static Show methods build the
 * popups for these outcomes.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Movement of units
/// </summary>
public class MovementRule : AbstractPhaseRule {
    /// <summary>
    /// Test keeps the largest would-be MF cost of the units checked so far, for the tooltip and the
    /// per-unit MF check. Command_Move resets it and recomputes it from the costs actually charged,
    /// then passes it to the stack move and the MF event.
    /// </summary>
    private float highestMFCost;
    /// <summary>
    /// The single selected target location, set by Test.
    /// </summary>
    private Location location;
    /// <summary>
    /// The one location shared by every selected unit; null until the first unit is examined.
    /// </summary>
    private Location originLocation;

    private List<Unit> movingUnits;
    /// <summary>
    /// Units whose cost exceeds their MF but that had spent none and have at least 1 MF; they still
    /// move, but Command_Move then pins them, exhausts them and ends their move.
    /// </summary>
    private List<Unit> minimumMovingUnits;
    /// <summary>
    /// Defender units in the target location, collected by Test and later revealed or shown by
    /// Command_Move.
    /// </summary>
    private List<Unit> defenderUnits;
    private MovingStackQuery movingStackQuery;

    /// <summary>
    /// Set only when every defender in the target is concealed; locationContainsDummyStack starts
    /// true and is cleared by any concealed non-Dummy. With no defenders it stays true, but
    /// Command_Move reads it only when locationContainsConcealedUnit is set.
    /// </summary>
    private bool locationContainsConcealedUnit;
    private bool locationContainsDummyStack;

    /// <summary>
    /// Set when origin and target are adjacent rowhouse locations; the vertex comes from the
    /// attacker's selection and must lie in the target hex.
    /// </summary>
    private bool isRowhouseBypass;
    private HexVertex rowhouseBypassVertex;

    public MovementRule(Phase phase_) : base(phase_) {
        priority = 150;
    }

    public override void IsInitialized() {
        base.IsInitialized();
    }

    /// <summary>
    /// Updates the Move button from Test and, on success, replaces the tooltip with the cost Test
    /// just computed.
    /// </summary>
    public override bool Test_UI(string actor) {
        bool result = Test(actor);
        if (result) {
            vM.Display("EnableButton", "Move");
            tooltip = "Move infantry for MF cost " + highestMFCost;
        } else {
            vM.Display("DisableButton", "Move");
        }
        return result;
    }

    public override bool Test(string actor) {
        canDo = base.Test(actor);

        // Only the scenario's attacker may move units in this rule.
        if (canDo && actor != ww2t.scenario.attacker) {
            tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
            canDo = false;
        }

        // At least one own counter and exactly one location must be selected, so the
        // GetLocations(actor)[0] read below is in range.
        if (canDo && (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0 || ww2t.selection.GetLocations(actor).Count != 1)) {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK;
            canDo = false;
        }

        if (canDo) {
            location = ww2t.selection.GetLocations(actor)[0];
            if (!location.CanUnitMoveInto()) {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_NON_ENTERABLE_LOC;
                canDo = false;
            }
        }

        // A selected hexside means the selection is not a plain move, so it blocks.
        if (canDo && ww2t.selection.GetHexSides(actor).Count > 0) {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_NO_HEXSIDE;
            canDo = false;
        }

        // These fields persist between calls, so each test starts them fresh before the per-unit
        // loop fills them.
        if (canDo) {
            movingUnits = new List<Unit>();
            minimumMovingUnits = new List<Unit>();
            highestMFCost = 0.0f;
            originLocation = null;
            isRowhouseBypass = false;
            StackingLimit stackingLimit = location.GetStackingLimit(actor);
            stackingLimit.ResetSimulation();

            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
                // Offboard units may only be moved during their setup turn.
                if (unit.IsOffboard() && !unit.IsSetupTurn()) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
                    canDo = false;
                    break;
                }

                if (originLocation == null) {
                    originLocation = unit.location;
                } else if (originLocation != unit.location) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }

                // Units that are neither crest nor entrenched (declared or actual) must target an
                // adjacent location. The others skip this rule and are limited by the checks just
                // below.
                if (!(unit.hasDeclaredCrestMove || unit.hasCrestStatus || unit.hasDeclaredEntrenchMove || unit.isEntrenched) && !originLocation.IsADJACENT(location)) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_LOC_ADJACENT;
                    canDo = false;
                    break;
                }

                // A crest unit may leave only into the adjacent hex across one of its crest
                // hexsides, or target its own location.
                if (unit.hasCrestStatus) {
                    bool isLegalMove = false;
                    if (originLocation.IsADJACENT(location)) {
                        // Adjacent hexes
                        HexSide originHexSide = Map.GetHexSideTowardsAdjacentHex(originLocation.hex, location.hex);
                        if (originHexSide != null && unit.IsCrestHexSide(originHexSide)) {
                            isLegalMove = true;
                        }
                    } else if (originLocation == location) {
                        // Within same hex
                        isLegalMove = true;
                    }
                    if (!isLegalMove) {
                        tooltip = Tooltip.TOOLTIP_CREST_OUT;
                        canDo = false;
                        break;
                    }
                } else if (unit.isEntrenched && originLocation != location) {
                    if (!originLocation.GetEntrenchment().Is(typeof(Trench)) || !location.HasEntrenchment() || !location.GetEntrenchment().Is(typeof(Trench))) {
                        // Not moving within same trench system
                        tooltip = Tooltip.TOOLTIP_ENTRENCH_OUT;
                        canDo = false;
                        break;
                    }
                }

                // These status checks run in order, so a unit failing several of them shows the
                // first tooltip only.
                if (unit.hasMoveEnded) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                    canDo = false;
                    break;
                }
                if (unit.isPinned) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
                    canDo = false;
                    break;
                }
                if (unit.hasPrepFired) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                    canDo = false;
                    break;
                }
                if (unit.isBoundingFire) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                    canDo = false;
                    break;
                }
                if (unit.isBroken) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
                    canDo = false;
                    break;
                }
                if (unit.isInMelee) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MELEE;
                    canDo = false;
                    break;
                }
                if (unit.isTemporarilyImmobilized) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
                    canDo = false;
                    break;
                }
                if (unit.HasUsedWeapon()) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
                    canDo = false;
                    break;
                }
                // The running maximum includes units examined earlier. For example, costs of 2
                // then 3 give 2 and then 3, and each unit is compared with the maximum at its
                // turn.
                highestMFCost = Mathf.Max(unit.mfCostWouldBe, highestMFCost);
                if (highestMFCost > unit.GetMFWithWouldBeBonuses()) {
                    // Minimum move: a unit with 4 MF facing a cost of 6 may still go if mfSpent is
                    // 0. With mfSpent 1 it fails, and the tooltip names the required MF.
                    // Assaulting units cannot use a minimum move.
                    if (unit.mfSpent == 0.0f && unit.GetMFWithWouldBeBonuses() >= 1.0f) {
                        if (unit.isAssaulting) {
                            tooltip = Tooltip.TOOLTIP_MINIMUM_MOVE_NO_ASSAULT;
                            canDo = false;
                            break;
                        }
                        minimumMovingUnits.Add(unit);
                    } else {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF required: " + unit.mfCostWouldBe;
                        canDo = false;
                        break;
                    }
                } else if (unit.isAssaulting) {
                    if (unit.GetMFWithWouldBeBonuses() - unit.mfCostWouldBe == 0) {
                        tooltip = Tooltip.TOOLTIP_ASSAULT_MF_REMAINING;
                        canDo = false;
                        break;
                    } else if (unit.differentLocationsPassed.Count >= 1) {
                        tooltip = Tooltip.TOOLTIP_ASSAULT_ONE_LOCATION;
                        canDo = false;
                        break;
                    }
                }
                movingUnits.Add(unit);
            }
        }
        // Covers the case where counters were selected but the selection yielded no units to move.
        if (canDo && movingUnits.Count == 0) {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
            canDo = false;
        }

        // For a rowhouse bypass, a vertex in the target hex must be selected. Otherwise the move
        // is refused.
        if (canDo && originLocation.IsAdjacentRowhouseLocation(location)) {
            isRowhouseBypass = true;
            rowhouseBypassVertex = ww2t.selection.GetAttackerHexVertex();
            if (rowhouseBypassVertex == null || rowhouseBypassVertex.hex != location.hex) {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_ROWHOUSE_SELECT_VERTEX;
                canDo = false;
            }
        }

        // Any unconcealed defender blocks entry. Concealed defenders are allowed, and Command_Move
        // resolves them.
        if (canDo) {
            defenderUnits = location.GetUnits(ww2t.scenario.defender);
            locationContainsConcealedUnit = false;
            locationContainsDummyStack = true;
            foreach (Unit unit in defenderUnits) {
                if (unit.IsConcealed()) {
                    locationContainsConcealedUnit = true;
                    if (!unit.Is(typeof(Dummy))) {
                        locationContainsDummyStack = false;
                    }
                } else {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
                    canDo = false;
                    break;
                }
            }
        }

        if (canDo) {
            movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
            // A stack may not mix new units with units of an existing moving stack, unless
            // hasSpentNonMovementMFOnly holds.
            if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly) {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                canDo = false;
            } else {
                // While a bypass is unfinished, no new unit may start moving. A stack that
                // bypassed in its last move must continue whole and into a hex that BypassRule
                // reports as enterable from that bypass.
                MovingStack lastMovingStackBypassing = ww2t.scenario.GetLastUnfinishedBypassStack();
                if (lastMovingStackBypassing != null) {
                    if (movingStackQuery.containsNewUnit) {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                        canDo = false;
                    } else if (movingStackQuery.movingStack.HasBypassedDuringLastMove()) {
                        if (movingStackQuery.isSubStack && !movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement) {
                            tooltip = Tooltip.TOOLTIP_BYPASS_STACK_SPLIT;
                            canDo = false;
                        } else {
                            List<Hex> quueryBypassableHexes = BypassRule.GetEnterableHexesFromBypass(ww2t, lastMovingStackBypassing.GetLastLocation().hex, lastMovingStackBypassing.GetDirectionOfLastBypassedHexSide(), lastMovingStackBypassing.GetDirectionOfLastBypass());
                            if (!quueryBypassableHexes.Contains(location.hex)) {
                                tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_ENTERABLE_HEXES;
                                canDo = false;
                            }
                        }
                    }
                } else {
                    // A dash is handled the same way when no bypass is pending. Continuing it
                    // requires the target id to equal dashLocations[2].
                    MovingStack lastMovingStackDashing = ww2t.scenario.GetLastUnfinishedDashStack();
                    if (lastMovingStackDashing != null) {
                        if (movingStackQuery.containsNewUnit) {
                            tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                            canDo = false;
                        } else if (movingStackQuery.movingStack.HasDashedDuringLastMove()) {
                            if (movingStackQuery.isSubStack && !movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement) {
                                tooltip = Tooltip.TOOLTIP_DASH_STACK_SPLIT;
                                canDo = false;
                            } else if (movingStackQuery.movingStack.dashLocations[2] != location.id) {
                                tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_ENTERABLE_LOC;
                                canDo = false;
                            }
                        }
                    }
                }
            }
        }
        return canDo;
    }

    public bool Command_Move(string actor) {
        // Test refreshes all shared fields from the current selection, so the command acts on what
        // is valid now.
        bool result = Test(actor);
        if (result) {
            highestMFCost = 0.0f;
            float mfCost = 0.0f;
            MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);

            bool movedOffboard = false;
            bool enteredEnemyOccupiedLocation = false;
            bool enteredDummyStack = false;
            bool forcedBack = false;
            Location targetLocation = location;
            // Outcomes are exclusive. Leaving the board comes first. With concealed defenders: if
            // the moving stack is a dummy it is treated as entering the occupied location; if all
            // defenders are Dummies their stack is removed; otherwise the stack is forced back and
            // targetLocation becomes the origin.
            if (!originLocation.hex.IsOffboard() && targetLocation.hex.IsOffboard()) {
                movedOffboard = true;
            } else if (locationContainsConcealedUnit) {
                if (movingStack.IsDummyStack()) {
                    enteredEnemyOccupiedLocation = true;
                } else if (locationContainsDummyStack) {
                    enteredDummyStack = true;
                } else {
                    forcedBack = true;
                    targetLocation = originLocation;
                }
            }
            // Both flags are read once before any unit moves, so every unit in the loop sees the
            // same values.
            bool hasDasedDuringLastMove = movingStack.HasDashedDuringLastMove();
            bool hasBypassedDuringLastMove = movingStack.HasBypassedDuringLastMove();
            foreach (Unit unit in movingStack.GetUnits()) {
                bool goIntoCrestPosition = false;
                bool giveUpCrestPosition = false;
                bool entrench = false;
                bool unEntrench = false;

                // A declared crest move takes effect when the target hex borders the unit's hex
                // across the declared hexside, or when the unit stays in its location. It fails
                // after a dash or bypass and is then withdrawn.
                if (unit.hasDeclaredCrestMove) {
                    if ((unit.declaredCrestMoveHexSide == Map.GetHexSideTowardsAdjacentHex(targetLocation.hex, unit.location.hex) ||
                            unit.location == targetLocation) && !hasDasedDuringLastMove && !hasBypassedDuringLastMove) {
                        goIntoCrestPosition = true;
                    } else {
                        unit.UndeclareCrestMove();
                    }
                } else if (unit.hasCrestStatus) {
                    if (originLocation.IsADJACENT(location)) {
                        // Adjacent hexes
                        HexSide originHexSide = Map.GetHexSideTowardsAdjacentHex(originLocation.hex, location.hex);
                        if (originHexSide != null && unit.IsCrestHexSide(originHexSide)) {
                            giveUpCrestPosition = true;
                        }
                    } else if (originLocation == location) {
                        // Within same hex
                        giveUpCrestPosition = true;
                    }
                } else if (unit.hasDeclaredEntrenchMove) {
                    if (unit.location == targetLocation && !hasDasedDuringLastMove && !hasBypassedDuringLastMove) {
                        entrench = true;
                    } else if (unit.isEntrenched && (unit.location != targetLocation && targetLocation.HasEntrenchment() && targetLocation.GetEntrenchment().Is(typeof(Trench)) && unit.location.GetEntrenchment().Is(typeof(Trench)))) {
                        entrench = true;
                    } else {
                        unit.UndeclareEntrenchmentMove();
                    }
                } else if (unit.isEntrenched && originLocation == location) {
                    unEntrench = true;
                }

                // A forced-back unit pays the terrain-chart cost on top of its own cost, raised to
                // at least its full MF. For example, a cost of 1 plus 2 gives 3, and with 4 MF the
                // unit is charged 4.
                mfCost = unit.mfCostWouldBe;
                if (forcedBack) {
                    mfCost += ww2t.terrainChart.GetMF(unit.location, location, unit);
                    mfCost = Mathf.Max(mfCost, unit.GetMFWithWouldBeBonuses());
                }
                // The unit moves first; status changes, removal and end-of-move marks are applied
                // to it afterwards.
                unit.Move(mfCost, targetLocation);

                if (goIntoCrestPosition) {
                    unit.GoIntoCrestPosition();
                } else if (giveUpCrestPosition) {
                    unit.GiveUpCrestPosition();
                } else if (entrench) {
                    unit.Entrench();
                } else if (unEntrench) {
                    unit.UnEntrench();
                }

                // Units that left the board are removed from play. A dummy stack entering an
                // occupied location loses concealment.
                if (movedOffboard) {
                    unit.RemoveFromPlayDueToOffboardMove();
                } else if (enteredEnemyOccupiedLocation) {
                    unit.Unconceal();
                }

                // After a dash the move ends for every unit. Minimum movers are also pinned and
                // exhausted.
                if (hasDasedDuringLastMove) {
                    unit.EndMove();
                }
                if (minimumMovingUnits.Contains(unit)) {
                    unit.Pin();
                    unit.Exhaust();
                    unit.EndMove();
                }

                unit.Refresh();
                // Keeps the highest cost actually charged, which the stack move and the MF event
                // use.
                highestMFCost = Mathf.Max(mfCost, highestMFCost);
            }
            if (isRowhouseBypass) {
                movingStack.BypassRowhouse(targetLocation, rowhouseBypassVertex, highestMFCost);
            } else {
                movingStack.Move(targetLocation, highestMFCost);
            }
            // The stack's units are synced here, and again after the concealment checks below,
            // which may change them.
            movingStack.SyncUnits(movingStack.GetUnits());

            // Only one result popup is shown. The concealment checks and queued events are skipped
            // when units left the board or a dummy stack entered an occupied location.
            if (movedOffboard) {
                ShowMovedOffboardEvent(ww2t, actor, originLocation, targetLocation);
            } else if (enteredEnemyOccupiedLocation) {
                ShowEnteredEnemyOccupiedLocationEvent(ww2t, actor, location, targetLocation);
            } else {
                // Revealing a Dummy defender stack unconceals all defenders and shows its removal
                // on the defender's side.
                if (enteredDummyStack) {
                    foreach (Unit unit in defenderUnits) {
                        unit.Unconceal();
                    }
                    ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, location);
                } else if (forcedBack) {
                    ShowForcedBackEvent(ww2t, actor, targetLocation, defenderUnits);
                }

                // The moving stack may lose concealment to enemy units in line of sight, and a
                // reveal event is sent to the other side.
                ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack, true, false);
                concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
                movingStack.SyncUnits(movingStack.GetUnits());

                // ResidualFirepower
                ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, targetLocation));
                ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, targetLocation));

                // Move Inspection In LOS of Good Order Enemy Unit
                WW2TAcquireMovingTargetEvent.TestAndRaiseEvent(ww2t, movingStack, ww2t.scenario.defender, ww2t.scenario.attacker, false);

                // The MF expenditure event is BLOCKING, while the residual-fire events above are
                // NON_BLOCKING.
                ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, isRowhouseBypass ? "Rowhouse Bypass" : "Move", originLocation, targetLocation, highestMFCost));
            }
            ww2t.inspection.Refresh();
            // Deselecting changes the selection that the rule tests read, so the phase's buttons
            // are re-tested for the GUI actor.
            ww2t.selection.DeselectAllLocations(actor);
            // hack because of DeselectAll above
            phase.Test_UI(ww2t.guiActor);
        } else {
            // On failure the tooltip left by Test explains why, and Log records it.
            Log();
        }
        return result;
    }

    /// <summary>
    /// Only shows the tooltip for the item and always returns true.
    /// </summary>
    public bool Command_AskCanMove(string actor, string item) {
        ShowTooltip(actor, item);
        return true;
    }

    /// <summary>
    /// Units chosen at random from the defenders lose concealment. Only those still concealed are
    /// unconcealed, refreshed and listed by id.
    /// </summary>
    public static void ShowForcedBackEvent(WW2T ww2t, string actor, Location targetLocation, List<Unit> units) {
        ViewEvent viewEvent = new ViewEvent(targetLocation);
        viewEvent.AddLine();
        viewEvent.AddValue("Moving Stack forced back", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Tried to enter enemy occupied location");
        viewEvent.AddLine();
        viewEvent.AddValue("Random Selected Defender Unit(s) losing concealment:");
        viewEvent.AddLine();
        foreach (Unit unit in ww2t.dice.RandomSelectUnits(units)) {
            if (unit.IsConcealed()) {
                unit.Unconceal();
                unit.Refresh();
                viewEvent.AddValue("#" + unit.id + " ");
            }
        }
        viewEvent.AddLine();
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    /// <summary>
    /// Builds the popup at the origin, naming the target hex coordinates and location id.
    /// </summary>
    public static void ShowMovedOffboardEvent(WW2T ww2t, string actor, Location location, Location targetLocation) {
        ViewEvent viewEvent = new ViewEvent(location);
        viewEvent.AddLine();
        viewEvent.AddValue("Move to Offbard location", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Unit(s) removed from play");
        viewEvent.AddLine();
        viewEvent.AddValue("Hex " + targetLocation.hex.x + "," + targetLocation.hex.y + " Loc #" + targetLocation.id);
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    /// <summary>
    /// Shown at the target location when the moving dummy stack entered an occupied location.
    /// </summary>
    public static void ShowEnteredEnemyOccupiedLocationEvent(WW2T ww2t, string actor, Location location, Location targetLocation) {
        ViewEvent viewEvent = new ViewEvent(location);
        viewEvent.AddLine();
        viewEvent.AddValue("Dummy stack removed", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Entered enemy occupied location");
        viewEvent.AddLine();
        viewEvent.AddValue("Hex " + targetLocation.hex.x + "," + targetLocation.hex.y + " Loc #" + targetLocation.id);
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    /// <summary>
    /// The caller passes the defender as actor, so the nationality shown is the defender's.
    /// </summary>
    public static void ShowDummyStackRemovedEvent(WW2T ww2t, string actor, Location location) {
        ViewEvent viewEvent = new ViewEvent(location);
        viewEvent.AddLine();
        viewEvent.AddValue("Enemy Dummy stack removed", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Enemy entered location");
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

}
