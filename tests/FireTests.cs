using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// A hotseat match of the shipped scenario Outpost (map Village), started through the Harness as a player does: the
// setup is committed (the German's own setup lines first), the Russian sniper goes to (1,4), the German one to (6,3).
// German: squads 2 (E, assault fire, holds LMG 6) and 3 and leader 5 (8/-1) in (1,3) location 11, squad 4 in (2,3) 19,
// squad 12 (holds MMG 13) in (2,2) 18. Russian: squad 7 (holds MMG 11) and leader 10 in the stone building (5,2) 90, crew
// 14 with the 76mm gun 15 (HE, smoke) outside it in 42, squad 8 in the wooden building (6,4) 92, squad 9 (C) in (7,3) 59.
// Wood (3,3) is location 87, open ground (x,y) is x*8+y. The dice are set where they count (Dice.logFileRolls, as a log
// file's rolls).
public class FireMatch
{
	public static string G = Scenario.SCENARIO_ATTACKER;
	public static string R = Scenario.SCENARIO_DEFENDER;

	public Harness h;
	public WW2T ww2t;

	// copy: the test's own copy of the scenario, loaded as the match's autosave; setup: the German's setup lines
	public FireMatch(Func<string, string> copy = null, params string[] setup)
	{
		h = new Harness();
		ww2t = h.game.ww2t;
		string scenario = h.StartOutpostMatch(copy);
		// The snipers take their ids from the scenario's nextCounterID: the German's is that
		// number, the Russian's the one after.
		int sniper = int.Parse(Regex.Match(scenario, "<nextCounterID>(\\d+)</nextCounterID>").Groups[1].Value);
		h.Do("click Switch Player", "click End Inspection", "key Tab", "click End Inspection", "key Tab",
			"click Commit Setup", "click Yes, I'm done", "key Tab", "click Show Console");
		h.Do(setup);
		// Location 12 is (1,4) and 51 is (6,3), by x*8+y.
		h.Do("click Commit Setup", "click Yes, I'm done", "key Tab",
			Type(R, "SelectCounter", sniper + 1, "false"), Type(R, "SelectLocation", 12), "click Place Sniper", "click Commit Sniper", "key Tab",
			Type(G, "SelectCounter", sniper, "false"), Type(G, "SelectLocation", 51), "click Place Sniper", "click Commit Sniper");
		// Both snipers committed, the match must have reached the rally phase before any test goes
		// on.
		Assert.Equal(Scenario.PHASE_NAME_RALLY, ww2t.scenario.phaseName);
	}

	// a command line typed into the console
	public static string Type(string actor, string action, params object[] paras)
	{
		// "0" is the time field; the three flags come before the parameters, as in a log file
		// line.
		return "type 0 " + actor + " " + action + " true true true " + string.Join(" ", paras);
	}

	public bool Do(string actor, string action, params object[] paras)
	{
		return ww2t.Do(actor, action, paras);
	}

	// ends the phases (as End Phase does) until the phase is reached
	public void EndPhasesTo(string phaseName)
	{
		// At most 20 tries, so a phase that is never reached fails the assertion instead of
		// looping forever.
		for (int i = 0; i < 20 && ww2t.scenario.phaseName != phaseName; i++)
		{
			// The phase's actor may be refused (Do returns false); then the other side ends the
			// phase.
			if (!Do(ww2t.scenario.actor, "EndPhase"))
			{
				Do(ww2t.scenario.GetOtherSide(ww2t.scenario.actor), "EndPhase");
			}
		}
		Assert.Equal(phaseName, ww2t.scenario.phaseName);
	}

	// the side at the screen selects these counters (none: keeps its counters) and the location (0: none)
	public void Select(string side, int location, params int[] counters)
	{
		// Tab switches the side at the screen, so the tooltips and clicks that follow are those of
		// the selecting side.
		if (ww2t.guiActor != side)
		{
			h.Do("key Tab");
		}
		if (counters.Length > 0)
		{
			Do(side, "DeselectAll");
		}
		foreach (int id in counters)
		{
			// "true" adds to the selection; the console lines use "false" for the first counter to
			// replace the selection.
			Do(side, "SelectCounter", id.ToString(), "true");
		}
		if (location != 0)
		{
			// Adding keeps any location already selected, which spraying fire needs for its second
			// location.
			Do(side, "SelectLocationAdd", location.ToString());
		}
	}

	public void Rolls(params int[] rolls)
	{
		// Appended, not replaced: rolls left over from an earlier call are used first.
		ww2t.dice.logFileRolls.AddRange(rolls);
	}

	public string Screen(params string[] lines)
	{
		h.Do(lines);
		return h.Do("screen");
	}

	// the tool bar's tooltip of the button
	public string Tooltip(string button)
	{
		// Group 1 is the tooltip text up to the end of its line; with no tooltip the match fails
		// and the result is an empty string.
		return Regex.Match(Screen("hover " + button), "\n  Tooltip\n    Text: (.*)\n").Groups[1].Value;
	}

	public T Counter<T>(int id) where T : Counter
	{
		return (T)ww2t.GetCounterByID(id);
	}
}

