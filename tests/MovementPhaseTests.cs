using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// A hotseat match of the shipped scenario Outpost (map Village), started through the Harness as a player does; the
// setup is committed as the scenario places it and the phases are ended with WW2T.Do, as the tool bar's End Phase does.
// German (scenarioAttacker): squads 2 (holds LMG 6) and 3 and leader 5 in hex (1,3) location 11, squad 4 in (2,3) 19,
// squad 12 (holds MMG 13) in (2,2) 18. Russian (scenarioDefender): squad 7 (holds MMG 11) and leader 10 in the stone
// building (5,2) 90, crew 14 with the 76mm gun 15 outside it in 42, squad 8 in the wooden building (6,4) 92, squad 9 in
// (7,3) 59. Open ground location of hex (x,y): x*8+y; road (4,y): 79+y; wood (3,2) 86, (3,3) 87; gully (1,1) 93. The
// console log (refused commands log the rule's tooltip) is kept in `log`.
public class OutpostMatch
{
	/// <summary>
	/// These stay fixed to the scenario's attacker and defender, while scenario.attacker changes
	/// with the player turn.
	/// </summary>
	public static string GERMAN = Scenario.SCENARIO_ATTACKER;
	public static string RUSSIAN = Scenario.SCENARIO_DEFENDER;

	public Harness h;
	public WW2T ww2t;
	public List<string> log = new List<string>();

	/// <summary>
	/// Collects every console line into the match's log, whatever the logType.
	/// </summary>
	class LogLines : View
	{
		List<string> lines;

		public LogLines(List<string> lines_)
		{
			lines = lines_;
		}

		public void Initialize(ViewManager vM_)
		{
		}

		public void Log(string output)
		{
			lines.Add(output);
		}

		public void Log(string output, int logType)
		{
			lines.Add(output);
		}
	}

	// copy: makes the test's own copy of the scenario from the shipped one, loaded as the match's autosave
	public OutpostMatch(Func<string, string> copy = null)
	{
		h = new Harness();
		ww2t = h.game.ww2t;
		string scenario = h.StartOutpostMatch(copy);
		// The German sniper takes the scenario's nextCounterID and the Russian sniper the next
		// one.
		int firstSniperID = int.Parse(Regex.Match(scenario, "<nextCounterID>(\\d+)</nextCounterID>").Groups[1].Value);
		// The view is added before setup so that the tooltips of refused commands reach the log.
		h.game.vM.AddView(new LogLines(log));
		// setup as placed, the snipers (German first, then Russian) in hex (5,3)
		Assert.True(Do(RUSSIAN, "EndInspection") && Do(GERMAN, "EndInspection"));
		Assert.True(Do(RUSSIAN, "CommitSetup") && Do(GERMAN, "CommitSetup"));
		// Location 43 is the open ground of (5,3): 5 * 8 + 3.
		Assert.True(Do(RUSSIAN, "SelectCounter", (firstSniperID + 1).ToString(), "false") && Do(RUSSIAN, "SelectLocation", "43")
			&& Do(RUSSIAN, "PlaceSniper") && Do(RUSSIAN, "CommitSniperPlacement"));
		Assert.True(Do(GERMAN, "SelectCounter", firstSniperID.ToString(), "false") && Do(GERMAN, "SelectLocation", "43")
			&& Do(GERMAN, "PlaceSniper") && Do(GERMAN, "CommitSniperPlacement"));
		Assert.Equal(Scenario.PHASE_NAME_RALLY, ww2t.scenario.phaseName);
	}

	public bool Do(string actor, string action, params object[] paras)
	{
		return ww2t.Do(actor, action, paras);
	}

	// ends the phases (as End Phase does) until the phase is reached
	public void EndPhasesTo(string phaseName)
	{
		// At most 20 tries, so an unreachable phase fails the assert instead of looping. When the
		// actor may not end the phase, the other side ends it.
		for (int i = 0; i < 20 && ww2t.scenario.phaseName != phaseName; i++)
		{
			if (!Do(ww2t.scenario.actor, "EndPhase"))
			{
				Do(ww2t.scenario.GetOtherSide(ww2t.scenario.actor), "EndPhase");
			}
		}
		Assert.Equal(phaseName, ww2t.scenario.phaseName);
	}

	public Unit Unit(int id)
	{
		return (Unit)ww2t.GetCounterByID(id);
	}

