/*
 * Runs the advance phase, in which the attacker acts. When the phase starts, units in play have
 * their movement reset and lose canRout. Only the attacker may end the phase. When it ends, units
 * that advanced and support weapons that moved are reset, moving stacks are cleared, and the
 * scenario player moves on. Its six rules are created in IsInitialized and each is passed to
 * ww2t.Add.
 */
using System;

public class AdvancePhase : AbstractPhase
{

	public AdvancePhase()
	{
		this.priority = 110;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		// Rules go straight into the list instead of through AddRule, so the loop below does the
		// ww2t.Add for each of them.
		rules.Add(new AdvanceRule(this));
		rules.Add(new TransferSWRule(this));
		rules.Add(new DropSWRule(this));
		rules.Add(new ClaimWARule(this, null));
		rules.Add(new ForfeitWARule(this, null));
		rules.Add(new CrestRule(this));
		foreach (Rule r in rules)
		{
			this.ww2t.Add(r);
		}
	}

	/** Setup everything required to start the advance phase */
	public override void StartPhase()
	{
		ww2t.scenario.actor = ww2t.scenario.attacker;
		foreach (Counter c in ww2t.scenario.counters.ToArray())
		{
			if (c.Is(typeof(Unit)))
			{
				Unit u = (Unit)c;
				if(u.IsInPlay())
                {
					// canRout is cleared for every unit in play at the start of the phase, not
					// only for units that will advance.
					u.canRout = false;
					u.ResetMovement();
					u.Refresh();
				}
			}
		}
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		vM.Log("Advance Phase started");
	}
	/** Cleanup everything after the advance phase is ended */
	public override void EndPhase()
	{
		foreach (Counter c in ww2t.scenario.counters)
		{
			if (c.Is(typeof(Unit)))
			{
				Unit u = (Unit)c;
				if (u.hasAdvanced)
				{
					u.ResetMovement();
					u.Refresh();
				}
			}
			else if(c.Is(typeof(SupportWeapon)))
            {
				SupportWeapon sw = (SupportWeapon)c;
                if (sw.hasMoved)
                {
					sw.hasMoved = false;
					sw.Refresh();
				}
            }
		}
		ww2t.scenario.ResetMovingStacks();
		vM.Log("Advance Phase ended");
		// NextPhase is called last, after all counters and stacks are reset.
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
			/* You always must end your phase. Disallow finishing the phase for the defender.. */
			if (actor == ww2t.scenario.defender)
			{
				this.tooltipEndPhase = AbstractPhase.TOOLTIP_CANNOT_END_PHASE;
				canEndPhase = false;
			}
			else if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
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

			// The attacker ending is enough to finish the phase; the defender flag is not
			// consulted.
			if (ww2t.scenario.attackerHasEndedPhase)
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
			// On failure, the reason left by TestCanEndPhase is logged as an error.
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh()
    {
		vM.Display("EnableScenarioAdvanceMenu", new System.Object[] {ww2t.guiActor});
		base.Refresh();
	}
}