public class FireTests
{
	static string G = FireMatch.G;
	static string R = FireMatch.R;

	[Fact]
	public void PrepFireShowsTheAttackAndItsResultAndBreaksTheTarget()
	{
		// the German sets up squads 2 and 3 and leader 5 in (2,4), in LOS of the wooden building (6,4) across the grain
		FireMatch m = new FireMatch(null, FireMatch.Type(G, "SelectCounter", 2, "false"), FireMatch.Type(G, "SelectCounter", 3, "true"),
			FireMatch.Type(G, "SelectCounter", 5, "true"), FireMatch.Type(G, "SelectLocation", 20), "click Setup Unit");
		string screen = m.Screen("click End Phase", "click Yes, end this phase", "key Tab", "click End Phase", "key Tab",
			FireMatch.Type(G, "SelectCounter", 2, "false"), FireMatch.Type(G, "SelectCounter", 5, "true"), FireMatch.Type(G, "SelectCounter", 6, "true"),
			FireMatch.Type(G, "SelectLocationAdd", 92), "hover Prep Fire");
		// Squad 2's 5 FP plus the LMG's 3 FP make 8 FP; on that column a PTC needs final DR 9 or
		// less, so with DRM 1 the DR must be 8 or less: 26/36 is 72%.
		Assert.Contains("Text: Loc# 92: 8 FP, DRM 1, 72% hit chance", screen);
		// DR 4, +2 (TEM 2, grain hindrance 1, leader -1): 8 FP on final DR 6 is a 2MC, the squad rolls 6 and breaks
		m.Rolls(3, 1, 4, 2);
		screen = m.Screen("click Prep Fire");
		foreach (string text in new string[] { "PrepFire", "LOS", "Firing Units/Weapons: #6 #2 ", "Original DR 4 (3,1)", "Loc #92 DRM +2",
			" = Final DR 6", "MC/2", "8 FP", "Attacked Units #8 ", "Broken 1", "--- DRM Debug Loc# 92 Leadership -1; Hindrance +1; TEM +2;" })
		{
			Assert.Contains("Text: " + text, screen);
		}
		Assert.True(m.Counter<Unit>(8).isBroken);
		// Squad 3 stands in the same location but was not selected, so it has not fired.
		Assert.True(m.Counter<Unit>(2).hasPrepFired && m.Counter<SupportWeapon>(6).hasPrepFired && !m.Counter<Unit>(3).hasPrepFired);
		// Every selected counter has fired, so Prep Fire is disabled.
		Assert.Contains("[Button, disabled] Prep Fire", screen);
		// squad 4 in (2,3) has no LOS past the wood to the stone building: it fires, with no effect
		m.Rolls(5, 4);
		screen = m.Screen(FireMatch.Type(G, "SelectCounter", 4, "false"), FireMatch.Type(G, "SelectLocation", 90), "click Prep Fire");
		Assert.Contains("Text: No LOS", screen);
		Assert.Contains("Text: NONE/0\n                  Text: 0 FP\n                  Text: Attacked Units #7 #10 ", screen);
		Assert.True(m.Counter<Unit>(4).hasPrepFired);
	}

	[Fact]
	public void DefensiveFirstFireOnTheMovingStackTurnsAndCommitsTheMGsCoveredArc()
	{
		FireMatch m = new FireMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		m.Select(G, 87, 4);
		Assert.True(m.Do(G, "Move"));
		// the Russian MMG, its squad and leader in the stone building fire at the squad in the wood
		m.Select(R, 87, 7, 10, 11);
		// 8 FP needs final DR 9 or less; with DRM -1 the DR must be 10 or less: 33/36 is 92%.
		Assert.Equal("Loc# 87: 8 FP, DRM -1, 92% hit chance ", m.Tooltip("Defensive\\nFirst Fire"));
		string screen = m.Screen("click Defensive\\nFirst Fire");
		Assert.Contains("Text: For Weapon # 11 in Loc #90", screen);
		// The MMG may not fire until its covered arc is committed; that event blocks the attack.
		Assert.IsType<WW2TSetCoveredArcEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		// turned away from the target its arc is not valid, turned back it is committed
		m.h.Do("click Turn CA <-", "click Turn CA <-");
		Assert.Equal(Tooltip.TOOLTIP_CA_NOT_VALID, m.Tooltip("Commit\\nCovered Arc"));
		// DR 7 -1 (leader, FFNAM, wood): 8 FP on final DR 6 is a 2MC, the squad rolls 5 and is pinned
		m.Rolls(4, 3, 3, 2);
		// Two turns right undo the two turns left, back to the arc that covers the target.
		screen = m.Screen("click Turn CA ->", "click Turn CA ->", "click Commit\\nCovered Arc");
		foreach (string text in new string[] { "FirstFire", "Firing Units/Weapons: #11 #7 ", "Original DR 7 (4,3)", "Loc #87 DRM -1",
			"MC/2", "8 FP", "Pinned 1", "--- DRM Debug Loc# 87 Leadership -1; FFNAM -1; TEM +1;" })
		{
			Assert.Contains("Text: " + text, screen);
		}
		Assert.True(m.Counter<Unit>(4).isPinned);
		Assert.True(m.Counter<SupportWeapon>(11).coveredArc.isFixed && m.Counter<SupportWeapon>(11).hasFirstFired && m.Counter<Unit>(7).hasFirstFired);
		// With the attack resolved the blocking event is the mover's again, so the movement goes
		// on.
		Assert.IsType<WW2TMFExpenditureInMovementPhaseEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
	}

