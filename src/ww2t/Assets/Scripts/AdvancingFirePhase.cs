/*
 * Runs the advancing fire phase for the attacker. At the start, under a mild breeze, each smoke
 * shell spawns drifted smoke counters downwind. At the end, fire flags on units and weapons are
 * cleared, support weapons lose any fixed covered arc, guns lose intensive-fire status, and lines
 * of sight are cleared before the scenario player moves on. The attacker may not end the phase
 * while one of their demolition charges is still operably placed.
 */
using System;
using UnityEngine;

public class AdvancingFirePhase : AbstractPhase
{

	public AdvancingFirePhase()
	{
		this.priority = 130;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		rules.Add(new AdvancingFireRule(this));
		rules.Add(new ResolvePlacedDCRule(this));
		rules.Add(new ThrowDCRule(this, null));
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
		ww2t.scenario.actor = ww2t.scenario.attacker;

		// Smoke drift happens only with a mild breeze; any other wind force leaves smoke where it
		// is.
		if (ww2t.scenario.ecConditions.windForce == WindForce.MildBreeze)
        {
			HexCubeCoord windDirection = HexCubeCoord.CUBE_DIRECTIONS[(int)ww2t.scenario.ecConditions.windDirection];
			// Counters are added inside this loop, so it walks a copy rather than the live
			// collection.
			foreach (Counter c in ww2t.scenario.counters.ToArray())
			{
				if (c.Is(typeof(SmokeShell)))
				{
					SmokeShell smokeShell = (SmokeShell)c;
					// Adds one drifted counter per point of strength, i steps downwind. For
					// example, a strength 2 shell in hex H adds counters in H+dir and H+2*dir. A
					// step that lands off the map (null hex) is skipped, but later steps are still
					// tried.
					for (int i = 1; i <= (int)smokeShell.strength; i++)
					{
						HexCubeCoord addVector = HexCubeCoord.SCALE(windDirection, i);
						HexCubeCoord hexCubeCoord = HexCubeCoord.ADD(smokeShell.hex.cubeCoord, addVector);
						Hex hex = ww2t.map.GetHexByCubeCoord(hexCubeCoord);
						if (hex != null)
						{
							SmokeDrifted smokeDrifted = new SmokeDrifted(hex.GetLocation().id, smokeShell);
							ww2t.scenario.AddCounter(smokeDrifted);
						}
					}
					smokeShell.RestartAnimation();
				}
			}
        }

		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
		vM.Log("Advancing Fire Phase started");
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
				if (u.hasPrepFired || u.isBoundingFire)
				{
					u.hasPrepFired = false;
					u.isBoundingFire = false;					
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
				if (w.hasPrepFired || w.isBoundingFire)
                {
					w.hasPrepFired = false;
					w.isBoundingFire = false;
					w.Refresh();
                }
				// Covered arcs and intensive fire are reset even when the weapon did not fire this
				// phase.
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
		vM.Log("Advancing Fire Phase ended");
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
		// These checks run even if the base test failed, so their tooltip replaces the base one.
		// The defender is always refused.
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

		if (canEndPhase)
        {
			// Any operably placed demolition charge owned by the attacker blocks ending. The loop
			// does not stop early, so each match sets the same tooltip.
			foreach (Counter c in ww2t.scenario.counters)
			{
				if (c.Is(typeof(DemolitionCharge)))
				{
					DemolitionCharge dc = (DemolitionCharge)c;
					if (dc.owner == ww2t.scenario.attacker && dc.isOperablyPlaced)
					{
						this.tooltipEndPhase = Tooltip.TOOLTIP_ADV_RESOLVE_PLACED_DC_BEFORE_END_PHASE;
						canEndPhase = false;
					}																
				}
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

			// Only the attacker's flag decides whether the phase ends.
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
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
	}

	public override void Refresh()
	{
		vM.Display("EnableScenarioAdvancingFireMenu", new System.Object[] { ww2t.guiActor });
		base.Refresh();
	}
}
