/*
 * Exercises Rally phase actions for a hotseat Outpost match started by StartRally. Refusals are
 * read from a button's tooltip through SetupPhaseTests.Tooltip, so the text must match the rule's
 * message exactly. Accepted actions are clicked through the Harness, with any dice rolls queued
 * beforehand in w.dice.logFileRolls. Units are broken or weapons malfunctioned by calling the
 * counters directly, to set up each case.
 */
using System.Linq;
using Xunit;

// The Rally phase of turn 1 of a hotseat match of the shipped scenario Outpost (counters: see SetupPhaseTests). The
// German attacks and rallies first, at the screen. Dice rolls are given as the log file's rolls are (Dice.logFileRolls).
public class RallyPhaseTests
{
	static readonly string G = SetupPhaseTests.G;
	static readonly string R = SetupPhaseTests.R;

	// Setup as the scenario sets it up, snipers to (1,4) and (6,3): the Rally phase starts.
	static WW2T StartRally(Harness h)
	{
		WW2T w = SetupPhaseTests.StartMatch(h);
		// Each setup step is done by the Russian and then the German, and only then does the phase
		// move on.
		w.Do(R, "EndInspection");
		w.Do(G, "EndInspection");
		w.Do(R, "CommitSetup");
		w.Do(G, "CommitSetup");
		Select(w, R, 12, 17);
		w.Do(R, "PlaceSniper");
		w.Do(R, "CommitSniperPlacement");
		Select(w, G, 51, 16);
		w.Do(G, "PlaceSniper");
		w.Do(G, "CommitSniperPlacement");
		Assert.Equal(Scenario.PHASE_NAME_RALLY, w.scenario.phaseName);
		return w;
	}

	static void Select(WW2T w, string actor, int locationID, params int[] ids)
	{
		SetupPhaseTests.Select(w, actor, locationID, ids);
	}

	static string Tooltip(Harness h, string label)
	{
		return SetupPhaseTests.Tooltip(h, label);
	}

	static Infantry Infantry(WW2T w, int id)
	{
		return (Infantry)w.scenario.GetCounterByID(id);
	}

	[Fact]
	public void TransferDeployRecombineAndNameUnits()
	{
		Harness h = new Harness();
		WW2T w = StartRally(h);
		Select(w, G, -1, 2, 6, 3);
		// Squad 2 holds LMG 6, so the transfer moves it to squad 3 as that squad's only weapon.
		h.Do("click Transfer\\n Weapon");
		Assert.Equal(6, Infantry(w, 3).supportWeapons.Single().id);

		Select(w, G, -1, 3, 5);
		// Deploying squad 3 with leader 5 removes counter 3 and leaves two half squads in location
		// 11, one of them holding the LMG.
		h.Do("click Deploy Squad");
		Assert.Null(w.scenario.GetCounterByID(3));
		HalfSquad[] halfSquads = w.scenario.GetUnits(G).OfType<HalfSquad>().ToArray();
		Assert.Equal(new int[] { 11, 11 }, halfSquads.Select(u => u.locationID));
		Assert.Equal(6, halfSquads.SelectMany(u => u.supportWeapons).Single().id);
		Select(w, G, -1, 2, 5);
		// Leader 5 has already assisted a Deploy, so squad 2 cannot deploy with it.
		Assert.Equal("One of the selected Units already attempted Deploy or assisted in it", Tooltip(h, "Deploy Squad"));

		Select(w, G, -1, halfSquads[0].id, halfSquads[1].id, 5);
		h.Do("click Recombine\\nHalf Squad");
		Assert.Empty(w.scenario.GetUnits(G).OfType<HalfSquad>());
		// The recombined squad is expected to be the last of the German units.
		Infantry squad = (Infantry)w.scenario.GetUnits(G).Last();
		Assert.IsType<Squad>(squad);
		Assert.Equal(6, squad.supportWeapons.Single().id);

		Select(w, G, -1, 4);
		h.Do("click Name Unit", "click Name Input", "type Kampfgruppe Meyer", "click OK");
		Assert.Equal("Kampfgruppe Meyer", Infantry(w, 4).name);
		Select(w, G, -1, 4, 5);
		Assert.Equal("Select one of your units to change its signature", Tooltip(h, "Name Unit"));

		// End Phase and then Switch Player hand the Rally phase over to the Russian.
		h.Do("click End Phase", "click Switch Player");
		Assert.Equal(R, w.scenario.actor);
		Select(w, R, -1, 7, 11, 10);
		h.Do("click Transfer\\n Weapon");
		Assert.Equal(11, Infantry(w, 10).supportWeapons.Single().id);
		Select(w, R, -1, 7, 10);
		// The Russian squad is refused without a tooltip check, and counter 7 still exists
		// afterwards.
		Assert.False(w.Do(R, "DeploySquad"));
		Assert.Equal(7, w.scenario.GetCounterByID(7).id);
	}

	[Fact]
	public void TransferWantsTwoGoodOrderUnitsOfOneLocation()
	{
		Harness h = new Harness();
		WW2T w = StartRally(h);
		Select(w, G, -1, 2, 6, 4);
		Assert.Equal("Units must be in same location", Tooltip(h, "Transfer\\n Weapon"));
		Select(w, G, -1, 2, 6, 3, 5);
		Assert.Equal("Select only 2 units and one SW to be transfered between them", Tooltip(h, "Transfer\\n Weapon"));
		// Breaking squad 3 leaves the location and the count right, so only the Good Order rule
		// can refuse the transfer.
		Infantry(w, 3).Break();
		Select(w, G, -1, 2, 6, 3);
		Assert.Equal("Units must be in Good Order and unpinned", Tooltip(h, "Transfer\\n Weapon"));
		Assert.False(w.Do(G, "TransferSW"));
		Assert.Equal(6, Infantry(w, 2).supportWeapons.Single().id);
	}

