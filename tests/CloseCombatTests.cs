using System.Collections.Generic;
using Xunit;

// Close Combat in a hotseat match of the shipped scenario Outpost: the German squads 3 and 4 and leader 5 move through the
// wood (3,3) to the road (4,3) and advance into the stone building (5,2), Loc #90, held by the Russian squad 7 and leader 10.
// Dice that matter are given as the game takes rolls from a log file (dice.logFileRolls).
public class CloseCombatTests
{
	/// <summary>
	/// A and D name the scenario's sides, German and Russian. They stay so when the player turn
	/// passes and scenario.attacker becomes D.
	/// </summary>
	static string A = Scenario.SCENARIO_ATTACKER, D = Scenario.SCENARIO_DEFENDER;

	// main menu -> a new match M1 in its Setup phase; both sides inspect, commit their setup and place their snipers -> Rally
	static string[] START = { "click Play Match", "click Hotseat", "click Create", "click Select Scenario", "click Outpost",
		"click Select Scenario", "type M1", "click Create Match", "click Hotseat", "click M1", "click Load",
		"click Switch Player", "click End Inspection", "key Tab", "click End Inspection", "key Tab",
		"click Commit Setup", "click Yes, I'm done", "key Tab", "click Commit Setup", "click Yes, I'm done", "key Tab",
		"click Show Console", "click Console Input", "type 0 scenarioDefender SelectCounter true true false 17 false",
		"click Console Input", "type 0 scenarioDefender SelectLocation true true false 12", "click Place Sniper", "click Commit Sniper",
		"key Tab", "click Console Input", "type 0 scenarioAttacker SelectCounter true true false 16 false",
		"click Console Input", "type 0 scenarioAttacker SelectLocation true true false 51", "click Place Sniper", "click Commit Sniper" };

	// Rally and Prep Fire ended; in the Movement phase the Germans go to (4,3), the Russian passes on each move; on to the
	// Advance phase, where they advance into (5,2); the last line ends it
	static string[] TO_ADVANCE = { "click End Phase", "click Yes, end this phase", "key Tab", "click End Phase", "key Tab",
		"click End Phase", "click Yes, end this phase",
		"click Console Input", "type 0 scenarioAttacker SelectCounter true true false 4 false",
		"click Console Input", "type 0 scenarioAttacker SelectHex true true false 3 3", "click Move", "key Tab", "click Pass", "key Tab",
		"click Console Input", "type 0 scenarioAttacker SelectHex true true false 4 3", "click Move", "key Tab", "click Pass", "key Tab",
		"click Console Input", "type 0 scenarioAttacker DeselectAll true true false",
		"click Console Input", "type 0 scenarioAttacker SelectCounter true true false 3 true",
		"click Console Input", "type 0 scenarioAttacker SelectCounter true true false 5 true",
		"click Console Input", "type 0 scenarioAttacker SelectHex true true false 2 3", "click Move", "key Tab", "click Pass", "key Tab",
		"click Console Input", "type 0 scenarioAttacker SelectHex true true false 3 3", "click Move", "key Tab", "click Pass", "key Tab",
		"click Console Input", "type 0 scenarioAttacker SelectHex true true false 4 3", "click Move", "key Tab", "click Pass", "key Tab",
		"click End Phase", "key Tab", "click End Phase", "click Yes, end this phase", "key Tab",
		"click End Phase", "click Yes, end this phase", "click End Phase", "click Yes, end this phase", "key Tab", "click End Phase", "key Tab",
		"click Console Input", "type 0 scenarioAttacker DeselectAll true true false",
		"click Console Input", "type 0 scenarioAttacker SelectCounter true true false 4 true",
		"click Console Input", "type 0 scenarioAttacker SelectCounter true true false 3 true",
		"click Console Input", "type 0 scenarioAttacker SelectCounter true true false 5 true",
		"click Console Input", "type 0 scenarioAttacker SelectHex true true false 5 2", "click Advance" };

	// The match started and played as above, to the start of the Close Combat phase; ambushDRs are the German and the Russian dr
	static WW2T ToCloseCombat(Harness h, params int[] ambushDRs)
	{
		h.Do(START);
		h.Do(TO_ADVANCE);
		WW2T ww2t = h.game.ww2t;
		// The rolls are queued before End Phase because the ambush drs are taken as the Close
		// Combat phase begins, German first.
		ww2t.dice.logFileRolls.AddRange(ambushDRs);
		h.Do("click End Phase");
		Assert.Equal(Scenario.PHASE_NAME_CLOSE_COMBAT, ww2t.scenario.phaseName);
		return ww2t;
	}

