using Xunit;

// The Rout and Advance phases and the capitulation, in a hotseat match of the shipped scenario Outpost (OutpostMatch,
// see MovementPhaseTests.cs for the counters and locations).
public class RoutAdvancePhaseTests
{
	static string G = OutpostMatch.GERMAN;
	static string R = OutpostMatch.RUSSIAN;

	[Fact]
	public void VoluntaryBreakLetsTheUnitRoutToTheWoodThenEndRout()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_ROUT);
		// Voluntary break takes one unit; with two selected it is refused.
		m.Select(G, 0, 3, 4);
		m.Refused(Tooltip.TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS, G, "VoluntaryBreak");
		m.Select(G, 0, 4);
		Assert.Contains("Text: Voluntary break Unit to allow for Rout", m.Screen("hover Break"));
		Assert.True(m.Do(G, "VoluntaryBreak"));
		Assert.True(m.Unit(4).isBroken);
		// not adjacent to an enemy: it can rout, it need not
		WW2TMustOrCanRoutEvent rout = Assert.IsType<WW2TMustOrCanRoutEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.False(rout.mustRout);
		Assert.True(m.Unit(4).canRout);
		// Location 21 is not adjacent to squad 4, while the wood 87 is.
		m.Select(G, 21);
		m.Refused(Tooltip.TOOLTIP_ROUT_NOT_ADJACENT, G, "Rout");
		m.Select(G, 87);
		Assert.Contains("Text: Rout Unit", m.Screen("hover Rout"));
		Assert.True(m.Do(G, "Rout"));
		Assert.Equal(87, m.Unit(4).location.id);
		Assert.Equal(2f, m.Unit(4).mfSpent);
		// the other side waits; End Rout ends the event, the unit stays in play
		m.Refused(Tooltip.TOOLTIP_ACTIVE_PLAYER, R, "EndRout");
		Assert.True(m.Do(G, "EndRout"));
		Assert.Null(m.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.True(m.Unit(4).IsInPlay());
		Assert.False(m.Unit(4).canRout);
	}

	[Fact]
	public void SquadWithTwoSWsAbandonsOneBeforeItRoutsWithoutIt()
	{
		// the test's scenario copy: squad 12 in (2,2) holds the LMG 6 beside its MMG 13
		OutpostMatch m = new OutpostMatch(s =>
		{
			// The cut runs from the LMG's id tag to its closing tag, so the replacements touch
			// only that counter's text. They move the LMG to location 18 and hand it to squad 12.
			int i = s.IndexOf("<id>6</id>");
			string lmg = s.Substring(i, s.IndexOf("</Counter>", i) - i);
			return s.Replace(lmg, lmg.Replace("<locationID>11</locationID>", "<locationID>18</locationID>").Replace("<isPossessedBy>2</isPossessedBy>", "<isPossessedBy>12</isPossessedBy>"));
		});
		m.EndPhasesTo(Scenario.PHASE_NAME_ROUT);
		m.Select(G, 0, 12);
		Assert.True(m.Do(G, "VoluntaryBreak"));
		m.Select(G, 86);
		// With two SWs the unit stays at 18 until one is abandoned. The abandon completes the rout
		// to 86; the MMG stays behind unpossessed and the LMG goes along.
		Assert.True(m.Do(G, "Rout"));
		// the rout waits for the abandon
		Assert.Equal(18, m.Unit(12).location.id);
		Assert.Contains("Text: Abandon SW(s) in order to Rout", m.Screen());
		m.Select(G, 0, 13);
		Assert.True(m.Do(G, "AbandonSW"));
		Assert.Equal(86, m.Unit(12).location.id);
		SupportWeapon mmg = (SupportWeapon)m.ww2t.GetCounterByID(13);
		Assert.Equal(18, mmg.location.id);
		Assert.False(mmg.isPossessed);
		Assert.Equal(86, m.ww2t.GetCounterByID(6).location.id);
	}

	[Fact]
	public void LowCrawlOneHexAlongTheRoutPathWithAllMF()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_ROUT);
		m.Select(G, 0, 3);
		Assert.True(m.Do(G, "VoluntaryBreak"));
		// (1,2) is off the path from (1,3) to the wood
		m.Select(G, 10, 3);
		m.Refused(Tooltip.TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH, G, "LowCrawl");
		m.Select(G, 19);
		Assert.Contains("Text: Low Crawl Unit", m.Screen("hover Crawl"));
		Assert.True(m.Do(G, "LowCrawl"));
		Assert.Equal(19, m.Unit(3).location.id);
		// Low crawl moves one hex and spends all MF, 6 here, so neither a further low crawl nor a
		// rout is left.
		Assert.Equal(6f, m.Unit(3).mfSpent);
		Assert.True(m.Unit(3).hasLowCrawled);
		m.Select(G, 87);
		m.Refused(Tooltip.TOOLTIP_ROUT_NOT_ENOUGH_MF, G, "LowCrawl");
		m.Refused(Tooltip.TOOLTIP_ROUT_NOT_ENOUGH_MF, G, "Rout");
		Assert.True(m.Do(G, "EndRout"));
		Assert.True(m.Unit(3).IsInPlay());
	}

	[Fact]
	public void BrokenUnitNextToTheEnemyMustRoutAtThePhaseStartOrIsEliminated()
	{
		// the test's scenario copy: squad 4 broken, in (6,3) next to the Russians in (5,2) and (7,3)
		OutpostMatch m = new OutpostMatch(s =>
		{
			int i = s.IndexOf("<id>4</id>");
			string squad4 = s.Substring(i, s.IndexOf("</Counter>", i) - i);
			// Each Replace does nothing if the shipped values differ. The assertions on the rout
			// event below catch that.
			return s.Replace(squad4, squad4.Replace("<locationID>19</locationID>", "<locationID>51</locationID>")
				.Replace("<isDesperationMorale>false</isDesperationMorale>", "<isDesperationMorale>true</isDesperationMorale>")
				.Replace("<isBroken>false</isBroken>", "<isBroken>true</isBroken>"));
		});
		m.EndPhasesTo(Scenario.PHASE_NAME_ROUT);
		// The must-rout event is raised at the phase start, before any action.
		WW2TMustOrCanRoutEvent rout = Assert.IsType<WW2TMustOrCanRoutEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.Equal(4, rout.routingUnitID);
		Assert.True(rout.mustRout);
		Assert.True(m.Unit(4).mustRout);
		Assert.Contains("Text: Must Rout", m.Screen());
		// surrounded: no rout path without coming nearer or next to the enemy
		m.Select(G, 43, 4);
		m.Refused(Tooltip.TOOLTIP_ROUT_NO_ROUT_PATH, G, "Rout");
		// End Rout asks first, then eliminates the unit
		string screen = m.Screen("click End Rout\\nof Unit");
		Assert.Contains("The unit must still rout and will be eliminated", screen);
		screen = m.Screen("click Yes, eliminate the unit");
		Assert.Contains("Text: Unit #4 failed to Rout", screen);
		Assert.Null(m.Unit(4));
		// The eliminated unit is gone from the counters and kept in unitsKIA.
		Assert.Contains(m.ww2t.scenario.unitsKIA, u => u.id == 4);
	}

	[Fact]
	public void AdvanceIntoAnAdjacentLocationOnceAndTransferTheLMG()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_ADVANCE);
		SupportWeapon lmg = (SupportWeapon)m.ww2t.GetCounterByID(6);
		m.Select(G, 0, 2, 3);
		m.Refused(Tooltip.TOOLTIP_TRANSFER_SW_TWO_UNITS, G, "TransferSW");
		m.Select(G, 0, 2, 3, 6);
		Assert.Contains("Text: Transfer Weapon between the units", m.Screen("hover Transfer\\n Weapon"));
		Assert.True(m.Do(G, "TransferSW"));
		// isPossessedBy holds the id of the holding unit.
		Assert.Equal(3, lmg.isPossessedBy);
		// the stack with the leader advances one location
		m.Select(G, 12, 2, 3, 5);
		Assert.Contains("Text: Advance Unit (even into enemy Location)", m.Screen("hover Advance"));
		Assert.True(m.Do(G, "Advance"));
		Assert.Equal(12, m.Unit(2).location.id);
		Assert.Equal(12, lmg.location.id);
		Assert.True(m.Unit(5).hasAdvanced);
		// Each unit advances once a phase, so a second advance of the same stack, to location 13,
		// is refused.
		m.Select(G, 13);
		m.Refused(Tooltip.TOOLTIP_ADVANCE_UNIT_ALREADY_ADVANCED, G, "Advance");
		// squad 4 advances into the wood, not two hexes, the Russian does not advance
		m.Select(G, 28, 4);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_SELECT_LOC_ADJACENT, G, "Advance");
		m.Select(G, 87);
		Assert.True(m.Do(G, "Advance"));
		Assert.Equal(87, m.Unit(4).location.id);
		m.Select(R, 51, 9);
		m.Refused(Tooltip.TOOLTIP_ACTIVE_PLAYER, R, "Advance");
	}

	[Fact]
	public void CapitulationIsAcceptedOrNotByTheOtherSide()
	{
		OutpostMatch m = new OutpostMatch();
		// A new OutpostMatch starts in the Rally phase.
		Assert.Equal(Scenario.PHASE_NAME_RALLY, m.ww2t.scenario.phaseName);
		Assert.Contains("Text: Offer capitulation, your opponent has to accept it to win the match", m.Screen("hover Capitulate"));
		m.Refused(Tooltip.TOOLTIP_ACTIVE_PLAYER, R, "Capitulate");
		Assert.True(m.Do(G, "Capitulate"));
		// The offer hands the turn to the Russian, who has to answer it.
		Assert.IsType<WW2TConfirmCapitulationEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.Equal(R, m.ww2t.scenario.actor);
		m.Refused(Tooltip.TOOLTIP_ACTIVE_PLAYER, G, "AcceptCapitulation");
		// not accepted: the match goes on with the German
		Assert.True(m.Do(R, "DontAcceptCapitulation"));
		Assert.Null(m.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.Equal(G, m.ww2t.scenario.actor);
		// offered again through the tool bar (with its dialog) and accepted by the Russian at the screen
		string screen = m.Screen("click Capitulate", "click Capitulate");
		Assert.Contains("Text: Confirm and win the match or continue", screen);
		screen = m.Screen("key Tab", "click Accept Capitulation");
		Assert.Contains("Text: Match ended, Scenario Attacker (German) player lost. Thank you for playing WW2T!", screen);
		// The attacker capitulated, so attackerWon is false, and the engine becomes the actor once
		// the match ends.
		Assert.False(m.ww2t.scenario.attackerWon);
		Assert.Equal(WW2T.ACTOR_ENGINE, m.ww2t.scenario.actor);
	}
}