	public void Select(string actor, int location, params int[] counters)
	{
		// Given counters replace the selection; with none, the selection is kept.
		if (counters.Length > 0)
		{
			Do(actor, "DeselectAll");
		}
		foreach (int id in counters)
		{
			Do(actor, "SelectCounter", id.ToString(), "true");
		}
		List<Location> locations = ww2t.selection.GetLocations(actor);
		// Location 0 leaves the location selection as it is. A location already selected on its
		// own is not selected again.
		if (location != 0 && !(locations.Count == 1 && locations[0].id == location))
		{
			Do(actor, "SelectLocation", location.ToString());
		}
	}

	// the command is refused with the rule's tooltip, logged in the console
	public void Refused(string tooltip, string actor, string action, params object[] paras)
	{
		// The log is cleared so only this command's lines are searched.
		log.Clear();
		bool done = Do(actor, action, paras);
		Assert.Contains(tooltip, log);
		Assert.False(done);
	}

	// End Phase is refused with its tooltip, the phase goes on
	public void EndPhaseRefused(string tooltip, string actor)
	{
		string phaseName = ww2t.scenario.phaseName;
		log.Clear();
		Do(actor, "EndPhase");
		Assert.Contains(tooltip, log);
		Assert.Equal(phaseName, ww2t.scenario.phaseName);
	}

	public string Screen(params string[] lines)
	{
		List<string> all = new List<string>(lines);
		// "screen" is appended so the screen after the given steps is returned.
		all.Add("screen");
		return h.Do(all.ToArray());
	}
}

public class MovementPhaseTests
{
	static string G = OutpostMatch.GERMAN;
	static string R = OutpostMatch.RUSSIAN;