	[Fact]
	public void FireLaneOfTheMGLeavesResidualFirepowerThatAttacksTheNextMover()
	{
		FireMatch m = new FireMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		m.Select(G, 87, 4);
		Assert.True(m.Do(G, "Move"));
		m.Select(R, 87, 11);
		Assert.Equal("Declare MGs to set a Fire Lane during next First Fire", m.Tooltip("Declare\\nFire Lane"));
		m.h.Do("click Declare\\nFire Lane");
		Assert.True(m.Counter<SupportWeapon>(11).hasDeclaredFireLane);
		// DR 10 -1: 8 FP on final DR 9 is a PTC, passed with 2
		m.Select(R, 87, 7, 10, 11);
		// The fire DR is 6+4; the PTC DR is 1+1.
		m.Rolls(6, 4, 1, 1);
		m.h.Do("click Defensive\\nFirst Fire", "click Commit\\nCovered Arc");
		Assert.True(m.Counter<SupportWeapon>(11).hasFireLane);
		// the lane from the stone building through the wood, and the squad's half of its 4 FP in the wood
		Assert.Equal(new int[] { 82, 87 }, m.ww2t.scenario.counters.FindAll(c => c is FireLaneResidualFirepower).ConvertAll(c => c.location.id).ToArray());
		ResidualFirepower residual = (ResidualFirepower)m.ww2t.scenario.counters.Find(c => c is ResidualFirepower);
		Assert.Equal(87, residual.location.id);
		Assert.Equal(2f, residual.fp);
		Assert.True(m.Do(R, "Pass"));
		// squad 3 comes through (2,3) into the wood: both attack it
		m.Select(G, 19, 3);
		// Moving into (2,3) first gives the Russian a chance to pass before the squad enters the
		// wood.
		Assert.True(m.Do(G, "Move") && m.Do(R, "Pass"));
		m.Select(G, 87, 3);
		// The residual FP attack takes 4+4 and the fire lane attack takes 5+2.
		m.Rolls(4, 4, 5, 2);
		string screen = m.Screen("click Move");
		Assert.Contains("Text: Residual FP\n                  Text: NONE/0\n", screen);
		Assert.Contains("Text: 2 FP\n                  Text: DR (4,4), 8 +0 DRM = \n", screen);
		Assert.Contains("Text: Fire Lane Residual FP\n", screen);
		Assert.Contains("Text: DR (5,2), 7 +0 DRM = \n", screen);
	}

	[Fact]
	public void FinalFireOutOfRangeIsRefusedAndAnUndirectedDoublesCowers()
	{
		FireMatch m = new FireMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		m.Select(G, 87, 4);
		Assert.True(m.Do(G, "Move") && m.Do(R, "Pass"));
		m.EndPhasesTo(Scenario.PHASE_NAME_DEFENSIVE_FIRE);
		// squad 9 (C: 4 FP, range 2) in (7,3): (1,3) is 6 hexes away, more than twice its range
		m.Select(R, 11, 9);
		Assert.Equal(Tooltip.TOOLTIP_RANGE_OUT_OF_REACH, m.Tooltip("Final Fire"));
		Assert.False(m.Do(R, "FinalFire"));
		m.Select(R, 87, 9);
		// 2 FP needs final DR 6 or less; with DRM 1 the DR must be 5 or less: 10/36 is 28%.
		Assert.Equal("Loc# 87: 2 FP, DRM 1, 28% hit chance ", m.Tooltip("Final Fire"));
		// doubles 8 without a leader: cowering, 2 FP (long range) goes one column left
		m.Rolls(4, 4, 1);
		string screen = m.Screen("click Final Fire");
		foreach (string text in new string[] { "FinalFire", "COWERING", "Original DR 8 (4,4)", "1 FP", "NONE/0", "--- DRM Debug Loc# 87 TEM +1; --- FPM Debug Loc# 87 Long Range Fire x0.5;" })
		{
			Assert.Contains("Text: " + text, screen);
		}
		Assert.True(m.Counter<Unit>(9).hasFinalFired);
		// A unit that has final fired is refused a second Final Fire.
		Assert.False(m.Do(R, "FinalFire"));
	}

