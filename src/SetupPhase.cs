/// <summary>
/// Runs the setup phase. StartPhase grants movement to units, emplaces crewed guns that are off
/// roads and bridges, and creates snipers. It then hands the turn to the side that sets up first
/// and queues a blocking order-of-battle inspection. Each side finishes through EndPhaseCommand,
/// and the turn passes when the active side finishes. Once both sides have finished, EndPhase hides
/// the setup areas, assigns the initial control of hexes and buildings, and moves on to the next
/// phase.
/// </summary>
public class SetupPhase : AbstractPhase
{
	public SetupPhase()
	{
		priority = 160;
	}

	override public void IsInitialized()
	{
	    base.IsInitialized();

		// Registers every rule of this phase with ww2t.
		foreach (Rule rule in rules)
		{
			ww2t.Add(rule);
		}
	}

	override public void StartPhase()
	{
		foreach (Counter counter in ww2t.scenario.counters)
		{
			if (counter.Is(typeof(Unit)))
			{
				Unit unit = (Unit)counter;
				MovementPhase.GrantUnitMF(unit);
			}
			else if (counter.Is(typeof(Gun)))
			{
				Gun gun = (Gun)counter;

				// A gun is emplaced only when it is not on Road or Bridge terrain and is held by a
				// Crew.
				if (!gun.location.terrain.Is(typeof(Road)) &&
				    !gun.location.terrain.Is(typeof(Bridge)) &&
				    gun.isPossessed && gun.isPossessedByInfantry.Is(typeof(Crew)))
				{
					((Gun)counter).Emplace();
				}
			}
		}
        
        CreateSniperCounters();

		ww2t.scenario.actor = ww2t.scenario.setupFirst;
        ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
        
		vM.Log("Setup Phase started");

		ww2t.scenario.QueueEvent(new WW2TInspectScenarioOBEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
	}

	private void CreateSniperCounters()
	{
        // A side gets a sniper only when its sanAttacker or sanDefender value is 2 or more.
        if (ww2t.scenario.sanAttacker >= 2)
        {
            Hex unoccupiedHex = GetFirstUnoccupiedHex();

            Sniper attSniper = new Sniper(
                        ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker),
                        ww2t.scenario.attacker,
                        unoccupiedHex);
            ww2t.scenario.AddSniper(attSniper);
            attSniper.Refresh();
        }

        if (ww2t.scenario.sanDefender >= 2)
        {
            Hex unoccupiedHex = GetFirstUnoccupiedHex();

            Sniper defSniper = new Sniper(
                        ww2t.scenario.GetNationalityBySide(ww2t.scenario.defender),
                        ww2t.scenario.defender,
                        unoccupiedHex);
            ww2t.scenario.AddSniper(defSniper);
            defSniper.Refresh();
        }
	}

    /// <summary>
    /// Walks map.hexagons in order and returns the first onboard hex with no player counters, or
    /// null when every hex is offboard or occupied.
    /// </summary>
    private Hex GetFirstUnoccupiedHex()
    {
        Hex hexToplace = null;

        foreach (Hex hex in ww2t.map.hexagons)
        {
            if (!hex.IsOffboard() && hex.GetPlayerCounters().Count == 0)
            {
                hexToplace = hex;
                break;
            }
        }

        return hexToplace;
    }

