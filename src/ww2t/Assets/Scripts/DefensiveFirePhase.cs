/*
 * Runs the defensive fire phase, in which the defender acts and only the defender may end the
 * phase. Ending clears first-fire and final-fire flags on units and weapons, unfixes
 * support-weapon covered arcs, clears gun intensive fire and line-of-sight displays, and then
 * hands over to the next phase. Its seven rules are created in IsInitialized and each is passed to
 * ww2t.Add.
 */
using System;
using UnityEngine;

public class DefensiveFirePhase : AbstractPhase
{

	public DefensiveFirePhase()
	{
		this.priority = 140;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		rules.Add(new FinalFireRule(this));
		rules.Add(new ThrowDCRule(this, null));
		rules.Add(new DisassembleSWRule(this, null));
		rules.Add(new ReassembleSWRule(this, null));
		rules.Add(new ChangeCARule(this));
		rules.Add(new ForfeitWARule(this, null));
		rules.Add(new ChangeAmmoRule(this, null));
		foreach (Rule r in rules)
		{
			this.ww2t.Add(r);
		}
	}

	/** Setup everything required to start the fire phase */
	public override void StartPhase()
	{
		// Unlike the other phases shown, the defender is the acting side here.
		ww2t.scenario.actor = ww2t.scenario.defender;
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		vM.Log("Defensive Fire Phase started");
	}
	/** Cleanup everything after the fire phase is ended */
	public override void EndPhase()
	{
		foreach (Counter c in ww2t.scenario.counters)
		{
			if (c.Is(typeof(Unit)))
			{
				bool refresh = false;
				Unit u = (Unit)c;
				// Both fire flags are cleared together; the unit is refreshed only if either one
				// was set.
				if (u.hasFirstFired || u.hasFinalFired)
				{
					u.hasFirstFired = false;
					u.hasFinalFired = false;
					refresh = true;
				}
				if (refresh)
				{
					u.Refresh();
				}
			}
			else if(c.Is(typeof(Weapon)))
			{
				Weapon w = (Weapon)c;
				if (w.hasFirstFired || w.hasFinalFired)
                {
					w.hasFirstFired = false;
					w.hasFinalFired = false;
					w.Refresh();
                }
				// Covered arcs and intensive fire are reset for every weapon, whether or not it
				// fired.
				if (w.Is(typeof(SupportWeapon)))
				{
					SupportWeapon sw = (SupportWeapon)w;
					if (sw.HasCoveredArc())
					{
						sw.UnfixCoveredArc();
					}
				}
				else if (w.Is(typeof(Gun)))
				{
					Gun g = (Gun)w;
					g.hasIntensiveFired = false;
				}
			}
		}
		vM.Display("ClearLineOfSights");
		vM.Log("Defensive Fire Phase ended");
		ww2t.scenarioPlayer.NextPhase();
	}

	public override void Test_UI(String actor)
	{
		base.Test_UI(actor);
		if (actor == ww2t.guiActor)
		{
			foreach (Rule r in rules)
			{
				r.Test_UI(actor);
			}
		}
	}

	public override bool TestCanEndPhase(String actor)
	{
		canEndPhase = base.TestCanEndPhase(actor);
		if (canEndPhase)
		{
			// The attacker is always refused; the defender is refused only after they have already
			// ended the phase once.
			if (actor == ww2t.scenario.attacker)
			{
				this.tooltipEndPhase = AbstractPhase.TOOLTIP_CANNOT_END_PHASE;
				canEndPhase = false;
			}
			else if (actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase)
			{
				this.tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
				canEndPhase = false;
			}
		}
		return canEndPhase;
	}

	public override void EndPhaseCommand(String actor)
	{
		if (TestCanEndPhase(actor))
		{
			if (actor == ww2t.scenario.attacker)
			{
				ww2t.scenario.attackerHasEndedPhase = true;
			}
			else
			{
				ww2t.scenario.defenderHasEndedPhase = true;
			}
			vM.Log("Phase ended for player " + actor);
			vM.Display("DisableButton", new System.Object[] { "End Phase" });

			// Only the defender's flag decides whether the phase ends.
			if (ww2t.scenario.defenderHasEndedPhase)
			{
				EndPhase();
			}
			else
			{
				Test_UI(actor);
			}

		}
		else
		{
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh()
	{
		vM.Display("EnableScenarioDefensiveFireMenu", new System.Object[] { ww2t.guiActor });
		base.Refresh();
	}
}
