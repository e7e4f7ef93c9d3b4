/*
 * Runs the rout phase for both sides in turn. StartPhase resets the movement of every unit and
 * queues blocking must-or-can-rout events for the attacker's units. When the attacker ends,
 * EndPhaseCommand passes play and queues the defender's events. SetupUnitCanOrMustRout decides
 * each broken unit's status, records the known enemies it sees and grants rout MF, and EndPhase
 * clears moving stacks and those known-enemy records.
 */
using System;
using System.Collections.Generic;

public class RoutPhase : AbstractPhase {

	public RoutPhase() {
		priority = 120;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		rules.Add(new VoluntaryBreakRule(this));
		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() {
		ww2t.scenario.actor = ww2t.scenario.attacker;
		foreach (Counter counter in ww2t.scenario.counters) {
			if (counter.Is(typeof(Unit))) {
				Unit unit = (Unit)counter;				
				unit.ResetMovement();
			}
		}
		ww2t.scenario.ClearKnownEnemyUnitsDuringRout();
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		SetupUnitsCanOrMustRout(ww2t.scenario.attacker);
	}

	public override void EndPhase() {		
		ww2t.scenario.ResetMovingStacks();
		ww2t.scenario.ClearKnownEnemyUnitsDuringRout();
		vM.Log("Rout Phase ended");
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

	public override Boolean TestCanEndPhase(String actor) {
		canEndPhase = base.TestCanEndPhase(actor);
		if (canEndPhase) {
			if (actor == ww2t.scenario.attacker) {
				if (ww2t.scenario.attackerHasEndedPhase) {
					tooltipEndPhase = TOOLTIP_PHASE_ALREADY_ENDED;
					canEndPhase = false;
				}
			} else if (actor == ww2t.scenario.defender) {
				if (ww2t.scenario.defenderHasEndedPhase) {
					tooltipEndPhase = TOOLTIP_PHASE_ALREADY_ENDED;
					canEndPhase = false;
				}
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
			vM.Log("Phase ended for player " + actor);
			vM.Display("DisableButton", new Object[] { "End Phase"});
			if (ww2t.scenario.attackerHasEndedPhase && ww2t.scenario.defenderHasEndedPhase) {
				EndPhase();
			} else {
				if (ww2t.scenario.attackerHasEndedPhase) {
					ww2t.scenario.PassToOtherPlayer(actor);
					SetupUnitsCanOrMustRout(ww2t.scenario.defender);
					ww2t.scenarioPlayer.Test();
				}
				Test_UI(actor);
			}			
		} else {
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh() {
		vM.Display("EnableScenarioRoutMenu", new Object[] { ww2t.guiActor });
		base.Refresh();
	}

	public void SetupUnitsCanOrMustRout(String routingOwner) {
		foreach (Unit unit in ww2t.scenario.GetUnits(routingOwner)) {
			Boolean mustRout = false;
			Boolean canRout = false;
			SetupUnitCanOrMustRout(unit, ref mustRout, ref canRout);
			if (mustRout || canRout) {
				// Units that neither must nor can rout get no event.
				ww2t.scenario.QueueEvent(new WW2TMustOrCanRoutEvent(WW2TEvent.BLOCKING, unit.owner, unit, mustRout));
			}
		}
	}

	public void SetupUnitCanOrMustRout(Unit u, ref Boolean mustRout, ref Boolean canRout) {
		// Only broken units that are in play and not in melee are considered; all others are not
		// refreshed.
		if (u.isBroken && !u.isInMelee && u.IsInPlay()) {
			// Adjacency to a known armed enemy forces a rout even when the unit is pinned.
			if (u.IsADJACENTToKnownArmedEnemy()) {
				mustRout = true;
			} else if (!u.isPinned) {
				Boolean inLOSOfKnownEnemy = false;
				// On open ground, being in LOS and normal range of a known enemy forces a rout
				// unless the unit has low crawled.
				if (!mustRout && u.hex.IsOpenGroundForMovement()) {
					inLOSOfKnownEnemy = u.IsInLOSAndNormalRangeOfKnownEnemy();
					if (inLOSOfKnownEnemy
						&& !u.hasLowCrawled) {
						mustRout = true;
					}
				}
			}
			if (!mustRout && !u.hasLowCrawled && !u.isPinned) {
				// A unit not forced to rout may still rout if it has desperation morale or has
				// already spent MF, provided it is neither pinned nor low crawled.
				if (u.isDesperationMorale || u.mfSpent > 0) {
					canRout = true;
				}
			}
			if (canRout || mustRout) {
				List<LOSUnit> unitsInLOS = ww2t.scenario.GetListOfUnitsInLOSOf(u);
				foreach (LOSUnit losUnit in unitsInLOS) {
					// Each known enemy in LOS is recorded once per routing unit.
					if (losUnit.unit.IsKnownEnemy() && !ww2t.scenario.IsOrWasKnownEnemyDuringRout(u, losUnit.unit)) {
						ww2t.scenario.AddKnownEnemyDuringRout(u, losUnit.unit);
					}
				}
				GrantUnitMF(u);
			}
			u.Refresh();
		}
	}

	public static void GrantUnitMF(Unit u) {
		// MF is set only before any is spent: 6, or 3 for a wounded SMC.
		if (u.mfSpent == 0) {
			u.mf = 6;
			if (u.Is(typeof(SMC))) {
				SMC smc = (SMC)u;
				if (smc.isWounded) {
					smc.mf = 3;
				}
			}
		}
		u.Refresh();
	}
}
