/*
 * Drives the scenario editor through a Harness that replays clicks and console lines on the
 * shipped Outpost scenario, then checks both the text the harness prints and the Scenario object
 * the game holds. OpenOutpost brings each test's own Harness into the editor with Outpost loaded
 * and the console open, and Type wraps engine commands for that console. The editing test saves
 * over the scenario file, so it keeps the shipped bytes and writes them back in a finally block
 * for the tests that load Outpost after it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The scenario editor on the shipped scenario Outpost (see src/Assets/StreamingAssets/Scenarios/Outpost): German squads
// 2-4 and 12, leader 5, LMG 6 (held by 2), MMG 13 (held by 12), setup area 0; Russian squads 7-9, leader 10, MMG 11 (held
// by 7), crew 14 with the gun 15, setup area 1; new counters get 16, 17, ...
public class ScenarioEditorTests
{
	/// <summary>
	/// Ends by opening the console, since the lines built by Type are typed into it.
	/// </summary>
	static Harness OpenOutpost()
	{
		Harness h = new Harness();
		h.Do("click Edit Scenario", "click Load Scenario", "click Outpost", "click Load", "click Show Console");
		return h;
	}

	/// <summary>
	/// For example Type("DeselectAll true false true") gives "type 0 engine DeselectAll true false
	/// true".
	/// </summary>
	static string Type(string command)
	{
		return "type 0 engine " + command;
	}

	[Fact]
	public void EditSaveCloseAndLoadAgainKeepsTheChanges()
	{
		Harness h = OpenOutpost();
		string path = Path.Combine(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], "Outpost");
		// Read before any step runs, because the Save Scenario click below overwrites this file.
		byte[] shipped = File.ReadAllBytes(path);
		try
		{
			// New counters take ids in order: the setup area on locations 29 and 30 gets 16, the
			// one on hex (8,6) gets 17 and is removed again, and the unit added at hex (3,5) gets
			// 18. Counter 3 is removed before the save, so after the reload selecting it leaves
			// the engine's selection on 18, which the last assertion checks.
			string output = h.Do(
				Type("SelectHex true false true 3 5"), Type("SelectLocationAdd true false true 30"), "click Add Setup Area",
				Type("SelectHex true false true 8 6"), "click Add Setup Area",
				Type("DeselectAll true false true"), "click Add Unit", Type("SelectSetupArea true false true 17"), "click Remove Setup Area",
				Type("SelectHex true false true 3 5"), "click Add Unit",
				Type("SelectCounter true false true 18 false"), Type("SelectSetupArea true false true 16"), "click Assign Setup Cond", Type("SetConcealmentPoints true false true 3"),
				Type("SelectCounter true false true 18 false"),
				Type("SelectCounter true false true 3 false"), "click Remove Counter",
				Type("SelectCounter true false true 4 false"), Type("SelectCounter true false true 6 true"), "click Assign SW",
				Type("SelectHex true false true 6 4"), "click Rubble Location\\nWood",
				"click Save Scenario", Type("CloseScenario true false true"),
				"click Load Scenario", "click Outpost", "click Load",
				Type("SelectCounter true false true 18 false"), Type("SelectCounter true false true 3 false"),
				Type("SelectHex true false true 6 4"), "click Show Properties", "screen");

			Assert.DoesNotMatch("(?m)^Exception", output);
			Assert.Contains("Assigned Turn, Phase, SetupArea # to PlayerCounters: 0, 0, 16", output);
			Assert.DoesNotContain("Command SelectCounter failed", output);
			Assert.Contains("Location or hex not found", output);
			Assert.Contains("Text: Rubble of WoodenBuilding", output);

			Scenario s = h.game.ww2t.scenario;
			// Ids 3 and 17 are gone as removed counters, 16 and 18 are the kept area and the added
			// squad, and 19 is the counter the rubble click created.
			Assert.Equal(new int[] { 0, 1, 2, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 19 }, s.counters.Select(c => c.id));
			Assert.Equal(new List<int> { 29, 30 }, ((SetupArea)s.GetCounterByID(16)).locationIDs);
			Assert.Equal(3, ((SetupArea)s.GetCounterByID(16)).GetConcealmentPoints(WW2T.ACTOR_ENGINE));
			Squad added = (Squad)s.GetCounterByID(18);
			Assert.Equal(new object[] { "German", Scenario.SCENARIO_ATTACKER, "1", 29, 16 }, new object[] { added.nationality, added.owner, added.clazz, added.locationID, added.setupCondition.setupAreaID });
			// The weapon assigned to squad 4 now reports location 19.
			Assert.Equal(19, s.GetCounterByID(6).locationID);
			Assert.Equal(s.GetCounterByID(6), ((Infantry)s.GetCounterByID(4)).supportWeapons.Single());
			Assert.Equal(92, s.GetCounterByID(19).locationID);
			Assert.Contains(s.GetCounterByID(18), h.game.ww2t.selection.GetPlayerCounters(WW2T.ACTOR_ENGINE));
		}
		finally
		{
			// Runs even when an assertion fails, so later loads of Outpost see the shipped file
			// again.
			File.WriteAllBytes(path, shipped);
		}
	}

	[Fact]
	public void ShippedScenarioLoadsAndSavesUnchanged()
	{
		Harness h = OpenOutpost();
		string output = h.Do("click Save Scenario", "screen");
		string loaded = Regex.Match(output, "Scenario loaded with Hash (\\w+)").Groups[1].Value;
		Assert.Equal(loaded, Regex.Match(output, "Scenario saved with Hash (\\w+)").Groups[1].Value);
		// Guards the equality above: if neither pattern matched, both groups would be empty and
		// still equal.
		Assert.NotEqual("", loaded);

		// the load wired what the file names: sides, units, weapons held, control, victory condition
		Scenario s = h.game.ww2t.scenario;
		Assert.Equal("Russian", s.GetNationalityBySide(Scenario.SCENARIO_DEFENDER));
		// Unit lists hold squads, leaders and the crew, but no support weapons, guns or setup
		// areas.
		Assert.Equal(new int[] { 2, 3, 4, 5, 12 }, s.GetUnits(Scenario.SCENARIO_ATTACKER).Select(u => u.id));
		Assert.Equal(new int[] { 7, 8, 9, 10, 14 }, s.GetUnits(Scenario.SCENARIO_DEFENDER).Select(u => u.id));
		Assert.Equal(11, ((Infantry)s.GetCounterByID(7)).supportWeapons.Single().id);
		Assert.Equal(15, ((Infantry)s.GetCounterByID(14)).guns.Single().id);
		Assert.Equal(s.GetCounterByID(1), ((PlayerCounter)s.GetCounterByID(8)).setupCondition.setupArea);
		Assert.True(h.game.ww2t.map.GetLocationByID(92).IsControlledBy(Scenario.SCENARIO_DEFENDER));
		// At the start the defender controls location 92, and the victory condition, on locations
		// 90 and 92, is not met.
		Assert.False(s.victoryCondition.Test(h.game.ww2t));
		Assert.Equal(new int[] { 90, 92 }, s.victoryCondition.GetLocations(h.game.ww2t).Select(l => l.id));
	}

	[Fact]
	public void SelectionSelectsAddsAndDeselectsBySide()
	{
		Harness h = OpenOutpost();
		WW2T ww2t = h.game.ww2t;
		Selection selection = ww2t.selection;
		string a = Scenario.SCENARIO_ATTACKER, d = Scenario.SCENARIO_DEFENDER;
		// Returns the actor's selected counter ids in selection order.
		System.Func<string, int[]> counters = actor => selection.GetPlayerCounters(actor).Select(c => c.id).ToArray();

		// The last argument is the add flag; the sequence below shows squad 3 joining 2 without
		// it, squad 4 replacing both, and a repeated 2 dropping out of { 4, 2 }.
		ww2t.Do(a, "SelectCounter", "2", "false");
		Assert.Equal(new int[] { 2 }, counters(a));
		Assert.Equal(0, selection.GetSetupArea(a).id);
		ww2t.Do(a, "SelectCounter", "3", "false");
		Assert.Equal(new int[] { 2, 3 }, counters(a));
		ww2t.Do(a, "SelectCounter", "4", "false");
		Assert.Equal(new int[] { 4 }, counters(a));
		ww2t.Do(a, "SelectCounter", "2", "true");
		Assert.Equal(new int[] { 4, 2 }, counters(a));
		ww2t.Do(a, "SelectCounter", "2", "false");
		Assert.Equal(new int[] { 4 }, counters(a));
		// The engine actor sees the same counters as the attacker here.
		Assert.Equal(counters(a), counters(WW2T.ACTOR_ENGINE));

		ww2t.Do(d, "SelectCounter", "7", "false");
		ww2t.Do(d, "SelectCounter", "11", "false");
		Assert.Equal(new int[] { 7, 11 }, counters(d));
		// The defender's selection is split by kind: squad 7 as a unit, MMG 11 as a support
		// weapon.
		Assert.Equal(new int[] { 7 }, selection.GetUnits(d, d).Select(u => u.id));
		Assert.Equal(new int[] { 11 }, selection.GetSupportWeapons(d, d).Select(w => w.id));
		Assert.Equal(1, selection.GetSetupArea(d).id);
		Assert.Equal(new int[] { 4 }, counters(a));

		ww2t.Do(a, "SelectLocation", "11");
		ww2t.Do(a, "SelectLocationAdd", "19");
		Assert.Equal(new int[] { 11, 19 }, selection.GetLocations(a).Select(l => l.id));
		Assert.Equal(2, selection.GetHexes(a).Count);
		// Adding an already selected location drops it again, and the hex count follows.
		ww2t.Do(a, "SelectLocationAdd", "19");
		Assert.Equal(new int[] { 11 }, selection.GetLocations(a).Select(l => l.id));
		Assert.Single(selection.GetHexes(a));
		Assert.Empty(selection.GetLocations(d));
		// Selecting the only selected location again clears it, so no attacker hex stays selected.
		ww2t.Do(a, "SelectLocation", "11");
		Assert.False(selection.IsAttackerHexSelected());

		// Clears only the defender's counters and setup area; the attacker keeps squad 4.
		ww2t.Do(d, "DeselectAll");
		Assert.Empty(counters(d));
		Assert.Null(selection.GetSetupArea(d));
		Assert.Equal(new int[] { 4 }, counters(a));
	}
}