	[Fact]
	public void RallyBrokenUnitsWithALeaderOnceAPhase()
	{
		Harness h = new Harness();
		WW2T w = StartRally(h);
		Select(w, G, -1, 2, 5);
		Assert.Equal("Select only broken infantry units", Tooltip(h, "Rally"));
		Infantry(w, 2).Break();
		Infantry(w, 3).Break();
		Infantry(w, 4).Break();
		Select(w, G, -1, 4, 5);
		Assert.Equal("Leader and units must be in same Location", Tooltip(h, "Rally"));
		Select(w, G, -1, 2, 3);
		Assert.Equal("Select one more more broken Units to rally and a Good Order leader to assist", Tooltip(h, "Rally"));

		Select(w, G, -1, 2, 3, 5);
		Assert.Equal("Rally Unit(s) with DRM -1 and possibly DM DRM per unit", Tooltip(h, "Rally"));
		// Four rolls are queued for two units: the low pair rallies unit 2, and the high pair
		// leaves unit 3 broken.
		w.dice.logFileRolls.AddRange(new int[] { 1, 2, 5, 6 });
		h.Do("click Rally");
		Assert.False(Infantry(w, 2).isBroken);
		Assert.True(Infantry(w, 3).isBroken);
		Select(w, G, -1, 3, 5);
		Assert.Equal("One or more units already attempted to Rally", Tooltip(h, "Rally"));
	}

	[Fact]
	public void SelfRallyOfTheAttackersSquadByFieldPromotionOnceAPhase()
	{
		Harness h = new Harness();
		WW2T w = StartRally(h);
		Infantry(w, 3).Break();
		Infantry(w, 4).Break();
		Select(w, G, -1, 3);
		Assert.Equal("Cannot Self Rally with Good Order Leader present in same location", Tooltip(h, "Self Rally"));
		Select(w, G, -1, 4, 3);
		Assert.Equal("Select one unit to Self Rally", Tooltip(h, "Self Rally"));
		Select(w, G, -1, 4);
		Assert.Equal("Self Rally selected Unit with DRM 5", Tooltip(h, "Self Rally"));
		w.dice.logFileRolls.AddRange(new int[] { 1, 2 });
		h.Do("click Self Rally");
		Assert.False(Infantry(w, 4).isBroken);
		// The Field Promotion used by the attacker is recorded as the id of squad 4.
		Assert.Equal(4, w.scenario.attackerFieldPromotionMMC);
		Infantry(w, 2).Break();
		Infantry(w, 5).Break();
		Select(w, G, -1, 2);
		Assert.Equal("Self Rally for MMC without Self Rally capability (Field Promotion) already used", Tooltip(h, "Self Rally"));
	}

	[Fact]
	public void SelfRallyOfTheDefendersLeaderButNotOfItsSquad()
	{
		Harness h = new Harness();
		WW2T w = StartRally(h);
		// The German ends the phase through its confirmation, so the Russian is the actor for Self
		// Rally.
		h.Do("click End Phase", "click Yes, end this phase", "click Switch Player");
		Infantry(w, 10).Break();
		Infantry(w, 9).Break();
		Select(w, R, -1, 9);
		Assert.Equal("Field Promotion is available only to ATTACKER", Tooltip(h, "Self Rally"));
		Select(w, R, -1, 10);
		// The Russian leader self rallies with DRM 4, where the German squad above had DRM 5.
		Assert.Equal("Self Rally selected Unit with DRM 4", Tooltip(h, "Self Rally"));
		w.dice.logFileRolls.AddRange(new int[] { 1, 1 });
		h.Do("click Self Rally");
		Assert.False(Infantry(w, 10).isBroken);
		Infantry(w, 10).Break();
		Select(w, R, -1, 10);
		Assert.Equal("One or more units already attempted to Rally", Tooltip(h, "Self Rally"));
	}

	[Fact]
	public void RecoverAndRepairASupportWeapon()
	{
		Harness h = new Harness();
		WW2T w = StartRally(h);
		Weapon lmg = (Weapon)w.scenario.GetCounterByID(6);
		Select(w, G, -1, 2, 6);
		Assert.Equal("Select a weapon that is unpossessed", Tooltip(h, "Recover\\n Weapon"));
		Assert.Equal("Select a Weapon that has malfunctioned", Tooltip(h, "Repair\\nSupport Weapon"));

		// Malfunction is called directly, so a single roll of 1 can test the repair.
		lmg.Malfunction();
		Select(w, G, -1, 2, 6);
		w.dice.logFileRolls.Add(1);
		h.Do("click Repair\\nSupport Weapon");
		Assert.False(lmg.isMalfunctioned);
		lmg.Malfunction();
		Select(w, G, -1, 2, 6);
		Assert.Equal("This Infantry unit has tried to repair this Weapon already", Tooltip(h, "Repair\\nSupport Weapon"));

		// The dropped LMG stays in the location of squad 2, where squad 3 is but squad 4 is not.
		lmg.DropFromInfantry();
		Select(w, G, -1, 4, 6);
		Assert.Equal("Recovered weapon not in same location as Unit", Tooltip(h, "Recover\\n Weapon"));
		Select(w, G, -1, 3, 6);
		w.dice.logFileRolls.Add(1);
		h.Do("click Recover\\n Weapon");
		Assert.Equal(6, Infantry(w, 3).supportWeapons.Single().id);
		Assert.True(lmg.isPossessed);
	}
}