	[Fact]
	public void SprayingFireThenOpportunityFireDeclaredInPrepFireFiresFullyInAdvancingFireBesideAssaultFire()
	{
		FireMatch m = new FireMatch(null, FireMatch.Type(G, "SelectCounter", 2, "false"), FireMatch.Type(G, "SelectCounter", 3, "true"),
			FireMatch.Type(G, "SelectCounter", 5, "true"), FireMatch.Type(G, "SelectLocation", 20), "click Setup Unit");
		m.EndPhasesTo(Scenario.PHASE_NAME_PREP_FIRE);
		// spraying fire at two adjacent locations: the LMG can, its squad cannot
		m.Select(G, 92, 6);
		m.Do(G, "SelectLocationAdd", "44");
		// The LMG's 3 FP is split in half over both locations. 1.5 FP needs final DR 5 or less:
		// with DRM 2 that is 3/36, 8%; with DRM -1 it is 15/36, 42%.
		Assert.Equal("Loc# 92: 1.5 FP, DRM 2, 8% hit chance Loc# 44: 1.5 FP, DRM -1, 42% hit chance ", m.Tooltip("Prep Fire"));
		m.Do(G, "SelectCounter", "2", "true");
		Assert.Equal(Tooltip.TOOLTIP_SPRAYING_FIRE, m.Tooltip("Prep Fire"));
		// Location 0 keeps the selected locations, while the counter given replaces the selected
		// counters.
		m.Select(G, 0, 3);
		Assert.Equal("Mark Unit(s) with Bounding Fire so they can fully fire in Advancing Fire Phase", m.Tooltip("Opportunity Fire"));
		string screen = m.Screen("click Opportunity Fire");
		Assert.Contains("Text: Opportunity Fire declared", screen);
		Assert.True(m.Counter<Unit>(3).isBoundingFire);
		m.Select(G, 92, 3);
		// A unit marked for bounding fire may not prep fire.
		Assert.Equal(Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING, m.Tooltip("Prep Fire"));
		m.EndPhasesTo(Scenario.PHASE_NAME_ADVANCING_FIRE);
		// squad 3 fires its full 4 FP, squad 2 (E) half its 5 FP +1 for assault fire, rounded up: 4
		m.Select(G, 92, 3);
		Assert.StartsWith("Loc# 92: 4 FP,", m.Tooltip("Advance Fire"));
		m.Select(G, 92, 2);
		Assert.StartsWith("Loc# 92: 4 FP,", m.Tooltip("Advance Fire"));
		m.Select(G, 92, 2, 3);
		// The two tooltips' 4 FP and 4 FP add up to 8.
		Assert.StartsWith("Loc# 92: 8 FP, DRM 2,", m.Tooltip("Advance Fire"));
		m.Rolls(5, 3);
		screen = m.Screen("click Advance Fire");
		foreach (string text in new string[] { "AdvFire", "Original DR 8 (5,3)", "Loc #92 DRM +3", "8 FP", "NONE/0" })
		{
			Assert.Contains("Text: " + text, screen);
		}
		Assert.True(m.Counter<Unit>(2).hasFired && m.Counter<Unit>(3).hasFired);
	}

	// the test's copy of the scenario: squad 4's copy as counter id in location, and the counters given
	static Func<string, string> Copy(int id, int location, int nextCounterID, string counters = "")
	{
		return scenario =>
		{
			// Singleline lets the lazy match span lines up to squad 4's first </Counter>; the
			// pattern depends on the four-space indent and the "\n" line end.
			string copy = Regex.Match(scenario, "    <Counter xsi:type=\"Squad\">\\s*<id>4</id>.*?</Counter>\n", RegexOptions.Singleline).Value;
			// Every <id> and <locationID> inside the copied element is replaced.
			copy = Regex.Replace(copy, "<id>\\d+</id>", "<id>" + id + "</id>");
			copy = Regex.Replace(copy, "<locationID>\\d+</locationID>", "<locationID>" + location + "</locationID>");
			// Only the text "<nextCounterID>16</nextCounterID>" is replaced, so the new value is
			// set only when the scenario holds 16. The copy and the counters go in just before the
			// closing </counters>.
			return scenario.Replace("<nextCounterID>16</nextCounterID>", "<nextCounterID>" + nextCounterID + "</nextCounterID>")
				.Replace("  </counters>", copy + counters + "  </counters>");
		};
	}

	// a weapon counter of the copy, possessed by unit 16 in the location
	static string Weapon(string type, int id, int location, string side, string values)
	{
		// The setup area is 0 for the German and 1 for the Russian, and the weapon is always
		// possessed by counter 16, the copied squad.
		return "    <Counter xsi:type=\"" + type + "\">\n      <id>" + id + "</id>\n      <locationID>" + location + "</locationID>\n"
			+ "      <nationality>" + (side == G ? "German" : "Russian") + "</nationality>\n      <owner>" + side + "</owner>\n"
			+ "      <setupCondition>\n        <turn>0</turn>\n        <phase>0</phase>\n        <setupAreaID>" + (side == G ? 0 : 1) + "</setupAreaID>\n      </setupCondition>\n"
			+ "      <variant>0</variant>\n      <breakdownNumber>12</breakdownNumber>\n      <isPossessed>true</isPossessed>\n      <isPossessedBy>16</isPossessedBy>\n"
			+ values + "    </Counter>\n";
	}

