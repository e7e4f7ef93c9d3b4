/*
 * Runs the attacker's prep fire phase. StartPhase disperses or removes the attacker's smoke shells
 * and clears each gun's ammunition and covered-arc change marks, and the rules registered in
 * IsInitialized act during the phase. Once the attacker ends the phase, EndPhase frees covered
 * arcs and clears the mopped-up building record before moving on.
 */
using System;

public class PrepFirePhase : AbstractPhase {

	public PrepFirePhase() {
		priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		rules.Add(new PrepFireRule(this));
		rules.Add(new OpportunityFireRule(this));
		rules.Add(new ThrowDCRule(this));
		rules.Add(new MopUpRule(this));
		rules.Add(new DisassembleSWRule(this));
		rules.Add(new ReassembleSWRule(this));
		rules.Add(new ChangeCARule(this));
		rules.Add(new ForfeitWARule(this));
		rules.Add(new DigFoxholeRule(this));
		rules.Add(new ChangeAmmoRule(this));
		foreach (Rule rule in rules) {
			ww2t.Add(rule);
		}
	}

	public override void StartPhase() {
		ww2t.scenario.actor = ww2t.scenario.attacker;
		// An array copy is iterated because shells may be removed during the loop.
		foreach (Counter counter in ww2t.scenario.counters.ToArray()) {
			if (counter.Is(typeof(SmokeShell))) {
				SmokeShell smokeShell = (SmokeShell)counter;
				if (smokeShell.owner == ww2t.scenario.attacker) {
					// Original shells disperse; the attacker's shells of any other type are
					// removed.
					if (smokeShell.type == SmokeShell.TYPE_ORIGINAL) {
						smokeShell.Disperse();
					} else {
						ww2t.scenario.RemoveCounter(smokeShell);	
					}
				}
			}
			else if (counter.Is(typeof(Gun))) {
				// Guns of both sides are reset, so lastAmmoUsed and hasChangedCA start fresh each
				// prep fire phase.
				Gun gun = (Gun)counter;
				gun.lastAmmoUsed = Gun.AMMO_NOT_USED;
				gun.hasChangedCA = false;
				gun.Refresh();
			}
		}
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		vM.Log("Prep Fire Phase started");
	}

	public override void EndPhase() {
		foreach (Counter counter in ww2t.scenario.counters.ToArray()) {
			if (counter.Is(typeof(SupportWeapon))) {
				SupportWeapon gun = (SupportWeapon)counter;
				if (gun.HasCoveredArc()) {
					// As in movement, an arc held by pinned infantry stays fixed.
					if (gun.isPossessed) {
						if (!gun.isPossessedByInfantry.isPinned) {
							gun.UnfixCoveredArc();
						}
					} else {
						gun.UnfixCoveredArc();
					}					
				}
			}
		}
		// This is cleared at the end so that mop-up records do not carry into the next prep fire
		// phase.
		ww2t.scenario.buildingsMoppedUp.Clear();
		vM.Display("ClearLineOfSights");
		vM.Log("Prep Fire Phase ended");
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
			// The defender can never end this phase, and the attacker can end it only once.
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
			// Only the attacker's end triggers EndPhase.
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
		vM.Display("EnableScenarioPrepFireMenu", new Object[] { ww2t.guiActor });
		base.Refresh();
	}
}
