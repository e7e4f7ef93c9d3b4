using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A hotseat match of the shipped scenario Outpost from the main menu: the way in (GameBarInput, ScenarioPlayer, the
// file explorer), the phases with End Phase and Switch Player, the end of the scenario, saves, the log file and the chat.
public class HotseatTests
{
	// main menu -> a new match M1, in its Setup phase (the Russian inspects first, the screen is the German's)
	static string[] START = { "click Play Match", "click Hotseat", "click Create", "click Select Scenario", "click Outpost",
		"click Select Scenario", "type M1", "click Create Match", "click Hotseat", "click M1", "click Load" };

	// both sides end their inspection, commit their setup as the scenario places it and place their snipers -> Rally
	static string[] SETUP = { "click Switch Player", "click End Inspection", "key Tab", "click End Inspection", "key Tab",
		"click Commit Setup", "click Yes, I'm done", "key Tab", "click Commit Setup", "click Yes, I'm done",
		"key Tab", "click Show Console", "click Console Input", "type 0 scenarioDefender SelectCounter true true false 17 false",
		"click Console Input", "type 0 scenarioDefender SelectLocation true true false 12", "click Place Sniper", "click Commit Sniper",
		"key Tab", "click Console Input", "type 0 scenarioAttacker SelectCounter true true false 16 false",
		"click Console Input", "type 0 scenarioAttacker SelectLocation true true false 51", "click Place Sniper", "click Commit Sniper",
		"click Hide Console" };

	// one player turn with End Phase only, from its Rally phase to the next player turn's Rally phase
	static string[] PLAYER_TURN = {
		"click End Phase", "click Yes, end this phase", "key Tab", "click End Phase",  // Rally: attacker, then defender
		"key Tab", "click End Phase", "click Yes, end this phase",                     // Prep Fire: attacker
		"click End Phase", "click Yes, end this phase",                                // Movement: attacker
		"key Tab", "click End Phase", "click Yes, end this phase",                     // Defensive Fire: defender
		"key Tab", "click End Phase", "click Yes, end this phase",                     // Advancing Fire: attacker
		"click End Phase", "click Yes, end this phase", "key Tab", "click End Phase",  // Rout: attacker, then defender
		"key Tab", "click End Phase", "click Yes, end this phase",                     // Advance: attacker
		"click End Phase", "click Yes, end this phase", "key Tab", "click End Phase" }; // Close Combat: both

	/// <summary>
	/// Concatenates the line lists in the order given.
	/// </summary>
	static string[] Join(params string[][] parts)
	{
		List<string> lines = new List<string>();
		foreach (string[] p in parts)
		{
			lines.AddRange(p);
		}
		return lines.ToArray();
	}

	[Fact]
	public void HotseatStartsANewMatchInItsSetupPhase()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		string screen = h.Do(Join(START, new string[] { "screen" }));
		Assert.Contains("Text: Turn\\n1/A of 3 (0)", screen);
		Assert.Contains("Text: Phase\\nSetup", screen);
		Assert.Contains("Text: Inspect Scenario OB", screen);
		Assert.Equal(Scenario.MULTIPLAYER_TYPE_HOTSEAT, ww2t.scenarioPlayer.multiPlayerChoice);
		Assert.True(File.Exists(Game.CONFIG[Game.CONFIG_DIR_MATCHES] + "M1"));
		// the Russian sets up first: only the side at the screen gets its tool bar
		Assert.Equal(Scenario.SCENARIO_ATTACKER, ww2t.guiActor);
		Assert.DoesNotContain("End Inspection", screen);

		screen = h.Do("click Switch Player", "screen");
		Assert.Equal(Scenario.SCENARIO_DEFENDER, ww2t.guiActor);
		Assert.Contains("[Button] End Inspection", screen);

		// the German inspects next, the Tab key hands the screen back
		screen = h.Do("click End Inspection", "screen");
		Assert.DoesNotContain("[Button] End Inspection", screen);
		screen = h.Do("key Tab", "screen");
		Assert.Equal(Scenario.SCENARIO_ATTACKER, ww2t.guiActor);
		Assert.Contains("[Button] End Inspection", screen);
		Assert.DoesNotContain("Exception", screen);
	}

	[Fact]
	public void StackHoveredCounterAndHexClickedOnTheMapThenMoved()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		// Rally and Prep Fire ended: the German movement phase
		string screen = h.Do(Join(START, SETUP, new string[] { "click End Phase", "click Yes, end this phase", "key Tab", "click End Phase",
			"key Tab", "click End Phase", "click Yes, end this phase", "screen" }));
		Assert.Contains("[Map] German Leader on Hex 1,3 OpenGround", screen);
		// the pointer rests on the stack of (1,3): the stack inspector shows leader 5, squad 2 with its LMG, squad 3
		screen = h.Do("hover German Leader", "wait 20", "screen");
		Assert.Contains("Text: Hex 1,3", screen);
		Assert.Contains("[Click] Counter Col(Clone) #2 (German Squad)", screen);
		// a click selects a counter, a shift-click adds one; a click on a hex selects it, the Move goes there
		screen = h.Do("click Counter Col(Clone) #1", "shift-click Counter Col(Clone) #2", "click Hex 2,4 OpenGround", "screen");
		// The list follows the click order: #1 (leader 5) from the click, then #2 from the
		// shift-click.
		Assert.Equal(new int[] { 5, 2 }, ww2t.selection.GetPlayerCounters(Scenario.SCENARIO_ATTACKER).ConvertAll(c => c.id));
		Assert.Equal(20, ww2t.selection.GetLocation(Scenario.SCENARIO_ATTACKER).id);
		Assert.Contains("[Button] Move", screen);
		h.Do("click Move");
		// Only the selected counters move. Squad 3 was not selected, so it stays where the stack
		// was.
		Assert.Equal(20, ((Unit)ww2t.GetCounterByID(2)).location.id);
		Assert.Equal(11, ((Unit)ww2t.GetCounterByID(3)).location.id);
	}

	[Fact]
	public void PlayerTurnsGoThroughThePhasesToTheEndOfTheScenario()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		string screen = h.Do(Join(START, SETUP, new string[] { "screen" }));
		Assert.Contains("Text: Phase\\nRally", screen);
		Assert.Equal(Scenario.SCENARIO_ATTACKER, ww2t.scenario.attacker);

		// ending a phase without a command asks first
		screen = h.Do("click End Phase", "screen");
		Assert.Contains("Do you really want to end the current phase without having issued any commands?", screen);
		h.Do("click Don't end phase");
		Assert.False(ww2t.scenario.attackerHasEndedPhase);
		Assert.Equal(Scenario.PHASE_NAME_RALLY, ww2t.scenario.phaseName);

		// the phases of a player turn in order, then the other side attacks
		List<string> phases = new List<string> { ww2t.scenario.phaseName };
		foreach (string line in PLAYER_TURN)
		{
			// Each line runs on its own, so an exception printed at any step fails right there.
			Assert.DoesNotContain("Exception", h.Do(line));
			// A phase is recorded only when it changes. Lines that end nothing (Tab, a first End
			// Phase) add no entry.
			if (phases[phases.Count - 1] != ww2t.scenario.phaseName)
			{
				phases.Add(ww2t.scenario.phaseName);
			}
		}
		// The closing Rally belongs to the next player turn, which the other side now attacks.
		Assert.Equal(new List<string> { "Rally", "Prep Fire", "Movement", "Defensive Fire", "Advancing Fire", "Rout", "Advance", "Close Combat", "Rally" }, phases);
		Assert.Equal(Scenario.SCENARIO_DEFENDER, ww2t.scenario.attacker);
		screen = h.Do("screen");
		Assert.Contains("Text: Turn\\n1/D of 3", screen);
		Assert.Contains("Text: Attacker\\nRussian", screen);
		Assert.Contains("Text: Attacker wins\\nNo", screen);

		// to the last player turn (turn 3, the Russian attacks)
		h.Do(Join(PLAYER_TURN, PLAYER_TURN, PLAYER_TURN, PLAYER_TURN));
		Assert.Equal(2, ww2t.scenario.turn);
		Assert.Equal(Scenario.SCENARIO_DEFENDER, ww2t.scenario.attacker);

		// the victory condition decides: the German holds the wooden building at the end
		ww2t.map.GetLocationByID(92).SetControl(Scenario.SCENARIO_ATTACKER);
		screen = h.Do(Join(PLAYER_TURN, new string[] { "screen" }));
		Assert.Contains("Match ended, Scenario Attacker (German) player won.", screen);
		Assert.True(ww2t.scenario.attackerWon);
		// Once the match ends the engine is the actor, so neither side can end a phase.
		Assert.Equal(WW2T.ACTOR_ENGINE, ww2t.scenario.actor);
		Assert.Contains("[Button, disabled] End Phase", h.Do("click Ok", "screen"));
	}

	[Fact]
	public void SavedMatchAndAutosaveLoadWhereTheGameWas()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		// Prep Fire, saved; saved as M2; on to the Movement phase (autosaved)
		h.Do(Join(START, SETUP, new string[] { "click End Phase", "click Yes, end this phase", "key Tab", "click End Phase", "click Save Match" }));
		// The save name carries the match, the scenario, turn 0, the phase with its space as '_',
		// and the command index 14 that loading this save restores.
		Assert.Equal("M1_Outpost_0_Prep_Fire_a_14", ww2t.match.lastSave);
		h.Do("click Save Match As...", "click File Inspector Input", "type M2", "click Save Match As");
		Assert.Equal("M2", ww2t.match.name);
		// The match file M2 refers to its own copy of the save, named after M2.
		Assert.Contains("M2_Outpost_0_Prep_Fire_a_14", File.ReadAllText(Game.CONFIG[Game.CONFIG_DIR_MATCHES] + "M2"));
		h.Do("key Tab", "click End Phase", "click Yes, end this phase");
		Assert.Equal(Scenario.PHASE_NAME_MOVEMENT, ww2t.scenario.phaseName);

		string screen = h.Do("click Exit Play", "screen");
		Assert.Contains("[Button] Play Match", screen);
		Assert.DoesNotContain("Exception", screen);
		// Leaving play drops the scenario, so the loads below start from files only.
		Assert.Null(ww2t.scenario);

		screen = h.Do("click Play Match", "click Hotseat", "click M2", "click Load", "screen");
		Assert.Contains("Text: Phase\\nPrep Fire", screen);
		Assert.Equal(14, ww2t.scenario.commandIndex);

		// The autosave holds the later Movement phase, not the explicit Prep Fire save.
		screen = h.Do("click Exit Play", "click Play Match", "click Hotseat", "click M2", "click Load from Autosave", "screen");
		Assert.Contains("Text: Phase\\nMovement", screen);
		Assert.DoesNotContain("Exception", screen);
		// the game goes on
		h.Do("click End Phase");
		Assert.Equal(Scenario.PHASE_NAME_DEFENSIVE_FIRE, ww2t.scenario.phaseName);
	}

	[Fact]
	public void LogFileWrittenAndReplayedOnANewMatchReachesTheSameState()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		string screen = h.Do(Join(START, new string[] { "click Write Log...", "click File Inspector Input", "type L1", "click Start Log", "screen" }));
		Assert.Contains("[Button] Stop Log", screen);
		h.Do(Join(SETUP, new string[] { "click End Phase", "click Yes, end this phase", "key Tab", "click End Phase", "click Save Match", "click Stop Log" }));
		string log = File.ReadAllText(Game.CONFIG[Game.CONFIG_DIR_LOGS] + "L1");
		// Logging starts before SETUP, so the first logged command is the defender's End
		// Inspection at index 0. Engine dice rolls are logged as commands too.
		Assert.StartsWith("0 scenarioDefender EndInspection True True True", log);
		Assert.Contains("engine DiceRoll False False False", log);
		Assert.Contains("13 scenarioDefender EndPhase True True True", log);
		// The saved text from the played match, used to compare against the replay.
		string saved = File.ReadAllText(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS] + ww2t.match.lastSave);

		Assert.DoesNotContain("Exception", h.Do("click Exit Play", "click Play Match", "click Hotseat", "click Create", "click Select Scenario",
			"click Outpost", "click Select Scenario", "type M2", "click Create Match", "click Hotseat", "click M2", "click Load"));
		screen = h.Do("click Read Log...", "click L1", "click Load Log", "wait 40", "click Pause", "screen");
		Assert.Contains("Text: Log file paused", screen);
		int index = ww2t.scenario.commandIndex;
		// At the default read speed, 40 frames get through only the first few commands.
		Assert.InRange(index, 1, 3);
		h.Do("wait 100");
		// While paused, the index does not move across 100 frames.
		Assert.Equal(index, ww2t.scenario.commandIndex);

		// faster: the slider at its left end is 0.1 seconds a command
		screen = h.Do("slide Slider 0", "click Continue", "wait 120", "screen");
		Assert.Contains("Text: Read speed 0.1 sec", screen);
		Assert.Contains("Text: Phase\\nPrep Fire", screen);
		// By the end of the log the replay has reached Prep Fire and stopped reading from disk.
		Assert.False(ww2t.isLogReadFromDisk);
		h.Do("click Save Match");
		// The replayed match saves exactly the same scenario text as the played one, dice
		// included.
		Assert.Equal(saved, File.ReadAllText(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS] + ww2t.match.lastSave));
		// Stop after the log is finished removes the log controls.
		Assert.DoesNotContain("Log File", h.Do("click Stop", "screen"));

		// stopped on the way, through the console
		string output = h.Do("click Exit Play", "click Play Match", "click Hotseat", "click Create", "click Select Scenario", "click Outpost",
			"click Select Scenario", "type M3", "click Create Match", "click Hotseat", "click M3", "click Load", "click Show Console", "click Console Input",
			"type 0 scenarioAttacker ReadLogFileTimed false false true L1 0.5", "wait 20", "click Stop", "wait 100");
		Assert.InRange(ww2t.scenario.commandIndex, 1, 3);
		Assert.False(ww2t.isLogReadFromDisk);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ChatMessageIsSentAndShown()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		h.Do(START);
		Assert.NotNull(h.game.iM.chatInput);
		string screen = h.Do("click Show Chat", "click Chat Input", "type hello there", "screen");
		Assert.Contains("Text: > hello there", screen);

		// the other side's message, as a command line (spaces written as 'ȹ'), with the short command M
		screen = h.Do("click Show Console", "click Console Input", "type 0 scenarioDefender M true false true goodȹluck", "screen");
		Assert.Contains("Text: >> good luck", screen);
		// The own line went out as a command of the side at the screen, with its space written as
		// 'ȹ'.
		Assert.Contains("Text: 0 scenarioAttacker SendMessage True True True helloȹthere", screen);
		Assert.DoesNotContain("Exception", screen);
	}
}