	static Unit U(WW2T ww2t, int id)
	{
		return (Unit)ww2t.scenario.GetCounterByID(id);
	}

	// A unit eliminated is gone from the scenario
	static bool InPlay(WW2T ww2t, int id)
	{
		// A null (the counter gone) is checked before IsInPlay is asked.
		return U(ww2t, id) != null && U(ww2t, id).IsInPlay();
	}

	// The last event of the event panel
	static string LastEvent(Harness h)
	{
		string screen = h.Do("screen");
		// If the event panel or the tool bar is not on screen, LastIndexOf or IndexOf gives -1 and
		// Substring throws, so the test fails here.
		screen = screen.Substring(screen.LastIndexOf("Event Detail(Clone)"));
		return screen.Substring(0, screen.IndexOf("Panel ToolBar"));
	}

	// Each side assigns its leader to its squad and locks its SMC (German first)
	static void AssignAndLockSMC(WW2T ww2t)
	{
		ww2t.Do(A, "SelectHex", "5", "2");
		Assert.True(ww2t.Do(A, "AssignSMCToCCMMC", "5", "3"));
		Assert.True(ww2t.Do(A, "LockCCSMC"));
		ww2t.Do(D, "SelectHex", "5", "2");
		Assert.True(ww2t.Do(D, "AssignSMCToCCMMC", "10", "7"));
		Assert.True(ww2t.Do(D, "LockCCSMC"));
	}

