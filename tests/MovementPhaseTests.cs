using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// A hotseat match of the shipped scenario Outpost (map Village), started through the Harness as a player does; the
// setup is committed as the scenario places it and the phases are ended with WW2T.Do, as the tool bar's End Phase does.
// German (scenarioAttacker): squads 2 (holds LMG 6) and 3 and leader 5 in hex (1,3) location 11, squad 4 in (2,3) 19.
// Russian (scenarioDefender): squad 7 (holds MMG 11) and leader 10 in the stone building (5,2) 90, squad 8 in the
// wooden building (6,4) 92, squad 9 in (7,3) 59. Open ground location of hex (x,y): x*8+y; road (4,y): 79+y; wood (3,2)
// 86, (3,3) 87. The console log (refused commands log the rule's tooltip) is kept in `log`.
public class OutpostMatch
{
	public static string GERMAN = Scenario.SCENARIO_ATTACKER;
	public static string RUSSIAN = Scenario.SCENARIO_DEFENDER;

	public Harness h;
	public WW2T ww2t;
	public List<string> log = new List<string>();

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

	// counterXML: counters of the test's own, added to its copy of the scenario (ids from 12 on), loaded as its autosave
	public OutpostMatch(string counterXML = null)
	{
		h = new Harness();
		ww2t = h.game.ww2t;
		h.Do("click Play Match", "click Hotseat", "click Create", "click Select Scenario", "click Outpost",
			"click Select Scenario", "type M1", "click Create Match", "click Hotseat", "click M1");
		int firstSniperID = 12;
		if (counterXML == null)
		{
			h.Do("click Load");
		}
		else
		{
			string scenario = File.ReadAllText(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS] + "Outpost");
			firstSniperID += Regex.Matches(counterXML, "<Counter ").Count;
			scenario = scenario.Replace("  </counters>", counterXML + "  </counters>")
				.Replace("<nextCounterID>12</nextCounterID>", "<nextCounterID>" + firstSniperID + "</nextCounterID>");
			File.WriteAllText(Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE] + "M1_Outpost_test", scenario);
			string match = File.ReadAllText(Game.CONFIG[Game.CONFIG_DIR_MATCHES] + "M1");
			File.WriteAllText(Game.CONFIG[Game.CONFIG_DIR_MATCHES] + "M1", match.Replace("<lastAutosave />", "<lastAutosave>M1_Outpost_test</lastAutosave>"));
			h.Do("click Load from Autosave");
		}
		h.game.vM.AddView(new LogLines(log));
		// setup as placed, the snipers (German first, then Russian) in hex (5,3)
		Assert.True(Do(RUSSIAN, "EndInspection") && Do(GERMAN, "EndInspection"));
		Assert.True(Do(RUSSIAN, "CommitSetup") && Do(GERMAN, "CommitSetup"));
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
		if (counters.Length > 0)
		{
			Do(actor, "DeselectAll");
		}
		foreach (int id in counters)
		{
			Do(actor, "SelectCounter", id.ToString(), "true");
		}
		if (location != 0)
		{
			Do(actor, "SelectLocation", location.ToString());
		}
	}

	// the command is refused with the rule's tooltip, logged in the console
	public void Refused(string tooltip, string actor, string action, params object[] paras)
	{
		log.Clear();
		Assert.False(Do(actor, action, paras));
		Assert.Contains(tooltip, log);
	}

	public string Screen(params string[] lines)
	{
		List<string> all = new List<string>(lines);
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
		Assert.True(m.Do(R, "Pass"));
		// 4 MF of the squads + 2 of the leader: 5 more open ground / road hexes, then no MF left
		foreach (int location in new int[] { 13, 14, 22, 30, 85 })
		{
			m.Select(G, location);
			Assert.True(m.Do(G, "Move"));
			Assert.True(m.Do(G, "PassOtherPlayer"));
		}
		Assert.Equal(6f, m.Unit(3).mfSpent);
		m.Select(G, 84);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF required: 1", G, "Move");
		Assert.Equal(85, m.Unit(3).location.id);
		// the defender moves nothing, nor into a non adjacent location
		m.Select(G, 21, 4);
		m.Refused(Tooltip.TOOLTIP_MOVEMENT_SELECT_LOC_ADJACENT, G, "Move");
		m.Select(R, 83, 9);
		m.Refused(Tooltip.TOOLTIP_ACTIVE_PLAYER, R, "Move");
	}
}
