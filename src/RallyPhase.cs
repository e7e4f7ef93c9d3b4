/*
 * Runs a rally phase that both sides must end. StartPhase clears the per-phase attempt records and
 * fire groups, probes for a wind change and announces the reinforcements due this turn.
 * EndPhaseCommand records each side's end and passes play to the other side once the attacker has
 * ended. EndPhase then settles desperation morale for every unit and clears the attacker's field
 * promotion.
 */
using System;

public class RallyPhase : AbstractPhase {

	public RallyPhase() {
		priority = 170;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		rules.Add(new RallyRule(this));
		rules.Add(new SelfRallyRule(this));
		rules.Add(new TransferSWRule(this));
		rules.Add(new RecoverWeaponRule(this));
		rules.Add(new RepairSWRule(this));
		rules.Add(new DeploySquadRule(this));
		rules.Add(new RecombineHalfSquadRule(this));
		rules.Add(new SetupUnitRule(this));
		rules.Add(new SetupAssignSWRule(this));
		rules.Add(new ClaimWARule(this));
		rules.Add(new ForfeitWARule(this));
		rules.Add(new NameUnitRule(this));
		rules.Add(new CapitulateRule(this));
		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() {
		// The attacker acts first, and the defender gets play only after the attacker ends.
		ww2t.scenario.actor = ww2t.scenario.attacker;
		ww2t.scenario.infantriesAttemptedRally.Clear();
		ww2t.scenario.infantriesAttemptedDeploy.Clear();
		ww2t.scenario.infantriesAttemptedRecombine.Clear();
		ww2t.scenario.infantrySWRepairAttempts.Clear();
		ww2t.scenario.infantryRecoveryAttempts.Clear();
		ww2t.scenario.ResetFireGroups();
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		ww2t.scenario.ecConditions.ProbeWindChange();

		foreach (Counter counter in ww2t.scenario.counters) {
			if (counter.Is(typeof(Unit))) {
				Unit unit = (Unit)counter;
				// Only offboard units whose setup turn is the current turn are announced; nothing
				// is placed here.
				if (unit.IsOffboard() && unit.setupCondition.turn == ww2t.scenario.turn) {
					ViewEvent viewEvent = new ViewEvent(unit.location);
					viewEvent.AddLine();
					viewEvent.AddValue("Reinforcements");
					viewEvent.AddValue(unit.nationality, UnityEngine.Color.blue);
					viewEvent.AddLine();
					viewEvent.AddValue("Unit " + unit.GetNameAndID() + " in Hex " + unit.hex.x + "," + unit.hex.y);	
					viewEvent.AddLine();
					viewEvent.AddValue("Setup in its Setup Area and enter in Movement");
					ww2t.game.vM.Display("ShowEvent", new Object[] { viewEvent });
				}
			}
		}
	}

	public override void EndPhase() {
		foreach (Counter counter in ww2t.scenario.counters) {
			if (counter.Is(typeof(Unit))) {
				Unit unit = (Unit)counter;
				if (unit.isDesperationMorale) {
					// Desperation morale is kept only next to a known armed enemy; otherwise it is
					// lost and reported.
					if (unit.IsADJACENTToKnownArmedEnemy()) {
						unit.Report(ReportEvent.DM_KEPT_ID);
					} else {
						unit.isDesperationMorale = false;
						unit.Refresh();
						unit.Report(ReportEvent.DM_LOSS_ID);
					}
				}
			}
		}
		// This is reset so that a field promotion from this phase does not carry over.
		ww2t.scenario.attackerFieldPromotionMMC = Counter.NONE;
		vM.Log("Rally Phase ended");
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
			// Each side may end the phase once; a second attempt is refused with the already-ended
			// tooltip.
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
			vM.Display("DisableButton", new Object[] { "End Phase"});
			// EndPhase runs only when both flags are set. If only the attacker has ended, play
			// passes to the other player and the scenario player is tested. If the defender ends
			// first, only the UI is tested again.
			if (ww2t.scenario.attackerHasEndedPhase && ww2t.scenario.defenderHasEndedPhase) {
				EndPhase();
			} else {
				if (ww2t.scenario.attackerHasEndedPhase) {
					ww2t.scenario.PassToOtherPlayer(actor);
					ww2t.scenarioPlayer.Test();
				}
				Test_UI(actor);
			}
		} else {
			UnityEngine.Debug.Log("tooltip " + tooltipEndPhase);
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh() {
		vM.Display("EnableScenarioRallyMenu", new Object[] { ww2t.guiActor });
		base.Refresh();
	}
}