	override public void EndPhase()
	{
		foreach (Counter counter in ww2t.scenario.counters)
		{
			if (counter.Is(typeof(SetupArea)))
			{
				counter.HideDuringSetup();
			}
		}

		vM.Log("Setting up controlled hexes/locations/buildings at Scenario start...");
		
		// Hex and Location control management
		bool attackerAllOffboard = true;

		foreach (Unit attUnit in ww2t.scenario.GetUnits(Scenario.SCENARIO_ATTACKER))
		{
			if (attUnit.IsOnboard())
			{
				attackerAllOffboard = false;
				break;
			}
		}

		bool defenderAllOffboard = true;

        foreach (Unit defUnit in ww2t.scenario.GetUnits(Scenario.SCENARIO_DEFENDER))
		{
			if (defUnit.IsOnboard())
			{
				defenderAllOffboard = false;
				break;
			}
		}

		// If only one side has units onboard, that side controls every hex. Otherwise each onboard
		// unit claims its hex, which means that when both sides are fully offboard no control is
		// set.
		if (attackerAllOffboard && !defenderAllOffboard)		// Defender setsup all hexes to have control
		{
			foreach (Hex hex in ww2t.map.hexagons)
				hex.SetControl(Scenario.SCENARIO_DEFENDER);
		}
		else if (defenderAllOffboard && !attackerAllOffboard)	// Attacker setsup all hexes to have control
		{
			foreach (Hex hex in ww2t.map.hexagons)
				hex.SetControl(Scenario.SCENARIO_ATTACKER);
		}
		else
		{
			foreach (Unit attUnit in ww2t.scenario.GetUnits(Scenario.SCENARIO_ATTACKER))
            {
                if (attUnit.IsOnboard())
                {
                    attUnit.hex.SetControl(Scenario.SCENARIO_ATTACKER);

                    if (attUnit.location.terrain.Is(typeof(Building)))
                    {
                        Building attUnitBuilding = (Building)attUnit.location.terrain;

                        // The building is claimed only when ContainsEnemyUnit reports false for
                        // it.
                        if (!attUnitBuilding.ContainsEnemyUnit(Scenario.SCENARIO_DEFENDER))
                            attUnitBuilding.SetControl(Scenario.SCENARIO_ATTACKER);
                    }

                    attUnit.Refresh();
                }
            }

            foreach (Unit defUnit in ww2t.scenario.GetUnits(Scenario.SCENARIO_DEFENDER))
            {
                if (defUnit.IsOnboard())
                {
                    defUnit.hex.SetControl(Scenario.SCENARIO_DEFENDER);

                    if (defUnit.location.terrain.Is(typeof(Building)))
                    {
                        Building defUnitBuilding = (Building)defUnit.location.terrain;

                        if (!defUnitBuilding.ContainsEnemyUnit(Scenario.SCENARIO_ATTACKER))
                            defUnitBuilding.SetControl(Scenario.SCENARIO_DEFENDER);

                    }

                    defUnit.Refresh();
                }
            }
		}
		
		vM.Display("HideSetupPhaseView", null);
		vM.Log("Setup Phase ended");
		// Moves to the next phase only after control has been set and the setup view has been
		// hidden.
		ww2t.scenarioPlayer.NextPhase();
	}

	override public void Test_UI(string actor)
	{
		base.Test_UI(actor);

		// Rule buttons are refreshed only for the local GUI player.
		if (actor == ww2t.guiActor)
			foreach (Rule rule in rules)
				rule.Test_UI(actor);
	}

	override public bool TestCanEndPhase(string actor)
	{
		canEndPhase = base.TestCanEndPhase(actor);
		
		if (canEndPhase)
		{
			// Each side may end setup only once.
			if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
            {
                tooltipEndPhase = TOOLTIP_PHASE_ALREADY_ENDED;
                canEndPhase = false;
			}
			else if (actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase)
			{
                tooltipEndPhase = TOOLTIP_PHASE_ALREADY_ENDED;
				canEndPhase = false;
			}
		}

		return canEndPhase;
	}

    override public void EndPhaseCommand(string actor)
    {
		if (TestCanEndPhase(actor))
		{
			if (actor == ww2t.scenario.attacker)
                ww2t.scenario.attackerHasEndedPhase = true;
			else
				ww2t.scenario.defenderHasEndedPhase = true;

			vM.Log("Setup finished by " + actor);
			vM.Display("DisableButton", new object[] {"End Phase"});

			// When both sides have finished, the phase ends. Otherwise the turn passes to the
			// other side if the active side has finished, and the scenario and UI are tested
			// again.
			if (ww2t.scenario.attackerHasEndedPhase &&
			    ww2t.scenario.defenderHasEndedPhase)
			{
				EndPhase();
			}
			else
            {
				if ((ww2t.scenario.actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase) ||
				    (ww2t.scenario.actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase))
				{
					ww2t.scenario.PassToOtherPlayer(actor);
                    ww2t.scenarioPlayer.Test();
				}

				Test_UI(actor);
			}
		}
		else
		{
			vM.Log(tooltipEndPhase, Game.LOG_TYPE_ERROR);
		}
    }
	
	override public void Refresh()
	{
		// Enables the setup menu for the GUI player before the base refresh.
		vM.Display("EnableScenarioSetupMenu", new object[] {ww2t.guiActor});
		base.Refresh();
	}
}
