using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The national capabilities chart as the counters of the shipped scenario Outpost use it, and the dice.
public class CountersAndDiceTests
{
	[Fact]
	public void CountersTakeTheirValuesFromTheChart()
	{
		Harness h = new Harness();
		h.Do("click Edit Scenario", "click Load Scenario", "click Outpost", "click Load");
		WW2T ww2t = h.game.ww2t;
		Scenario s = ww2t.scenario;

		// added by the editor: values and sorting from the chart entry of nationality + clazz + type + variant
		string output = h.Do("click Show Console", "type 0 engine AddSquad true false true Russian scenarioDefender E 0 60",
			"type 0 engine AddLeader true false true German scenarioAttacker 9 -2 11",
			"type 0 engine AddSquad true false true Russian scenarioDefender 2 0 60", "screen");
		// The scenario's next counter id was 16, so the two successful adds are 16 and 17.
		Squad elite = (Squad)s.GetCounterByID(16);
		Assert.Equal(new object[] { 6f, 2f, 8, 9, true, 12040 }, new object[] { elite.fp, elite.range, elite.morale, elite.brokenMorale, elite.assaultFire, elite.sorting });
		Leader leader = (Leader)s.GetCounterByID(17);
		Assert.Equal(new object[] { 9, -2, 14364 }, new object[] { leader.morale, leader.leadershipDRM, leader.sorting });
		Assert.Equal(13010, s.GetCounterByID(6).sorting);
		// A clazz with no chart entry fails the command with the dictionary's missing-key message;
		// it is reported in the console and no counter is added.
		Assert.Contains("Command AddSquad failed: The given key '2Squad0' was not present in the dictionary.", output);
		// The failed add takes no id: 16 and 17 are used, 18 is next.
		Assert.Equal(18, s.nextCounterID);

		// replacement takes the chart's next clazz (German E -> 1, the LMG goes along; Russian C -> ELR5: two half squads),
		// deployment two half squads, a leader the next morale / DRM
		Squad replacement = (Squad)((Squad)s.GetCounterByID(2)).ReplaceUnit().Single();
		Assert.Equal(new object[] { "1", 4f, 6f, 7 }, new object[] { replacement.clazz, replacement.fp, replacement.range, replacement.morale });
		Assert.Equal(6, replacement.supportWeapons.Single().id);
		Assert.Null(s.GetCounterByID(2));
		List<Unit> halfSquads = ((Squad)s.GetCounterByID(9)).ReplaceUnit();
		Assert.Equal(new object[] { "C", 2f, 6, "C", 2f, 6 }, halfSquads.SelectMany(u => new object[] { ((HalfSquad)u).clazz, ((HalfSquad)u).fp, u.morale }));
		Assert.Null(s.GetCounterByID(9));
		Assert.Equal(new object[] { "1", 2f, 7, "1", 2f, 7 }, ((Squad)s.GetCounterByID(8)).Deploy().SelectMany(u => new object[] { u.clazz, u.fp, u.morale }));
		Leader russian = (Leader)s.GetCounterByID(10);
		// A leader is not swapped for a new counter: the same object comes back with the chart's
		// next morale and DRM.
		Assert.Same(russian, russian.ReplaceUnit().Single());
		Assert.Equal(new object[] { 8, 0 }, new object[] { russian.morale, russian.leadershipDRM });
	}

	[Fact]
	public void DiceUseTheRollsOfALogFileFirst()
	{
		Harness h = new Harness();
		WW2T ww2t = h.game.ww2t;
		Dice dice = ww2t.dice;

		// rolls written to a log file while it is written are read back from it in the same order
		ww2t.WriteLogFile(WW2T.ACTOR_ENGINE, "dice");
		int[] written = dice.Roll(3, 1, 6).result;
		ww2t.StopLogFile(WW2T.ACTOR_ENGINE);
		Assert.All(written, r => Assert.InRange(r, 1, 6));
		ww2t.ReadLogFileTimed(WW2T.ACTOR_ENGINE, "dice", "0");
		// The rolls are read back only after the harness waits, so the roll below must come after
		// it.
		h.Do("wait 2");
		Assert.Equal(written, dice.Roll(3, 1, 6).result);

		// Seven rolls are consumed in order: 3+4 = 7, not doubles; 5+5 = 10, doubles; then one dr
		// per unit 2, 6, 6, so units 1 and 2 tie for the highest.
		File.WriteAllLines(Game.CONFIG[Game.CONFIG_DIR_LOGS] + "supplied", new string[] {
			"0 engine DiceRoll False False False 3", "0 engine DiceRoll False False False 4",
			"0 engine DiceRoll False False False 5", "0 engine DiceRoll False False False 5",
			"0 engine DiceRoll False False False 2", "0 engine DiceRoll False False False 6", "0 engine DiceRoll False False False 6" });
		ww2t.ReadLogFileTimed(WW2T.ACTOR_ENGINE, "supplied", "0");
		h.Do("wait 2");
		DiceRoll dr = dice.Roll(2, 1, 6);
		Assert.Equal(new object[] { 7, false }, new object[] { dr.sum, dr.isDoubles });
		dr = dice.Roll(2, 1, 6);
		Assert.Equal(new object[] { 10, true }, new object[] { dr.sum, dr.isDoubles });

		// random selection: the items of the highest dr, here the second and third of three
		Unit[] units = { new Squad(), new Squad(), new Squad() };
		Assert.Equal(new Unit[] { units[1], units[2] }, dice.RandomSelectUnits(units).OrderBy(u => System.Array.IndexOf(units, u)));
		Assert.Empty(dice.logFileRolls);

		// The chance, in whole percent, of 2d6 rolling at most t: 1/36 rounds to 3, 21/36 to 58,
		// 36/36 is 100 and below 2 is 0.
		Assert.Equal(new float[] { 3f, 58f, 100f, 0f }, new int[] { 2, 7, 12, 1 }.Select(t => DiceRoll.GetChance(t)));
	}
}