	[Fact]
	public void GunHitsTheMovingStackWithItsToHitThenOnTheIFT()
	{
		FireMatch m = new FireMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		m.Select(G, 87, 4);
		Assert.True(m.Do(G, "Move"));
		// the gun 15 of crew 14 in (5,2), range 2: 8 to hit, -1 point blank, +1 wood, -1 FFNAM
		m.Select(R, 87, 15);
		// Modified to-hit 8 with DRM -1 means a DR of 9 or less: 30/36 is 83%.
		Assert.Equal("Basic/Modified To Hit #8/8, DRM -1=83% hit chance", m.Tooltip("Defensive\\nFirst Fire"));
		m.h.Do("click Defensive\\nFirst Fire");
		Assert.IsType<WW2TSetCoveredArcEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		// DR 5 -1 hits; 76mm HE is 12 FP, DR 6: 3MC, passed with 3
		m.Rolls(2, 3, 3, 3, 2, 1);
		string screen = m.Screen("click Commit\\nCovered Arc");
		foreach (string text in new string[] { "To Hit attempt", "Basic/Modified To Hit # 8/8 Gun #15", "Original DR 5 (2,3)", "DRM -1 =  Final DR 4",
			"Hit vs", "Unit(s) #4", "FirstFire", "Original DR 6 (3,3)", "MC/3", "12 FP" })
		{
			Assert.Contains("Text: " + text, screen);
		}
	}

	[Fact]
	public void AmmoDialogChangesTheGunToSmokeThatItShootsIntoTheHex()
	{
		FireMatch m = new FireMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		m.Select(G, 87, 4);
		Assert.True(m.Do(G, "Move"));
		m.Select(R, 0, 15);
		Assert.Equal("Change ammunition and target type of the selected Gun", m.Tooltip("Change Ammo &\\nTarget Type"));
		string screen = m.Screen("click Change Ammo &\\nTarget Type");
		Assert.Contains("Ammo Dropdown\n                Text: HE\n", screen);
		Assert.Contains("Target Dropdown\n                Text: Infantry\n", screen);
		screen = m.Screen("click Ammo Dropdown");
		Assert.Contains("Ammo Dropdown\n                Text: Smoke\n", screen);
		// Choosing Smoke also switches the target type to Area.
		Assert.Contains("Target Dropdown\n                Text: Area\n", screen);
		m.h.Do("click OK");
		Gun gun = m.Counter<Gun>(15);
		Assert.Equal(Gun.AMMO_SMOKE, gun.wouldBeAmmo);
		Assert.Equal(Gun.TARGET_AREA, gun.wouldBeTargetType);
		// an area target is the whole hex
		m.Select(R, 87, 15);
		// An area target needs every location of the hex. 87 and 27 are both (3,3): 27 is 3*8+3.
		Assert.Equal(Tooltip.TOOLTIP_FIRE_ORDNANCE_AREA_LOCATIONS, m.Tooltip("Defensive\\nFirst Fire"));
		m.Do(R, "SelectLocationAdd", "27");
		// To-hit 9 with DRM 0 means a DR of 9 or less: 30/36 is 83%.
		Assert.Equal("Basic/Modified To Hit #7/9, DRM +0=83% hit chance", m.Tooltip("Defensive\\nFirst Fire"));
		m.Rolls(2, 3);
		screen = m.Screen("click Defensive\\nFirst Fire", "click Commit\\nCovered Arc");
		Assert.Contains("Text: shot into Loc #87 by Gun #15", screen);
		Assert.Equal(87, m.ww2t.scenario.counters.Find(c => c is SmokeShell).location.id);
	}

	[Fact]
	public void DCPlacedInTheMovementPhaseIsResolvedInAdvancingFire()
	{
		// a German squad with a DC in (4,3), next to the stone building
		FireMatch m = new FireMatch(Copy(16, 35, 18, Weapon("DemolitionCharge", 17, 35, G, "      <fp>30</fp>\n      <range>1</range>\n")));
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		m.Select(G, 90, 16, 17);
		Assert.Equal("Place DC for MF 2", m.Tooltip("Place\\nDemolition Charge"));
		string screen = m.Screen("click Place\\nDemolition Charge");
		Assert.Contains("Text: Place DC (MF spent)", screen);
		DemolitionCharge dc = m.Counter<DemolitionCharge>(17);
		Assert.True(dc.isIntendedToPlace);
		Assert.True(m.Do(R, "Pass"));
		// the placing squad's move ends with the phase: the DC is operably placed
		m.EndPhasesTo(Scenario.PHASE_NAME_DEFENSIVE_FIRE);
		Assert.True(dc.isOperablyPlaced);
		Assert.Equal(90, dc.location.id);
		m.EndPhasesTo(Scenario.PHASE_NAME_ADVANCING_FIRE);
		m.Select(G, 0, 16);
		// Without the DC itself selected the detonation is refused.
		Assert.Equal(Tooltip.TOOLTIP_ADV_FIRE_DC_NOT_OPERABLY_PLACED, m.Tooltip("Resolve Placed\\nDemolition Charge"));
		m.Select(G, 0, 16, 17);
		// The DR is 2+3 = 5, plus 3 is 8, on the 30 FP column.
		m.Rolls(2, 3);
		screen = m.Screen("click Resolve Placed\\nDemolition Charge");
		foreach (string text in new string[] { "Placed DC Detonation", "Original DR 5 (2,3)", "Loc #90 DRM +3", "K/4", "30 FP", "Attacked Units #7 #10 " })
		{
			Assert.Contains("Text: " + text, screen);
		}
	}