	// The console's last line
	static string LastLog(Harness h)
	{
		string[] lines = h.Do("screen").Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			// The line above the Input Layout is the console's last. Its first six characters,
			// "Text: ", are dropped without a check. The method gives null when no console is on
			// screen.
			if (lines[i].Contains("Input Layout"))
			{
				return lines[i - 1].Trim().Substring("Text: ".Length);
			}
		}
		return null;
	}

	[Fact]
	public void LeadersAndUnitsAreDraggedInTheCloseCombatInspector()
	{
		Harness h = new Harness();
		// Equal drs of 3 and 3 give ambush status to nobody.
		WW2T ww2t = ToCloseCombat(h, 3, 3);
		CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.map.GetLocationByID(90));
		// each side drops its leader onto its squad and locks it (the German first)
		string screen = h.Do("click Hex 5,2 OpenGround", "screen");
		// The CC counter columns are squad 4 (#1), squad 3 (#2) and the Russian squad 7 (#3), as
		// the asserts below show.
		Assert.Contains("[Drag, Drop] CC SMC Counter Col(Clone) #1 (German Leader)", screen);
		Assert.Contains("[Drag, Drop] CC Counter Col(Clone) #3 (Russian Squad)", screen);
		h.Do("drag CC SMC Counter Col(Clone) #1 to CC Counter Col(Clone) #1", "click Lock Leader", "key Tab", "click Hex 5,2 OpenGround",
			"drag CC SMC Counter Col(Clone) #2 to CC Counter Col(Clone) #3", "click Lock Leader", "key Tab");
		// Dropping a leader on a squad column assigns him to that squad.
		Assert.Equal(4, ccA.smcToMMC[(SMC)U(ww2t, 5)].id);
		Assert.Equal(7, ccA.smcToMMC[(SMC)U(ww2t, 10)].id);
		// the German shows the inspector again (deselect, select), attacks with its row, then drags a squad onto the second row
		screen = h.Do("click Hex 5,2 OpenGround", "click Hex 5,2 OpenGround", "click Attack", "screen");
		Assert.Contains("Text: 3:2", screen);
		screen = h.Do("drag CC Counter Col(Clone) #2 to Column Attacker #2", "screen");
		// Row 1 keeps squad 4 and its leader 5, so 4 + 1 against 4 + 1 is 1:1.
		Assert.Contains("Text: 1:1", screen);
		Assert.Contains(U(ww2t, 3), ccA.attackerGroupsOfAttacker[1].units);
	}

	[Fact]
	public void CloseCombatOfBothSidesFromTheHotseatStart()
	{
		Harness h = new Harness();
		WW2T ww2t = ToCloseCombat(h, 3, 3);
		string screen = h.Do("screen");
		// Loc #90 qualifies for ambush, but equal drs give the status to nobody.
		Assert.Contains("Text: Qualified for ambush", screen);
		Assert.Contains("Text: Nobody", screen);
		Assert.Contains("Text: Assign all SMC in CCs in Loc #90", screen);

		// each side assigns its leader to its squad and locks it; the German declares first
		screen = h.Do("click Console Input", "type 0 scenarioAttacker SelectHex true true false 5 2",
			"click Console Input", "type 0 scenarioAttacker AssignSMCToCCMMC true true false 5 3", "click Lock Leader", "key Tab",
			"click Console Input", "type 0 scenarioDefender SelectHex true true false 5 2",
			"click Console Input", "type 0 scenarioDefender AssignSMCToCCMMC true true false 10 7", "click Lock Leader", "key Tab",
			"click Console Input", "type 0 scenarioAttacker DeselectAll true true false",
			"click Console Input", "type 0 scenarioAttacker SelectHex true true false 5 2", "screen");
		Assert.Contains("Text: Declare CC Attacks", screen);
		Assert.Contains("[Button] Commit\\nClose Combat", screen);
		Assert.Contains("[Button] Attack", screen);

		// no group attacking: asked first
		screen = h.Do("click Commit\\nClose Combat", "screen");
		Assert.Contains("None of your groups is attacking.", screen);
		// Answering No, wait leaves the attack unsubmitted.
		h.Do("click No, wait");
		CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.map.GetLocationByID(90));
		Assert.False(ccA.isSubmittedByAttacker);

		// 4 + 4 + 1 FP against 4 + 1 is 3:2
		screen = h.Do("click Attack", "screen");
		Assert.Contains("Text: 3:2", screen);
		Assert.Contains("[Button] Don't attack", screen);

		// the Russian attacks back at 5:9, 1:2; both attack at once
		h.Do("click Commit\\nClose Combat", "key Tab", "click Console Input", "type 0 scenarioDefender DeselectAll true true false",
			"click Console Input", "type 0 scenarioDefender SelectHex true true false 5 2", "click Attack");
		// The German's dice come first (2 + 3 = 5), then the Russian's (6 + 6 = 12). Each side has
		// its leader's -1.
		ww2t.dice.logFileRolls.AddRange(new int[] { 2, 3, 6, 6 });
		h.Do("click Commit\\nClose Combat");
		screen = LastEvent(h);
		Assert.Contains("Text: German row 1 3:2 (kill number 7)", screen);
		Assert.Contains("Text: DR 5 + DRM -1 = 4", screen);
		Assert.Contains("Text: eliminated", screen);
		Assert.Contains("Text: Russian row 1 1:2 (kill number 5)", screen);
		Assert.Contains("Text: DR 12 + DRM -1 = 11", screen);
		Assert.Contains("Text: Close Combat ended", screen);
		Assert.DoesNotContain("Exception", screen);
		// 4 is within kill number 7, so squad 7 and its leader 10 go. 11 is above 5, so all
		// Germans stay.
		Assert.False(InPlay(ww2t, 7) || InPlay(ww2t, 10));
		Assert.True(InPlay(ww2t, 3) && InPlay(ww2t, 4) && InPlay(ww2t, 5));
		Assert.True(ccA.isResolved);
	}

	[Fact]
	public void OddsFollowTheGroupsAndAttacksAtTheKillNumberEliminateOnBothSidesAtOnce()
	{
		Harness h = new Harness();
		WW2T ww2t = ToCloseCombat(h, 3, 3);
		CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.map.GetLocationByID(90));
		AssignAndLockSMC(ww2t);
		// Squad 3 with leader 5 and squad 4 give 9 against 5, which is 3:2. The Russian's 5
		// against 9 gives 1:2.
		Assert.Equal("3:2", CloseCombatRule.ODDS_NAMES[ccA.attackerCCTColumns[0]]);
		Assert.Equal("1:2", CloseCombatRule.ODDS_NAMES[ccA.defenderCCTColumns[0]]);

		// squad 4 in a row of its own: 4 + 1 against 4 + 1 is 1:1; the new row has no enemy row to attack
		Assert.True(ww2t.Do(A, "AssignUnitToCCGroup", "1", "4"));
		// In ODDS_NAMES, column 5 is 1:1. 0 goes with a row that can't attack.
		Assert.Equal(new List<int> { 5, 0 }, ccA.attackerCCTColumns);
		Assert.False(ww2t.Do(A, "SwitchCCAttackMode", "1"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_CANT_ATTACK_WITH_NO_FP, LastLog(h));

		// a pinned unit attacks with half its FP: 2 + 1 against 5 is 1:2
		U(ww2t, 3).isPinned = true;
		ccA.CalculateOdds();
		Assert.Equal("1:2", CloseCombatRule.ODDS_NAMES[ccA.attackerCCTColumns[0]]);
		U(ww2t, 3).isPinned = false;
		ccA.CalculateOdds();

		Assert.True(ww2t.Do(A, "SwitchCCAttackMode", "0"));
		Assert.True(ww2t.Do(A, "CloseCombat"));
		Assert.True(ww2t.Do(D, "SwitchCCAttackMode", "0"));
		// 1:1 kills on 6, 1:2 on 5; the leaders' -1
		ww2t.dice.logFileRolls.AddRange(new int[] { 3, 4, 2, 4 });
		Assert.True(ww2t.Do(D, "CloseCombat"));
		string screen = LastEvent(h);
		Assert.Contains("Text: German row 1 1:1 (kill number 6)", screen);
		Assert.Contains("Text: DR 7 + DRM -1 = 6", screen);
		Assert.Contains("Text: Russian row 1 1:2 (kill number 5)", screen);
		Assert.Contains("Text: DR 6 + DRM -1 = 5", screen);
		Assert.Contains("Text: Close Combat ended", screen);
		foreach (int id in new int[] { 3, 4, 5, 7, 10 })
		{
			Assert.False(InPlay(ww2t, id));
		}
		// No close combat is left to fight, so the German may end the phase.
		Assert.True(((AbstractPhase)ww2t.scenarioPlayer.GetCurrentPhase()).TestCanEndPhase(A));
	}

	[Fact]
	public void AmbushingDefenderWithdrawsItsLeaderAndAttacksFirst()
	{
		Harness h = new Harness();
		// German dr 6 - 1, Russian dr 1 - 1: the Russian has ambush status
		WW2T ww2t = ToCloseCombat(h, 6, 1);
		CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.map.GetLocationByID(90));
		Assert.Equal(D, ccA.sideWithAmbushStatus);
		Assert.Contains("Text: Decide whether to withdraw from Ambush in Loc #90", h.Do("screen"));

		// (8,6) is not adjacent to Loc #90. (6,2), Loc #50, is.
		ww2t.Do(D, "SelectCounter", "10", "false");
		ww2t.Do(D, "SelectHex", "8", "6");
		Assert.False(ww2t.Do(D, "WithdrawFromAmbush"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ADJACENT, LastLog(h));
		ww2t.Do(D, "SelectHex", "6", "2");
		Assert.True(ww2t.Do(D, "WithdrawFromAmbush"));
		Assert.Equal(50, U(ww2t, 10).location.id);
		// Only squad 7 is left to fight after the leader withdrew.
		Assert.Equal(new List<Unit> { U(ww2t, 7) }, ccA.defenderUnits);

		ww2t.Do(A, "SelectHex", "5", "2");
		Assert.True(ww2t.Do(A, "LockCCSMC"));
		ww2t.Do(D, "SelectHex", "5", "2");
		Assert.True(ww2t.Do(D, "LockCCSMC"));
		Assert.True(ww2t.Do(A, "SwitchCCAttackMode", "0"));
		Assert.True(ww2t.Do(A, "CloseCombat"));
		Assert.True(ww2t.Do(D, "SwitchCCAttackMode", "0"));
		// 4 against 9 is 1:3, kill number 4, ambush -1: the Germans are gone before they attack
		ww2t.dice.logFileRolls.AddRange(new int[] { 2, 3 });
		Assert.True(ww2t.Do(D, "CloseCombat"));
		string screen = LastEvent(h);
		Assert.Contains("Text: Russian row 1 1:3 (kill number 4)", screen);
		Assert.Contains("Text: DR 5 + DRM -1 = 4", screen);
		Assert.DoesNotContain("Text: German row 1", screen);
		Assert.Contains("Text: Close Combat ended", screen);
		Assert.False(InPlay(ww2t, 3) || InPlay(ww2t, 4) || InPlay(ww2t, 5));
		Assert.True(InPlay(ww2t, 7));
	}

	[Fact]
	public void AmbushingAttackerStaysAndGroupsAreAssignedWithTheirSMC()
	{
		Harness h = new Harness();
		// German dr 1 - 1, Russian dr 6 - 1: the German has ambush status and stays
		WW2T ww2t = ToCloseCombat(h, 1, 6);
		CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.map.GetLocationByID(90));
		Assert.Equal(A, ccA.sideWithAmbushStatus);
		// Staying keeps the ambush status and leads on to the SMC assignment.
		Assert.True(ww2t.Do(A, "DontWithdrawFromAmbush"));
		Assert.Contains("Text: Assign all SMC in CCs in Loc #90", h.Do("screen"));

		ww2t.Do(A, "SelectHex", "5", "2");
		// 10 and 7 are Russian units.
		Assert.False(ww2t.Do(A, "AssignSMCToCCMMC", "10", "7"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_YOUR_UNITS, LastLog(h));
		// The leader's id comes first. Squad 3 is no SMC, so 3, 5 is not a valid pair.
		Assert.False(ww2t.Do(A, "AssignSMCToCCMMC", "3", "5"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_UNIT_IDS, LastLog(h));
		// AssignAndLockSMC selects the hex again itself.
		ww2t.Do(A, "DeselectAll");
		AssignAndLockSMC(ww2t);

		// the German's rows: the leader moves with the squad he is assigned to; he also arranges the Russian's units he attacks
		ww2t.Do(A, "SelectHex", "4", "3");
		Assert.False(ww2t.Do(A, "AssignUnitToCCGroup", "1", "5"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION, LastLog(h));
		ww2t.Do(A, "SelectHex", "5", "2");
		// Rows count from 0. With one row, the new row 1 may be opened, but row 2 may not.
		Assert.False(ww2t.Do(A, "AssignUnitToCCGroup", "2", "5"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS, LastLog(h));
		// Unit 9 takes no part in this Close Combat.
		Assert.False(ww2t.Do(A, "AssignUnitToCCGroup", "1", "9"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC, LastLog(h));
		Assert.True(ww2t.Do(A, "AssignUnitToCCGroup", "1", "5"));
		Assert.Equal(new List<int> { 4 }, ccA.attackerGroupsOfAttacker[0].unitIDs);
		Assert.Equal(new List<int> { 3, 5 }, ccA.attackerGroupsOfAttacker[1].unitIDs);
		Assert.True(ww2t.Do(A, "AssignUnitToCCGroup", "1", "10"));
		Assert.Single(ccA.defenderGroupsOfAttacker);
		Assert.Equal(new List<int> { 7, 10 }, ccA.defenderGroupsOfAttacker[0].unitIDs);
		// the Russian's rows stay his own
		Assert.Equal(new List<int> { 3, 4, 5 }, ccA.attackerGroupsOfDefender[0].unitIDs);

		// row 1 has no Russian row to attack; row 0 attacks 4 against 5 (1:2), first, with ambush -1
		Assert.Equal(new List<int> { 4, 0 }, ccA.attackerCCTColumns);
		Assert.True(ww2t.Do(A, "SwitchCCAttackMode", "0"));
		Assert.True(ww2t.Do(A, "CloseCombat"));
		// German 3 + 3 - 1 = 5 meets kill number 5. The Russian commits with no row switched to
		// attack, so he rolls nothing.
		ww2t.dice.logFileRolls.AddRange(new int[] { 3, 3 });
		Assert.True(ww2t.Do(D, "CloseCombat"));
		string screen = LastEvent(h);
		Assert.Contains("Text: German row 1 1:2 (kill number 5)", screen);
		Assert.Contains("Text: DR 6 + DRM -1 = 5", screen);
		Assert.False(InPlay(ww2t, 7) || InPlay(ww2t, 10));
	}

	[Fact]
	public void MeleeGoesOnNextPlayerTurnWithoutAmbushAndUnitsWithdrawFromIt()
	{
		Harness h = new Harness();
		WW2T ww2t = ToCloseCombat(h, 3, 3);
		CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.map.GetLocationByID(90));
		AssignAndLockSMC(ww2t);
		Assert.True(ww2t.Do(A, "SwitchCCAttackMode", "0"));
		Assert.True(ww2t.Do(A, "CloseCombat"));
		Assert.True(ww2t.Do(D, "SwitchCCAttackMode", "0"));
		// one more than the kill numbers 7 and 5: no effect, both sides stay locked in Melee
		ww2t.dice.logFileRolls.AddRange(new int[] { 4, 5, 3, 4 });
		// Both miss by one: German 4 + 5 - 1 = 8 against 7, Russian 3 + 4 - 1 = 6 against 5.
		Assert.True(ww2t.Do(D, "CloseCombat"));
		Assert.Contains("Text: Melee", LastEvent(h));
		foreach (int id in new int[] { 3, 4, 5, 7, 10 })
		{
			Assert.True(U(ww2t, id).isInMelee);
		}

		// the Russian's player turn, each phase ended, to its Close Combat phase
		ww2t.Do(A, "EndPhase");
		ww2t.Do(D, "EndPhase");
		foreach (string side in new string[] { D, A, D, D, A, D, D, A, D })
		{
			ww2t.Do(side, "EndPhase");
		}
		Assert.Equal(Scenario.PHASE_NAME_CLOSE_COMBAT, ww2t.scenario.phaseName);
		Assert.Equal(D, ww2t.scenario.attacker);
		ccA = ww2t.scenario.GetCloseCombatAttack(ww2t.map.GetLocationByID(90));
		// A Melee carried into the next player turn doesn't qualify for ambush again.
		Assert.False(ccA.qualifiesForAmbush);

		ww2t.Do(D, "DeselectAll");
		ww2t.Do(A, "DeselectAll");
		// Now the Russian is the scenario's attacker and assigns his leader first.
		ww2t.Do(D, "SelectHex", "5", "2");
		Assert.True(ww2t.Do(D, "AssignSMCToCCMMC", "10", "7"));
		Assert.True(ww2t.Do(D, "LockCCSMC"));
		ww2t.Do(A, "SelectHex", "5", "2");
		Assert.True(ww2t.Do(A, "LockCCSMC"));
		Assert.True(ww2t.Do(D, "SwitchCCAttackMode", "0"));

		// the Russian withdraws his squad with the leader assigned to it, to an ADJACENT location
		ww2t.Do(D, "SelectCounter", "10", "false");
		ww2t.Do(D, "SelectHex", "6", "2");
		Assert.False(ww2t.Do(D, "WithdrawFromMelee"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SMC_ASSIGNED, LastLog(h));
		// With true, squad 7 joins the selected leader, so both withdraw together and end at Loc
		// #50.
		ww2t.Do(D, "SelectCounter", "7", "true");
		ww2t.Do(D, "SelectHex", "8", "6");
		Assert.False(ww2t.Do(D, "WithdrawFromMelee"));
		Assert.Equal(Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT, LastLog(h));
		ww2t.Do(D, "SelectHex", "6", "2");
		Assert.True(ww2t.Do(D, "WithdrawFromMelee"));
		// withdrawing units don't attack
		Assert.Equal(0, ccA.attackerCCTColumns[0]);
		Assert.False(ccA.attackerGroupsOfAttacker[0].isAttacking);
		ww2t.Do(D, "SelectHex", "5", "2");
		Assert.True(ww2t.Do(D, "CloseCombat"));

		Assert.True(ww2t.Do(A, "SwitchCCAttackMode", "0"));
		// German 4 + 5 = 9 is above kill number 7 even with a -1. The Russians leave by the
		// withdrawal alone, out of Melee at Loc #50.
		ww2t.dice.logFileRolls.AddRange(new int[] { 4, 5 });
		Assert.True(ww2t.Do(A, "CloseCombat"));
		string screen = LastEvent(h);
		Assert.Contains("Text: German row 1 3:2 (kill number 7)", screen);
		Assert.DoesNotContain("Text: Russian row 1", screen);
		Assert.Contains("Text: Close Combat ended", screen);
		Assert.DoesNotContain("Exception", screen);
		foreach (int id in new int[] { 7, 10 })
		{
			Assert.Equal(50, U(ww2t, id).location.id);
			Assert.False(U(ww2t, id).isInMelee);
		}
		// With the Russians gone, squad 3 is out of Melee but stays in Loc #90.
		Assert.False(U(ww2t, 3).isInMelee);
		Assert.Equal(90, U(ww2t, 3).location.id);
	}
}
