/*
 * Runs the attacker's movement phase. StartPhase readies the attacker's units and clears per-phase
 * records, and the registered rules act during the phase. EndPhaseCommand lets only the attacker
 * close it, and EndPhase then finishes moving stacks, removes residual firepower and smoke
 * grenades, resets units that moved and frees support weapons. The static GrantMFWouldBeBonuses
 * previews the cost and bonuses of a selected move by writing only WouldBe fields, while
 * GrantUnitMF sets a unit's base MF. Moving stacks are reset at both start and end of the phase.
 */
using System;
using System.Collections.Generic;

public class MovementPhase : AbstractPhase {

	public MovementPhase() {
		priority = 150;
	}

	/// <summary>
	/// The base runs first, then the rule list is built; Test_UI later walks the rules in this
	/// order, and each rule is also registered with ww2t.
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		rules.Add(new MovementRule(this));
		rules.Add(new AssaultMovementRule(this));
		rules.Add(new BypassRule(this));
		rules.Add(new DoubleTimeRule(this));
		rules.Add(new RecoverWeaponRule(this));
		rules.Add(new PlaceDCRule(this));
		rules.Add(new DropSWRule(this));
		rules.Add(new SearchRule(this));
		rules.Add(new PlaceSmokeRule(this));
		rules.Add(new DashRule(this));
		rules.Add(new PushGunRule(this));
		rules.Add(new ClaimWARule(this));
		rules.Add(new ForfeitWARule(this));
		rules.Add(new CrestRule(this));
		rules.Add(new DeclareEntrenchRule(this));
		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() {
		ww2t.scenario.actor = ww2t.scenario.attacker;
		foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.attacker)) {
			// Exhaustion is moved into wasExhausted so that EndPhase can still pick out these
			// units for a movement reset even if they spend no MF.
			if (unit.isExhausted) {
				unit.wasExhausted = true;
				unit.isExhausted = false;
			}
			unit.ResetMovement();
		}
		ww2t.scenario.infantryRecoveryAttempts.Clear();
		ww2t.scenario.ResetMovingStacks();
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
	}

	public override void EndPhase() {
		// Previous moving stacks are closed before the loop, so the mfSpent values read below are
		// final.
		ww2t.scenario.EndMovesOfAllPreviousMovingStacks();
		// An array copy is iterated because RemoveCounter is called inside the loop.
		foreach (Counter counter in ww2t.scenario.counters.ToArray()) {
			if (counter.Is(typeof(ResidualFirepower))) {
				ResidualFirepower residualFirepower = (ResidualFirepower)counter;
				ww2t.scenario.RemoveCounter(residualFirepower);
			} else if (counter.Is(typeof(SmokeGrenade))) {
				SmokeGrenade smokeGrenade = (SmokeGrenade)counter;
				ww2t.scenario.RemoveCounter(smokeGrenade);
			} else if (counter.Is(typeof(Unit))) {
				Unit unit = (Unit)counter;
				// Only attacker units that spent MF or began the phase exhausted are reset and
				// refreshed.
				if (unit.owner == ww2t.scenario.attacker) {
					Boolean resetMovement = false;
					if (unit.mfSpent > 0 || unit.wasExhausted) {
						unit.wasExhausted = false;
						unit.ResetMovement();
						resetMovement = true;
					}
					if (resetMovement) {
						unit.Refresh();
					}
				}
			} else if (counter.Is(typeof(SupportWeapon))) {
				SupportWeapon gun = (SupportWeapon)counter;
				// A covered arc stays fixed only while the gun is held by pinned infantry; an
				// unpossessed gun with an arc is always unfixed.
				if (gun.HasCoveredArc()) {
					if (gun.isPossessed) {
						if (!gun.isPossessedByInfantry.isPinned) {
							gun.UnfixCoveredArc();
						}
					} else {
						gun.UnfixCoveredArc();
					}					
				}
				if (gun.hasFireLane) {
					gun.RemoveFireLane();
					gun.Refresh();
				}
			}
		}
		ww2t.scenario.ResetMovingStacks();
		vM.Display("ClearLineOfSights");
		vM.Log("Movement Phase ended");
		ww2t.scenarioPlayer.NextPhase();
	}

	public override void Test_UI(String actor) {
		base.Test_UI(actor);
		if (actor == ww2t.guiActor) {
			foreach (Rule rule in rules) {
				rule.Test_UI(actor);
			}
		}
	}

	/// <summary>
	/// Fills the WouldBe fields of the actor's selected units to preview a move into the selected
	/// location, without spending anything. Costs are computed per unit, but road, portage and
	/// leader bonuses are previewed only outside rout and only when all units start from one
	/// location.
	/// </summary>
	public static void GrantMFWouldBeBonuses(WW2T ww2t, String actor) {
		Boolean rout = ww2t.scenario.phaseName == Scenario.PHASE_NAME_ROUT;
		List<Unit> units = ww2t.selection.GetUnits(actor, actor);
		if (units.Count > 0) {
			Int32 numberOfGoodOrderPP = 0;
			Location fromHex = null;
			Location toHex = null;
			List<Leader> goodOrderLeaders = new List<Leader>();
			List<MMC> goodOrderMMCs = new List<MMC>();
			Boolean sameStartOrEnd = true;
			Boolean roadBonusCouldApply = false;
			StackingLimit stackingLimit = null;
			toHex = ww2t.selection.GetLocation(actor);
			if (toHex != null) {
				stackingLimit = toHex.GetStackingLimit(actor);
				stackingLimit.ResetSimulation();
			}
			foreach (Unit u in units) {
				u.mfRoadBonusWouldBe = 0;
				u.mfCostWouldBe = 0;
				// The first unit fixes the start location; a unit from another location stops the
				// loop and blocks every bonus below.
				if (fromHex == null) {
					fromHex = u.location;
				} else if (fromHex != u.location) {
					sameStartOrEnd = false;
					break;
				}
				roadBonusCouldApply = false;
				if (toHex != null) {
					Int32 assaultMoveCount = ww2t.selection.GetHexSides(actor).Count;
					Single stackMF = stackingLimit.SimulateAddCounter(u);
					if (assaultMoveCount > 0) {
						// Assault movement across one or two hexsides costs 1 and across more
						// costs 2, plus the stacking cost; for example, three hexsides with a
						// stackMF of 0.5 give 2.5.
						u.mfCostWouldBe = (assaultMoveCount <= 2 ? 1 : 2) + stackMF;
					} else {
						// The road bonus needs a road destination, no rubble at either end, and a
						// road hexside in the direction of travel.
						if (!rout && toHex.terrain.Is(typeof(Road)) && !toHex.HasRubble() && !u.location.HasRubble()) {
							LocationDirection ld = fromHex.GetLocationDirectionTo(toHex);
							HexSide hs = u.hex.GetHexSideByDirection((Direction)ld);
							if (hs != null && hs.terrain.Is(typeof(Road))) {
								roadBonusCouldApply = true;
							}
						}
						u.mfCostWouldBe = ww2t.terrainChart.GetMF(u.location, toHex, u) + stackMF;
					}
					u.Refresh();
				}
				if (!rout) {
					if (u.Is(typeof(Leader))) {
						Leader smc = (Leader)u;
						if (smc.IsInGoodOrder() && !smc.hasMoveEnded && !smc.isPinned) {
							goodOrderLeaders.Add(smc);
							// Each good-order leader with a pp of 0 can later give one MMC that
							// has a portage malus a PP bonus.
							if (smc.pp == 0) {
								numberOfGoodOrderPP++;
							}
						}
					} else if (u.Is(typeof(MMC))) {
						MMC mmc = (MMC)u;
						mmc.mfLeaderBonusWouldBe = 0;
						mmc.ppLeaderBonusWouldBe = 0;
						if (mmc.IsInGoodOrder() && !mmc.hasMoveEnded && !mmc.isPinned) {
							goodOrderMMCs.Add(mmc);
						}
					}
				}
			}
			if (!rout && sameStartOrEnd) {
				MovingStackQuery query = ww2t.scenario.QueryMovingStack(units);
				// A stack that mixes newly added and earlier units and has spent movement MF gets
				// no bonus preview at all.
				if (query.containsNewUnit && query.containsOldUnit && !query.hasSpentNonMovementMFOnly) {
					return;
				}
				foreach (MMC mmc in goodOrderMMCs) {
					GrantMFWouldBeRoadBonus(mmc, roadBonusCouldApply);
					GrantMFWouldBePPMalus(mmc);
					if (goodOrderLeaders.Count > 0) {
						// 2 MF is previewed only if the MMC holds no leader bonus and has spent
						// none; a bonus it already holds is previewed as it stands.
						if (mmc.mfLeaderBonus == 0) {
							if (mmc.mfLeaderBonusSpent == 0) {
								mmc.mfLeaderBonusWouldBe = 2;
								mmc.Refresh();
							}
						} else {
							mmc.mfLeaderBonusWouldBe = mmc.mfLeaderBonus;
							mmc.Refresh();
						}
						Single ppmfMalus = mmc.GetPPMFMalus();
						if (ppmfMalus > 0 && numberOfGoodOrderPP > 0) {
							if (mmc.ppLeaderBonus == 0) {
								if (mmc.ppLeaderBonusSpent == 0) {
									mmc.ppLeaderBonusWouldBe = 1;
									mmc.Refresh();
								}
							} else {
								mmc.ppLeaderBonusWouldBe = mmc.ppLeaderBonus;
								mmc.Refresh();
							}
							// Each qualifying leader serves one MMC, so two such leaders cover at
							// most two MMCs with a malus.
							numberOfGoodOrderPP--;
						}
					}
				}
				foreach (Leader leader in goodOrderLeaders) {
					GrantMFWouldBeRoadBonus(leader, roadBonusCouldApply);
					GrantMFWouldBePPMalus(leader);
				}
			}
		}
	}

	private static void GrantMFWouldBePPMalus(Infantry infantry) {
		Single ppMalus = infantry.GetPPMFMalus();
		// A new malus is previewed only when none is held yet; once one is held, it is shown
		// instead of the recomputed value.
		if (infantry.ppMalus == 0 && ppMalus > 0) {
			infantry.ppMalusWouldBe = ppMalus;
			infantry.Refresh();
		} else {
			infantry.ppMalusWouldBe = infantry.ppMalus;
			infantry.Refresh();
		}
	}

	private static void GrantMFWouldBeRoadBonus(Unit u, Boolean roadBonusCouldApply) {
		if (roadBonusCouldApply) {
			// The bonus stays open only if no hexside has been passed yet or every passed hexside
			// was on road or offboard.
			if ((u.HexSidesPassed() > 0 && u.HexSidesPassed() == u.HexSidesPassedOnRoadOrOffboard()) || u.HexSidesPassed() == 0) {
				if (u.mfRoadBonus == 0) {
					if (u.mfRoadBonusSpent == 0) {
						u.mfRoadBonusWouldBe = 1;
						u.Refresh();
					}
				} else {
					u.mfRoadBonusWouldBe = u.mfRoadBonus;
					u.Refresh();
				}
			}
		}
	}

	/// <summary>
	/// Sets the base MF of an able unit that has not yet moved: 6 for a leader (3 if wounded), 4
	/// for an MMC and 6 for a dummy. Units that fired, are broken, pinned, immobilized or in melee
	/// are left unchanged and not refreshed.
	/// </summary>
	public static void GrantUnitMF(Unit u) {
		if (!u.hasPrepFired			
			&& !u.isBoundingFire
			&& !u.isBroken
			&& !u.isPinned
			&& !u.isTemporarilyImmobilized
			&& !u.isInMelee) {
			if (u.Is(typeof(Leader))) {
				Leader leader = (Leader)u;
				if (!leader.hasMoveEnded && leader.mfSpent == 0) {
					if (leader.isWounded) {
						leader.mf = 3;
					} else {
						leader.mf = 6;
					}
				}
			} else if (u.Is(typeof(MMC))) {
				MMC mmc = (MMC)u;
				if (!mmc.hasMoveEnded && mmc.mfSpent == 0) {
					mmc.mf = 4;
				}
			} else if (u.Is(typeof(Dummy))) {
				Dummy dummy = (Dummy)u;
				if (!dummy.hasMoveEnded && dummy.mfSpent == 0) {
					dummy.mf = 6;
				}
			}
			u.Refresh();
		}
	}

	/// <summary>
	/// The checks run in order and stop at the first failure, so the tooltip names that failure:
	/// the defender can never end this phase, the attacker can end it only once, and never while a
	/// bypass or dash stack is unfinished.
	/// </summary>
	public override Boolean TestCanEndPhase(String actor) {
		canEndPhase = base.TestCanEndPhase(actor);
		if (canEndPhase) {
			if (actor == ww2t.scenario.defender) {
				tooltipEndPhase = Tooltip.TOOLTIP_ACTIVE_PLAYER;
				canEndPhase = false;
			} else if (actor == ww2t.scenario.attacker) {
				if (ww2t.scenario.attackerHasEndedPhase) {
					tooltipEndPhase = TOOLTIP_PHASE_ALREADY_ENDED;
					canEndPhase = false;
				}
			}
		}
		if (canEndPhase) {
			MovingStack stackStillBypassing = ww2t.scenario.GetLastUnfinishedBypassStack();
			if (stackStillBypassing != null) {
				tooltipEndPhase = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
				canEndPhase = false;
			}
		}
		if (canEndPhase) {
			MovingStack stackStillDashing = ww2t.scenario.GetLastUnfinishedDashStack();
			if (stackStillDashing != null) {
				tooltipEndPhase = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
				canEndPhase = false;
			}
		}
		return canEndPhase;
	}

	public override void EndPhaseCommand(String actor) {
		if (TestCanEndPhase(actor)) {
			if (actor == ww2t.scenario.attacker) {
				ww2t.scenario.attackerHasEndedPhase = true;
			} else {
				ww2t.scenario.defenderHasEndedPhase = true;
			}
			vM.Display("DisableButton", new Object[] { "End Phase" });
			// Only the attacker's flag ends the phase; otherwise the UI is tested again.
			if (ww2t.scenario.attackerHasEndedPhase) {
				EndPhase();
			} else {
				Test_UI(actor);
			}
		} else {
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh() {
		vM.Display("EnableScenarioMovementMenu", new Object[] { ww2t.guiActor });
		base.Refresh();
	}
}