	[Fact]
	public void SmokeGrenadePlacedOnItsDrOrTheMoveEnds()
	{
		FireMatch m = new FireMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_MOVEMENT);
		m.Select(G, 19, 4);
		Assert.Equal("Attempt to place Smoke grenade on dr<=1", m.Tooltip("Place Smoke"));
		m.Rolls(1);
		string screen = m.Screen("click Place Smoke");
		Assert.Contains("Text: Original dr 1\n                  Text: Succeeded\n", screen);
		Assert.Equal(19, m.ww2t.scenario.counters.Find(c => c is SmokeGrenade).location.id);
		Assert.True(m.Do(R, "Pass"));
		// Squad 2 (E) places on dr 2 or less; squad 4 needed 1 or less.
		m.Select(G, 11, 2);
		Assert.Equal("Attempt to place Smoke grenade on dr<=2", m.Tooltip("Place Smoke"));
		m.Rolls(6);
		screen = m.Screen("click Place Smoke");
		Assert.Contains("Text: Original dr 6\n                  Text: Failed, Movement ended\n", screen);
		Assert.True(m.Counter<Unit>(2).hasMoveEnded);
		// The failed attempt adds no grenade: only the first one is there.
		Assert.Single(m.ww2t.scenario.counters.FindAll(c => c is SmokeGrenade));
	}

	[Fact]
	public void ConcealedFirerIsRevealedByTheEnemyRevealingAUnitOfHisOwn()
	{
		// every unit concealed, a German squad in (4,3)
		FireMatch m = new FireMatch(scenario => Copy(16, 35, 17)(scenario).Replace("<isConcealed>false</isConcealed>", "<isConcealed>true</isConcealed>"));
		m.EndPhasesTo(Scenario.PHASE_NAME_PREP_FIRE);
		m.Select(G, 90, 16);
		m.Rolls(5, 3);
		string screen = m.Screen("click Prep Fire");
		// the concealed target is attacked by area fire
		Assert.Contains("Text: --- DRM Debug Loc# 90 TEM +3; --- FPM Debug Loc# 90 PB Fire x2; Area Fire x0.5;", screen);
		Assert.Contains("Text: To unconceal Enemy Unit # 16 in Loc #35", screen);
		Assert.IsType<WW2TRevealUnitEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		m.Select(R, 0, 7, 9);
		// More than one unit selected is refused; exactly one unit may be revealed.
		Assert.Equal(Tooltip.TOOLTIP_REVEAL_UNIT_SELECTION, m.Tooltip("Reveal Unit"));
		m.Select(R, 0, 9);
		screen = m.Screen("click Reveal Unit");
		Assert.Contains("Text: MMC #9 Class C 4-2-6", screen);
		Assert.False(m.Counter<Unit>(16).IsConcealed());
		Assert.True(m.Counter<Unit>(9).IsConcealed());
		Assert.Null(m.ww2t.scenarioPlayer.GetBlockingEvent());
	}

	[Fact]
	public void SniperAttackOnTheFirersDRThenASniperCheckAgainstIt()
	{
		FireMatch m = new FireMatch();
		m.EndPhasesTo(Scenario.PHASE_NAME_PREP_FIRE);
		// the German's DR 3 is the Russian SAN: the Russian sniper's dr 2 is effective
		m.Select(G, 90, 4);
		// 2+1 = 3 is the Russian SAN (sanDefender is 3 before the kill, 2 after), so the sniper
		// attack is taken and its dr is 2.
		m.Rolls(2, 1, 2);
		string screen = m.Screen("click Prep Fire");
		Assert.Contains("Text: Sniper Attack dr 2", screen);
		Assert.IsType<WW2TSniperEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		m.h.Do("key Tab");
		Assert.Equal("Target Sniper", m.Tooltip("Target Sniper"));
		// it moves one hex North into (1,3), picks that location and there squad 3, and pins it
		m.Rolls(1, 1, 1, 2);
		screen = m.Screen("click Target Sniper");
		foreach (string text in new string[] { "Sniper Attack Result", "MMC #3 pinned", "Sniper Check Request", "Location #11" })
		{
			Assert.Contains("Text: " + text, screen);
		}
		Assert.True(m.Counter<Unit>(3).isPinned);
		Assert.Equal(11, m.ww2t.scenario.GetSniper(R).location.id);
		// the German's squad 2 and leader 5 there check it: dr 1 kills it, they count as having fired
		Assert.IsType<WW2TSniperCheckEvent>(m.ww2t.scenarioPlayer.GetBlockingEvent());
		m.h.Do("key Tab");
		Assert.Equal("Check the enemy Sniper with the Units in the Location (they count as having fired)", m.Tooltip("Check Sniper"));
		m.Rolls(1);
		screen = m.Screen("click Check Sniper");
		Assert.Contains("Text: Enemy Sniper Killed In Action, SAN -1", screen);
		Assert.Equal(2, m.ww2t.scenario.sanDefender);
		Assert.True(m.Counter<Unit>(2).hasPrepFired && m.Counter<Unit>(5).hasPrepFired && !m.Counter<Unit>(3).hasFired);
		// the pinned squad fires at half its FP
		m.Select(G, 90, 3);
		// Squad 3's 4 FP is halved to 2 while it is pinned.
		Assert.StartsWith("Loc# 90: 2 FP,", m.Tooltip("Prep Fire"));
	}

	[Fact]
	public void InfantryFireTableColumnsAndResults()
	{
		InfantryFireTable ift = InfantryFireTable.LoadChart(new Harness().game.vM);
		// columns 1 2 4 6 8 12 16 20 24 30 36: less than 1 FP has none, a shift stays on the table
		Assert.Equal(new int[] { 0, 1, 2, 2, 5, 6, 11, 4, 0, 11 }, new int[] { ift.GetFirepowerColumn(0.5f, 0), ift.GetFirepowerColumn(1, 0),
			ift.GetFirepowerColumn(2, 0), ift.GetFirepowerColumn(3.5f, 0), ift.GetFirepowerColumn(11, 0), ift.GetFirepowerColumn(12, 0),
			ift.GetFirepowerColumn(50, 0), ift.GetFirepowerColumn(8, -1), ift.GetFirepowerColumn(1, -1), ift.GetFirepowerColumn(36, 1) });
		// The FP of the column: 0 below 1 FP, 11 gives 8, 8 shifted -1 gives 6, 40 gives 36.
		Assert.Equal(new float[] { 0, 8, 6, 36 }, new float[] { ift.GetFirepower(0.5f, 0), ift.GetFirepower(11, 0), ift.GetFirepower(8, -1), ift.GetFirepower(40, 0) });
		// HE equivalency of a caliber; AP as HE one column less
		Assert.Equal(new float[] { 1, 12, 8, 36 }, new float[] { ift.GetOrdnanceFirepower(15, 0), ift.GetOrdnanceFirepower(76, 0),
			ift.GetOrdnanceFirepower(76, -1), ift.GetOrdnanceFirepower(280, 0) });

		InfantryFireTableResult result = ift.GetResult(12, 2, 0);
		Assert.Equal(new object[] { InfantryFireTableResult.KIA, 2, 12f, true, 2 }, new object[] { result.result, result.number, result.fpIFT, result.couldCauseRubble, result.rubbleKIANumber });
		result = ift.GetResult(8, 7, -1);
		Assert.Equal(new object[] { InfantryFireTableResult.MC, 2, 8f, -1f, false }, new object[] { result.result, result.number, result.fpIFT, result.drm, result.couldCauseRubble });
		result = ift.GetResult(2, 1, 0);
		Assert.Equal(new object[] { InfantryFireTableResult.KIA, 1 }, new object[] { result.result, result.number });
		// cowering: one column left, 2 FP on the 1 FP column
		result = ift.GetResult(2, 1, 0, -1);
		Assert.Equal(new object[] { InfantryFireTableResult.CR, 1, 1f, true }, new object[] { result.result, result.number, result.fpIFT, result.inflictsDMOnAlreadyBrokenUnits });
		Assert.Equal(InfantryFireTableResult.NMC, ift.GetResult(1, 4, 0).result);
		Assert.Equal(InfantryFireTableResult.KIA, ift.GetResult(1, -3, 0).result);
		// 1 FP shifted one column left reaches column 0, which has no effect on any DR.
		Assert.Equal(InfantryFireTableResult.NONE, ift.GetResult(1, 3, 0, -1).result);
		Assert.False(ift.GetResult(1, 5, 0).inflictsDMOnAlreadyBrokenUnits);
		// the last effect of each column is a PTC on final DR 4 + column (as the fire attack's hit chance counts it)
		for (int column = 1; column <= 11; column++)
		{
			// firepowerColumns is zero-based while the column numbers start at 1:
			// firepowerColumns[0] is the 1 FP column.
			float fp = ift.firepowerColumns[column - 1];
			Assert.Equal(InfantryFireTableResult.PTC, ift.GetResult(fp, 4 + column, 0).result);
			Assert.Equal(InfantryFireTableResult.NONE, ift.GetResult(fp, 5 + column, 0).result);
			// A final DR of 12 + 9 = 21 is past the last effect of every column.
			Assert.Equal(InfantryFireTableResult.NONE, ift.GetResult(fp, 12, 9).result);
		}
	}

	[Fact]
	public void ToHitNumbersOfTheTable()
	{
		Gun gun = new InfantryHowitzer();
		gun.barrelLength = Gun.BARREL_LENGTH_SHORT;
		gun.wouldBeTargetType = Gun.TARGET_INFANTRY;
		Assert.Equal(new int[] { 8, 8, 6, 5, -2, 0 }, new int[] { ToHitTable.GetBasicToHit(Scenario.NATIONALITY_RUSSIAN, 1, gun),
			ToHitTable.GetBasicToHit(Scenario.NATIONALITY_RUSSIAN, 6, gun), ToHitTable.GetBasicToHit(Scenario.NATIONALITY_RUSSIAN, 7, gun),
			ToHitTable.GetBasicToHit(Scenario.NATIONALITY_RUSSIAN, 13, gun), ToHitTable.GetBasicToHit(Scenario.NATIONALITY_RUSSIAN, 60, gun),
			ToHitTable.GetBasicToHit(Scenario.NATIONALITY_GERMAN, 1, gun) });
		// a short barrel loses one beyond 12 hexes, smoke gains two within 12
		Assert.Equal(new int[] { 6, 4 }, new int[] { ToHitTable.GetModifiedToHit(6, 7, gun), ToHitTable.GetModifiedToHit(5, 13, gun) });
		gun.wouldBeTargetType = Gun.TARGET_AREA;
		gun.wouldBeAmmo = Gun.AMMO_SMOKE;
		gun.barrelLength = Gun.BARREL_LENGTH_NORMAL;
		Assert.Equal(new int[] { 7, 9, 8, 8 }, new int[] { ToHitTable.GetBasicToHit(Scenario.NATIONALITY_RUSSIAN, 2, gun),
			ToHitTable.GetModifiedToHit(7, 2, gun), ToHitTable.GetBasicToHit(Scenario.NATIONALITY_RUSSIAN, 20, gun), ToHitTable.GetModifiedToHit(8, 20, gun) });
	}

	[Fact]
	public void MoraleCheckOutcomes()
	{
		FireMatch m = new FireMatch();
		// The number is the MC's DRM: squad 4 with 2+3 = 5, +1 is 6, passes its morale 7; with 3+3
		// = 6, +1 is 7, it is pinned.
		Func<int, Unit[], MoraleCheck> check = (number, units) => new MoraleCheck(new System.Collections.Generic.List<Unit>(units), number, true);
		Unit squad4 = m.Counter<Unit>(4), squad3 = m.Counter<Unit>(3), squad9 = m.Counter<Unit>(9), squad7 = m.Counter<Unit>(7);
		// German 1st line squad: morale 7, ELR 3; passed, pinned on its morale, broken above it
		m.Rolls(2, 3, 3, 3);
		MoraleCheck mc = check(1, new Unit[] { squad4 });
		Assert.False(squad4.isPinned || squad4.isBroken);
		mc = check(1, new Unit[] { squad4 });
		Assert.True(squad4.isPinned && mc.unitsPinned == 1);
		// 4+4 = 8 is above morale 7, so squad 3 breaks but stays in play.
		m.Rolls(4, 4);
		mc = check(0, new Unit[] { squad3 });
		Assert.True(squad3.isBroken && mc.unitsBroken == 1 && squad3.IsInPlay());
		// broken and failing its broken morale: casualty reduced to a half squad (DM), which is then eliminated
		m.Rolls(5, 5);
		mc = check(0, new Unit[] { squad3 });
		Assert.False(squad3.IsInPlay());
		Assert.Equal(1, mc.unitsReduced);
		Unit halfSquad = (Unit)m.ww2t.scenario.counters.Find(c => c is HalfSquad && ((Unit)c).IsInPlay());
		Assert.True(halfSquad.isBroken && halfSquad.isDesperationMorale);
		m.Rolls(6, 5);
		mc = check(0, new Unit[] { halfSquad });
		Assert.False(halfSquad.IsInPlay());
		Assert.Equal(1, mc.unitsEliminated);
		// Russian conscripts: morale 6, ELR 2; failing by more than the ELR replaces them by two broken half squads
		m.Rolls(5, 4);
		mc = check(0, new Unit[] { squad9 });
		Assert.False(squad9.IsInPlay());
		Assert.Equal(1, mc.unitsReduced);
		Assert.Equal(new bool[] { true, true }, m.ww2t.map.GetLocationByID(59).GetUnits().ConvertAll(u => u is HalfSquad && u.isBroken).ToArray());
		// a 12 is a casualty MC: reduced and broken
		m.Rolls(6, 6);
		mc = check(0, new Unit[] { squad7 });
		Assert.False(squad7.IsInPlay());
		Assert.True(m.ww2t.map.GetLocationByID(90).GetUnits().Find(u => u is HalfSquad).isBroken);
		// the leader's DRM helps the others: leader 10 (morale 8) and squad 8 (morale 7) pass with 7, the squad with -1
		m.Rolls(4, 3, 4, 3);
		mc = check(0, new Unit[] { m.Counter<Unit>(8), m.Counter<Unit>(10) });
		Assert.Equal(0, mc.unitsPinned);
		// Alone the same 7 equals squad 8's morale 7 with no leader DRM, so it is pinned.
		m.Rolls(4, 3);
		mc = check(0, new Unit[] { m.Counter<Unit>(8) });
		Assert.True(m.Counter<Unit>(8).isPinned);
	}
}