	[Fact]
	public void MoveSpendsMFThatShowAndMovingBeyondTheMFIsRefused()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		// through the tool bar: the stack and a location selected, Move shows its MF cost
		m.Select(G, 12, 2, 3, 5);
		Assert.Contains("Text: Move infantry for MF cost 1", m.Screen("hover Move"));
		string screen = m.Screen("click Move");
		Assert.Contains("Text: 1 MF spent", screen);
		Assert.Equal(12, m.Unit(2).location.id);
		Assert.Equal(1f, m.Unit(2).mfSpent);
		// the defender's MF event: only the defender passes (the hotseat screen passes for him), the attacker waits
		m.Refused(Tooltip.TOOLTIP_ACTIVE_PLAYER, G, "Move");
		m.Refused(Tooltip.TOOLTIP_ACTIVE_PLAYER, G, "Pass");
		Assert.Contains("[Button] Pass other Player", m.Screen());
		m.h.Do("click Pass other Player");
		Assert.Null(m.ww2t.scenarioPlayer.GetBlockingEvent());
		// 4 MF of the squads + 2 of the leader: 5 more open ground / road hexes, then no MF left
		foreach (int location in new int[] { 13, 14, 22, 30, 85 })
		{
			m.Select(G, location);
			Assert.True(m.Do(G, "Move"));
			Assert.True(m.Do(G, "PassOtherPlayer"));
		}
		Assert.Equal(6f, m.Unit(3).mfSpent);
		m.Select(G, 84);
		// The road (4,5), location 84, would need a seventh MF.
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF required: 1", G, "Move");
		Assert.Equal(85, m.Unit(3).location.id);
		// the defender moves nothing, nor into a non adjacent location
		m.Select(G, 21, 4);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_SELECT_LOC_ADJACENT, G, "Move");
		m.Select(R, 83, 9);
		m.Refused(Tooltip.TOOLTIP_ACTIVE_PLAYER, R, "Move");
	}

	[Fact]
	public void BypassAlongTheWoodThenOnlyIntoAConnectingHex()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		// squad 4 (2,3) bypasses the wood (3,3) along its North and NorthEast hexsides
		m.Select(G, 87, 4);
		m.Refused(Tooltip.TOOLTIP_BYPASS_SELECT_STACK, G, "Bypass");
		// A second SelectHexSideAdd of the same hexside removes it, so hexsides 0 and 2 are
		// replaced by 0 and 1.
		m.Do(G, "SelectHexSideAdd", "3", "3", "0");
		m.Do(G, "SelectHexSideAdd", "3", "3", "2");
		m.Refused(Tooltip.TOOLTIP_BYPASS_HEXSIDES, G, "Bypass");
		m.Do(G, "SelectHexSideAdd", "3", "3", "2");
		m.Do(G, "SelectHexSideAdd", "3", "3", "1");
		Assert.True(m.Do(G, "Bypass"));
		// 27 is the open ground of the wood hex (3,3).
		Assert.Equal(27, m.Unit(4).location.id);
		Assert.True(m.ww2t.scenario.GetLastMovingStack().HasBypassedDuringLastMove());
		Assert.True(m.Do(R, "Pass"));
		// the move goes on into (4,3) or (4,4) only, the phase does not end before
		m.EndPhaseRefused(Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED, G);
		// 28 is (3,4), and 82 is the road (4,3).
		m.Select(G, 28);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_BYPASS_ENTERABLE_HEXES, G, "Move");
		m.Select(G, 82);
		Assert.True(m.Do(G, "Move"));
		Assert.Equal(82, m.Unit(4).location.id);
		// only wood and buildings are bypassed
		Assert.True(m.Do(R, "Pass"));
		m.Select(G, 20, 2, 3, 5);
		// Hexside 0 of (2,4) borders no wood or building.
		m.Do(G, "SelectHexSideAdd", "2", "4", "0");
		m.Refused(Tooltip.TOOLTIP_BYPASS_TERRAIN, G, "Bypass");
	}

	[Fact]
	public void StreetDashAcrossTheRoadInTheRussianPlayerTurn()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_CLOSE_COMBAT);
		// After Close Combat the Russian player turn begins.
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		Assert.Equal(R, m.ww2t.scenario.attacker);
		// leader 10 dashes from the stone building (5,2) across the road (4,2) into the wood (3,2)
		m.Select(R, 81, 10);
		m.Refused(Tooltip.TOOLTIP_DASH_ROAD_LOCATION_SELECT, R, "Dash");
		m.Do(R, "SelectLocationAdd", "86");
		Assert.Contains("Text: Dash across the street at full MF cost", m.Screen("key Tab", "hover Street Dash"));
		Assert.True(m.Do(R, "Dash"));
		Assert.Equal(81, m.Unit(10).location.id);
		Assert.True(m.Do(G, "Pass"));
		m.EndPhaseRefused(Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED, R);
		m.Select(R, 82);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_DASH_ENTERABLE_LOC, R, "Move");
		m.Select(R, 86);
		Assert.True(m.Do(R, "Move"));
		Assert.Equal(86, m.Unit(10).location.id);
		Assert.True(m.Unit(10).hasMoveEnded);
		// only before any MF is spent
		Assert.True(m.Do(G, "Pass"));
		// Squad 9 moves from (7,3) into (6,3), location 51, before it tries to dash across the
		// road (4,1), location 80.
		m.Select(R, 51, 9);
		Assert.True(m.Do(R, "Move") && m.Do(G, "Pass"));
		m.Select(R, 80, 9);
		m.Do(R, "SelectLocationAdd", "34");
		m.Refused(Tooltip.TOOLTIP_DASH_MF_SPENT, R, "Dash");
	}

	[Fact]
	public void AssaultMovementOneLocationAndDoubleTimeAddsOneMF()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		// Location 0 keeps the location selection, and only squad 4 is selected.
		m.Select(G, 0, 4);
		Assert.True(m.Do(G, "AssaultMove"));
		Assert.True(m.Unit(4).isAssaulting);
		m.Refused(Tooltip.TOOLTIP_ASSAULT_ALREADY, G, "AssaultMove");
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_ASSAULTING, G, "DoubleTime");
		// 87 is the wood (3,3); 82 would be a second location.
		m.Select(G, 87);
		Assert.True(m.Do(G, "Move") && m.Do(R, "Pass"));
		m.Select(G, 82);
		m.Refused(Tooltip.TOOLTIP_ASSAULT_ONE_LOCATION, G, "Move");
		// an assault move is declared before any MF is spent
		m.Select(G, 12, 2, 3, 5);
		Assert.True(m.Do(G, "Move") && m.Do(R, "Pass"));
		m.Refused(Tooltip.TOOLTIP_ASSAULT_MF_SPENT, G, "AssaultMove");
		// double time: exhausted, 1 MF more (4 + 1 + 2 of the leader), not twice
		Assert.True(m.Do(G, "DoubleTime"));
		Assert.True(m.Unit(2).isExhausted);
		Assert.Equal(4f, m.Unit(2).mf);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_EXHAUSTED, G, "DoubleTime");
		foreach (int location in new int[] { 13, 14, 22, 30, 85 })
		{
			m.Select(G, location);
			Assert.True(m.Do(G, "Move") && m.Do(R, "Pass"));
		}
		m.Select(G, 84);
		Assert.True(m.Do(G, "Move"));
		// Seven 1-MF moves use all of squad 2's 7 MF after double time.
		Assert.Equal(7f, m.Unit(2).mfSpent);
		Assert.True(m.Do(R, "Pass"));
		m.Select(G, 83);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF required: 1", G, "Move");
	}

	[Fact]
	public void CrestIsDeclaredForTheGullyAndTakenWithTheMoveIntoIt()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		// squad 12 in (2,2) next to the gully (1,1), Loc #93, whose North and South hexsides are the gully's
		m.Select(G, 10, 12);
		m.Refused(Tooltip.TOOLTIP_CREST_DEPRESSION, G, "Crest");
		m.Select(G, 93);
		m.Refused(Tooltip.TOOLTIP_CREST_HEX_SIDE_LOC, G, "Crest");
		// Hexside 0 is the gully's, so it is refused on its own; it is then toggled off and
		// hexside 2 taken.
		m.Do(G, "SelectHexSideAdd", "1", "1", "0");
		m.Refused(Tooltip.TOOLTIP_CREST_HEX_SIDE_GULLY, G, "Crest");
		m.Do(G, "SelectHexSideAdd", "1", "1", "0");
		m.Do(G, "SelectHexSideAdd", "1", "1", "2");
		Assert.True(m.Do(G, "Crest"));
		Assert.True(m.Unit(12).hasDeclaredCrestMove);
		m.Refused(Tooltip.TOOLTIP_CREST_ALREADY, G, "Crest");
		m.Do(G, "SelectHexSideAdd", "1", "1", "2");
		Assert.True(m.Do(G, "Move"));
		Assert.Equal(93, m.Unit(12).location.id);
		Assert.True(m.Unit(12).hasCrestStatus);
		// out of the crest position only across its hexsides (SouthEast and the next one not of the gully, NorthEast) or
		// back into the depression
		Assert.True(m.Do(R, "Pass"));
		m.Select(G, 10);
		m.Refused(Tooltip.TOOLTIP_CREST_OUT, G, "Move");
	}

	[Fact]
	public void FoxholeDugInPrepFireAndEntrenchmentMoveDeclaredInMovement()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_PREP_FIRE);
		m.Select(G, 0, 2, 3);
		m.Refused(Tooltip.TOOLTIP_DIG_FOXHOLE_SELECT, G, "DigFoxhole");
		m.Select(G, 0, 4);
		Assert.Contains("Text: Dig Foxhole with dr < 6 with DRM 0 instead of firing", m.Screen("hover Dig Foxhole"));
		// The next dr is 5, which is under 6, so the foxhole is dug.
		m.ww2t.dice.logFileRolls.Add(5);
		Assert.True(m.Do(G, "DigFoxhole"));
		Assert.True(m.ww2t.map.GetLocationByID(19).HasEntrenchment());
		Assert.True(m.Unit(4).isEntrenched);
		Assert.True(m.Unit(4).hasPrepFired);
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		// leader 5 joins squad 4 and moves into its foxhole
		m.Select(G, 0, 5);
		m.Refused(Tooltip.TOOLTIP_DECLARE_ENTRENCH_NO_ENTRENCHMENT, G, "DeclareEntrench");
		m.Select(G, 19);
		Assert.True(m.Do(G, "Move") && m.Do(R, "Pass"));
		Assert.True(m.Do(G, "DeclareEntrench"));
		m.Refused(Tooltip.TOOLTIP_DECLARE_ENTRENCH_ALREADY, G, "DeclareEntrench");
		m.Select(G, 19);
		Assert.True(m.Do(G, "Move"));
		Assert.True(m.Unit(5).isEntrenched);
		Assert.Equal(19, m.Unit(5).location.id);
		// a squad more does not fit into the one squad foxhole
		Assert.True(m.Do(R, "Pass"));
		// Squad 3 joins at 19, which would put more than one squad in the foxhole.
		m.Select(G, 19, 3);
		Assert.True(m.Do(G, "Move") && m.Do(R, "Pass"));
		m.Refused(Tooltip.TOOLTIP_DECLARE_ENTRENCH_CAPACITY, G, "DeclareEntrench");
	}

	[Fact]
	public void SearchSpendsOneMFThenSearchesTheRolledNumberOfAdjacentHexes()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		m.Select(G, 0, 4);
		Assert.Contains("Text: Search for hidden Units, ends move, becomes TI, drm -1", m.Screen("hover Search"));
		// dr 4 - 1 = 3: 3 hexes besides its own
		m.ww2t.dice.logFileRolls.Add(4);
		Assert.True(m.Do(G, "Search"));
		Assert.True(m.Unit(4).isTemporarilyImmobilized);
		Assert.Equal(1f, m.Unit(4).mfSpent);
		m.Refused(Tooltip.TOOLTIP_PERFORM_SEARCH_HEXES + 3, G, "PerformSearch");
		m.Select(G, 28);
		m.Refused(Tooltip.TOOLTIP_PERFORM_SEARCH_HEX_ADJACENT, G, "PerformSearch");
		// 28 is still selected, so these make five. Adding 28 and 20 again removes them: four
		// locations are refused, three are searched.
		foreach (int location in new int[] { 18, 26, 27, 20 })
		{
			m.Do(G, "SelectLocationAdd", location.ToString());
		}
		m.Do(G, "SelectLocationAdd", "28");
		m.Refused(Tooltip.TOOLTIP_PERFORM_SEARCH_HEX_COUNT + 3, G, "PerformSearch");
		m.Do(G, "SelectLocationAdd", "20");
		Assert.True(m.Do(G, "PerformSearch"));
		// then the MF event of the search
		Assert.IsType<WW2TMFExpenditureInMovementPhaseEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.True(m.Do(R, "Pass"));
		m.Select(G, 20, 4);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_UNIT_TI, G, "Move");
	}

	[Fact]
	public void PushTheGunWithItsCrewInTheRussianPlayerTurn()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_CLOSE_COMBAT);
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		// crew 14 pushes its 76mm gun 15 (QSU) from outside the stone building (5,2), Loc #42, into (5,3)
		m.Select(R, 43, 14);
		m.Refused(Tooltip.TOOLTIP_PUSH_GUN_SELECT, R, "PushGun");
		m.Do(R, "SelectCounter", "15", "true");
		Assert.Contains("Text: Push Gun for 2 MF, Chance: 72%", m.Screen("key Tab", "hover Push Gun"));
		// Two dice are queued for the push.
		m.ww2t.dice.logFileRolls.AddRange(new int[] { 2, 3 });
		Assert.True(m.Do(R, "PushGun"));
		Gun gun = (Gun)m.ww2t.GetCounterByID(15);
		Assert.Equal(43, gun.location.id);
		Assert.Equal(43, m.Unit(14).location.id);
		Assert.Equal(2f, m.Unit(14).mfSpent);
		// its covered arc is set, then the MF event
		Assert.IsType<WW2TSetCoveredArcEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.True(m.Do(R, "CommitCA"));
		Assert.IsType<WW2TMFExpenditureInMovementPhaseEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		Assert.True(m.Do(G, "Pass"));
		// the gun goes with its crew only
		m.Select(R, 43, 10);
		Assert.True(m.Do(R, "Move") && m.Do(G, "Pass"));
		m.Select(R, 51, 10, 15);
		m.Refused(Tooltip.TOOLTIP_PUSH_GUN_OPERATOR, R, "PushGun");
	}

	[Fact]
	public void DropTheLMGAndRecoverItWithOneMF()
	{
		OutpostMatch m = new OutpostMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		SupportWeapon lmg = (SupportWeapon)m.ww2t.GetCounterByID(6);
		// Squad 3 does not hold squad 2's LMG.
		m.Select(G, 0, 3, 6);
		m.Refused(Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT, G, "DropSW");
		m.Select(G, 0, 2, 6);
		Assert.True(m.Do(G, "DropSW"));
		Assert.False(lmg.isPossessed);
		Assert.Equal(11, lmg.location.id);
		// squad 3 recovers it: dr 3 < 6, 1 MF, once
		m.Select(G, 0, 3, 6);
		Assert.Contains("Text: Recover with dr < 6 with DRM 0, MF 1 in Movement Phase", m.Screen("hover Recover\\n Weapon"));
		// The dr is 3, which is under 6.
		m.ww2t.dice.logFileRolls.Add(3);
		Assert.True(m.Do(G, "RecoverSW"));
		Assert.Equal(3, lmg.isPossessedBy);
		Assert.Equal(1f, m.Unit(3).mfSpent);
		Assert.True(m.Do(R, "Pass"));
		m.Refused(Tooltip.TOOLTIP_RECOVER_SW_MUST_BE_UNPOSSESSED, G, "RecoverSW");
	}
}
