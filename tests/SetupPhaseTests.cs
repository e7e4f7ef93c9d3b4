/*
 * Plays the setup phase of hotseat Outpost matches through Harness clicks and direct WW2T.Do
 * commands, checking counter state and the tooltips that name why a tool bar button refuses.
 * StartMatch reaches the inspection and StartSetup goes on until the Russian sets up; Select
 * reproduces the map's selection clicks and Tooltip reads a button's tooltip from the screen dump.
 * A side's setup ends with Commit Setup, the confirmation and Switch Player, so tests reach the
 * German's turn only after the Russian has committed. Each test builds its own Harness, so no
 * match state carries over between tests. Snipers are placed after both sides' units, Russian
 * first, and committing the last one moves the scenario to the Rally phase.
 */
using System.Linq;
using Xunit;

// The Setup phase of a hotseat match of the shipped scenario Outpost (see SCENARIO_READY: German squads 2-4, leader 5,
// LMG 6 held by 2, squad 12 with MMG 13 in (2,2), setup area 0; Russian squads 7-9, leader 10, MMG 11 held by 7, crew 14
// with the 76mm gun 15 in Loc #42 of the stone building's hex, setup area 1; snipers 16 German, 17 Russian; new counters
// get 18, 19, ...). Map Village: a gully in (1,1) (Loc #93), a wall on the wood (3,2)'s North hexside. The Russian sets
// up first.
public class SetupPhaseTests
{
	/// <summary>
	/// Short names for the two sides, used as actors in every WW2T.Do call.
	/// </summary>
	internal static readonly string G = Scenario.SCENARIO_ATTACKER;
	internal static readonly string R = Scenario.SCENARIO_DEFENDER;

	// From the main menu into the Setup phase of a new hotseat match, the German at the screen.
	internal static WW2T StartMatch(Harness h)
	{
		h.StartOutpostMatch();
		return h.game.ww2t;
	}

	// Both sides end the inspection: the Russian sets up, at the screen.
	static WW2T StartSetup(Harness h)
	{
		WW2T w = StartMatch(h);
		// From the German at the screen, the switches alternate sides: the Russian ends
		// inspection, then the German, and the last switch leaves the Russian at the screen.
		h.Do("click Switch Player", "click End Inspection", "click Switch Player", "click End Inspection", "click Switch Player");
		return w;
	}

	// Selects the counters (the first one alone), then the location, as the map's clicks do.
	internal static void Select(WW2T w, string actor, int locationID, params int[] ids)
	{
		// Clears the actor's selection first, so nothing from an earlier step stays selected.
		w.Do(actor, "DeselectAll");
		for (int i = 0; i < ids.Length; i++)
		{
			// The first id goes with the add flag false and each later one with true, so for
			// example Select(w, R, -1, 7, 10) selects squad 7 and then adds leader 10.
			w.Do(actor, "SelectCounter", ids[i].ToString(), (i > 0).ToString());
		}
		// A negative id, as the tests pass -1, selects counters only; otherwise the location is
		// selected after them.
		if (locationID >= 0)
		{
			w.Do(actor, "SelectLocation", locationID.ToString());
		}
	}

	// The tool bar's tooltip with the pointer over the button.
	internal static string Tooltip(Harness h, string label)
	{
		// Hovering the button shows its tooltip in the screen dump.
		string screen = h.Do("hover " + label, "screen");
		// Takes the line after the "  Tooltip" heading and strips its "Text: " prefix; if no
		// tooltip is shown IndexOf gives -1 and Substring throws ArgumentOutOfRangeException.
		return screen.Substring(screen.IndexOf("  Tooltip\n")).Split('\n')[1].Trim().Substring("Text: ".Length);
	}

	internal static Unit Unit(WW2T w, int id)
	{
		// The cast throws InvalidCastException if the counter is not a Unit.
		return (Unit)w.scenario.GetCounterByID(id);
	}

	[Fact]
	public void SetupRunsFromTheInspectionToTheRallyPhase()
	{
		Harness h = new Harness();
		WW2T w = StartMatch(h);
		// Ending the inspection is refused at this point, before the first switch of player.
		Assert.False(w.Do(G, "EndInspection"));
		h.Do("click Switch Player");
		Assert.Equal("End Inspection", Tooltip(h, "End Inspection"));
		h.Do("click End Inspection", "click Switch Player", "click End Inspection", "click Switch Player");
		// With both inspections ended, the Russian's setup waits on this blocking event.
		Assert.IsType<WW2TSetupUnitsEvent>(w.scenarioPlayer.GetBlockingEvent());

		Select(w, R, 60, 8);
		h.Do("click Setup Unit");
		Assert.Equal(60, Unit(w, 8).locationID);
		// Location 11 is outside the area squad 9 is assigned to, so the button gives its reason
		// instead.
		Select(w, R, 11, 9);
		Assert.Equal("Select a Location inside of Setup Area this Unit is assigned to", Tooltip(h, "Setup Unit"));
		// The same refusal through the console: the reason is shown and squad 9 stays at location
		// 59.
		string screen = h.Do("click Show Console", "type 0 scenarioDefender SetupUnit true true false", "screen");
		Assert.Contains("Text: Select a Location inside of Setup Area this Unit is assigned to", screen);
		Assert.Equal(59, Unit(w, 9).locationID);

		h.Do("click Commit Setup", "click Yes, I'm done", "click Switch Player");
		Assert.Equal(G, w.scenario.actor);
		Select(w, G, 20, 4);
		h.Do("click Setup Unit", "click Commit Setup", "click Yes, I'm done", "click Switch Player");
		Assert.Equal(20, Unit(w, 4).locationID);

		// Snipers come after both sides' setup, Russian first; until one is placed, Commit Sniper
		// is refused.
		Select(w, R, -1, 17);
		Assert.Equal("Sniper must be placed before commit", Tooltip(h, "Commit Sniper"));
		Assert.Equal("Select a valid hex (highlighted in blue) to place Sniper to", Tooltip(h, "Place Sniper"));
		w.Do(R, "SelectLocation", "12");
		h.Do("click Place Sniper", "click Commit Sniper", "click Switch Player");
		Select(w, G, 51, 16);
		h.Do("click Place Sniper", "click Commit Sniper");

		// Committing the German sniper ends setup: the Rally phase starts with no blocking event
		// left.
		Assert.Equal(Scenario.PHASE_NAME_RALLY, w.scenario.phaseName);
		Assert.Equal(12, w.scenario.GetCounterByID(17).locationID);
		Assert.Equal(51, w.scenario.GetCounterByID(16).locationID);
		Assert.Null(w.scenarioPlayer.GetBlockingEvent());
	}

	[Fact]
	public void AssignASupportWeaponToAnInfantryOfItsSetupArea()
	{
		Harness h = new Harness();
		WW2T w = StartSetup(h);
		Select(w, R, -1, 11);
		Assert.Equal("Select one or more SW and an Infantry Unit to assign to", Tooltip(h, "Setup Assign\\n Weapon"));
		// The button wants only the infantry unit next to the weapons; leader 10 and squad 7 make
		// two.
		Select(w, R, -1, 11, 10, 7);
		Assert.Equal("Select only the Infantry Unit the SW(s) should be assigned to", Tooltip(h, "Setup Assign\\n Weapon"));
		Select(w, R, -1, 11, 9);
		h.Do("click Setup Assign\\n Weapon");
		Assert.Equal(w.scenario.GetCounterByID(11), ((Infantry)Unit(w, 9)).supportWeapons.Single());
		Assert.Empty(((Infantry)Unit(w, 7)).supportWeapons);
		// The assigned MMG moves to squad 9's location 59.
		Assert.Equal(59, w.scenario.GetCounterByID(11).locationID);
	}

	[Fact]
	public void ConcealAndHideUnitsForTheSetupAreasPoints()
	{
		Harness h = new Harness();
		WW2T w = StartSetup(h);
		// Setup area 1 holds the Russian's points, read after each step.
		SetupArea area = (SetupArea)w.scenario.GetCounterByID(1);
		Select(w, R, -1, 9);
		// Squad 9 stands outside concealment terrain, so only squad 7 can be concealed.
		Assert.Equal("Unit is not in Concealment Terrain", Tooltip(h, "(Un-)Conceal\\nUnit"));
		Select(w, R, -1, 7);
		h.Do("click (Un-)Conceal\\nUnit");
		Assert.True(Unit(w, 7).IsConcealed());
		// Concealing squad 7 costs one of the area's two Concealment Points, and unconcealing
		// returns it.
		Assert.Equal(1, area.GetConcealmentPoints(R));
		Assert.Equal("Unconceal unit(s) first", Tooltip(h, "(Un-)Hide Unit"));
		h.Do("click (Un-)Conceal\\nUnit");
		Assert.False(Unit(w, 7).IsConcealed());
		Assert.Equal(2, area.GetConcealmentPoints(R));

		Select(w, R, -1, 7, 10);
		// Hiding squad 7 and leader 10 together uses all 11 HIP Points.
		Assert.Equal("Hide selected unit(s) for 11 HIP Points", Tooltip(h, "(Un-)Hide Unit"));
		h.Do("click (Un-)Hide Unit");
		Assert.True(Unit(w, 7).isHidden && Unit(w, 10).isHidden);
		Assert.Equal(0, area.GetHipPoints(R));
		Assert.Equal("Hidden unit(s) are concealed as well", Tooltip(h, "(Un-)Conceal\\nUnit"));
		Select(w, R, -1, 8);
		Assert.Equal("Not enough HIP Points left", Tooltip(h, "(Un-)Hide Unit"));
		Select(w, R, -1, 10);
		h.Do("click (Un-)Hide Unit");
		Assert.False(Unit(w, 10).isHidden);
		// Unhiding leader 10 alone gives back one point.
		Assert.Equal(1, area.GetHipPoints(R));
	}

	[Fact]
	public void CreateAndRemoveDummyUnitsForConcealmentPoints()
	{
		Harness h = new Harness();
		WW2T w = StartSetup(h);
		SetupArea area = (SetupArea)w.scenario.GetCounterByID(1);
		// Location 92 alone is not enough; dummies also need a setup area to draw Concealment
		// Points from.
		w.Do(R, "SelectLocation", "92");
		Assert.Equal("Select a Setup Area", Tooltip(h, "Create\\nDummy Unit"));
		w.Do(R, "SelectSetupArea", "1");
		// Each dummy costs one point, so two use up both, and they take ids 18 and 19 at location
		// 92.
		h.Do("click Create\\nDummy Unit", "click Create\\nDummy Unit");
		Assert.Equal(0, area.GetConcealmentPoints(R));
		Assert.Equal(new int[] { 92, 92 }, w.scenario.GetUnits(R).Where(u => u is Dummy).Select(u => u.locationID));
		Assert.Equal("Not enough Concealment Points left", Tooltip(h, "Create\\nDummy Unit"));

		Select(w, R, -1, 18, 8);
		// With squad 8 selected along with dummy 18, removal is refused.
		Assert.Equal("Select Dummy Unit to remove", Tooltip(h, "Remove\\nDummy Unit"));
		Select(w, R, -1, 18);
		h.Do("click Remove\\nDummy Unit");
		Assert.Null(w.scenario.GetCounterByID(18));
		// Removing dummy 18 returns one point.
		Assert.Equal(1, area.GetConcealmentPoints(R));

		// squad 7 split from its concealed stack with leader 10 joins the concealed dummy for no point; elsewhere it needs one
		Select(w, R, -1, 7, 10);
		// Concealing the stack of squad 7 and leader 10 uses the last point.
		h.Do("click (Un-)Conceal\\nUnit");
		Assert.Equal(0, area.GetConcealmentPoints(R));
		Select(w, R, 91, 7);
		// Location 91 has no concealed dummy, so splitting squad 7 off there needs a point that is
		// left no more.
		Assert.Equal("Not enough Concealment Points to split Units", Tooltip(h, "Setup Unit"));
		Select(w, R, 92, 7);
		h.Do("click Setup Unit");
		Assert.Equal(92, Unit(w, 7).locationID);
		Assert.Equal(0, area.GetConcealmentPoints(R));
	}

	[Fact]
	public void PlaceAndRemoveATrenchAndSetupEntrenched()
	{
		Harness h = new Harness();
		WW2T w = StartSetup(h);
		SetupArea area = (SetupArea)w.scenario.GetCounterByID(1);
		// Location 92 is among the kinds of location where trenches are refused.
		Select(w, R, 92);
		Assert.Equal("Not possible in building, rubble, paved road, gully or bridge location", Tooltip(h, "Place Trench"));
		Select(w, R, 60, 8);
		h.Do("click Setup Unit");
		Select(w, R, -1, 8);
		// Squad 8 at location 60 has no trench there yet to enter.
		Assert.Equal("No entrenchment available in this location", Tooltip(h, "Setup \\nEntrenched"));
		Select(w, R, 60);
		h.Do("click Place Trench");
		Assert.True(w.map.GetLocationByID(60).GetEntrenchment() is Trench);
		// The single Trench Point is spent, so a second trench at location 62 is refused.
		Assert.Equal(0, area.GetTrenchPoints(R));
		Assert.Equal("Selected location has entrenchment already", Tooltip(h, "Place Trench"));
		Select(w, R, 62);
		Assert.Equal("No trench points left", Tooltip(h, "Place Trench"));
		Assert.Equal("Select a Location with a trench", Tooltip(h, "Remove Trench"));

		Select(w, R, -1, 8);
		h.Do("click Setup \\nEntrenched");
		// Entering the trench is refused a second time for the same unit.
		Assert.True(Unit(w, 8).isEntrenched);
		Assert.Equal("One or more units has declared move into entrenchment already or is entrenched", Tooltip(h, "Setup \\nEntrenched"));
		Select(w, R, 60);
		h.Do("click Remove Trench");
		Assert.False(w.map.GetLocationByID(60).HasEntrenchment());
		// Removing the trench gives the point back.
		Assert.Equal(1, area.GetTrenchPoints(R));
	}

	[Fact]
	public void WallAdvantageAtTheWallAndGivenUpOnlyInCover()
	{
		Harness h = new Harness();
		WW2T w = StartSetup(h);
		Select(w, R, -1, 9);
		Assert.Equal("Units must be in hex with wall/hedge hex side", Tooltip(h, "Use\\nWall Advantage"));
		// in the open (7,5) behind its wall the setup takes it, and it is kept there (TEM 0)
		Select(w, R, 61, 9);
		// Setting squad 9 up at location 61 grants Wall Advantage without a further click.
		h.Do("click Setup Unit");
		Assert.True(Unit(w, 9).hasWA);
		Select(w, R, -1, 9);
		Assert.Equal("Unit has Wall Advantage already", Tooltip(h, "Use\\nWall Advantage"));
		Assert.Equal("Cannot give up Wall Advantage in location with TEM < 1", Tooltip(h, "Give Up\\nWall Advantage"));
		Select(w, R, 60, 9);
		h.Do("click Setup Unit");
		// Moving squad 9 to location 60 drops the Wall Advantage.
		Assert.False(Unit(w, 9).hasWA);

		// in the wood (3,2), walled on its North hexside, the German claims it and gives it up
		h.Do("click Commit Setup", "click Yes, I'm done", "click Switch Player");
		Select(w, G, 86, 4);
		h.Do("click Setup Unit");
		// At location 86 setup does not grant it; the German claims it with the button.
		Assert.False(Unit(w, 4).hasWA);
		Select(w, G, -1, 4);
		Assert.Equal("Unit has no Wall Advantage", Tooltip(h, "Give Up\\nWall Advantage"));
		h.Do("click Use\\nWall Advantage");
		Assert.True(Unit(w, 4).hasWA);
		Select(w, G, -1, 4);
		h.Do("click Give Up\\nWall Advantage");
		Assert.False(Unit(w, 4).hasWA);
	}

	[Fact]
	public void DisassembleAndReassembleOnlyNonRussianMachineGuns()
	{
		Harness h = new Harness();
		WW2T w = StartSetup(h);
		Select(w, R, -1, 7, 11);
		// Russian MGs are refused outright, and an assembled weapon cannot be reassembled.
		Assert.Equal("Russian MGs cannot be disassembled", Tooltip(h, "Disassemble\\nSupport Weapon"));
		Assert.Equal("Support Weapon is already assembled", Tooltip(h, "Reassemble\\nSupport Weapon"));

		// the German squad 12 with its MMG 13 in (2,2): 4 PP, 2 disassembled
		h.Do("click Commit Setup", "click Yes, I'm done", "click Switch Player");
		SupportWeapon mmg = (SupportWeapon)w.scenario.GetCounterByID(13);
		Select(w, G, -1, 12, 13);
		h.Do("click Disassemble\\nSupport Weapon");
		Assert.True(mmg.isDismantled);
		// Disassembling the MMG lowers squad 12's portage points from 4 to 2, and reassembling
		// restores 4.
		Assert.Equal(2f, ((Infantry)Unit(w, 12)).pp);
		Assert.Equal("Support Weapon is already disassembled", Tooltip(h, "Disassemble\\nSupport Weapon"));
		h.Do("click Reassemble\\nSupport Weapon");
		Assert.False(mmg.isDismantled);
		Assert.Equal(4f, ((Infantry)Unit(w, 12)).pp);
	}

	[Fact]
	public void GunsCoveredArcTurnedAndSetupInCrestPositionInTheGully()
	{
		Harness h = new Harness();
		WW2T w = StartSetup(h);
		// the Russian 76mm gun 15 of crew 14 outside the stone building (5,2), Loc #42
		Gun gun = (Gun)w.scenario.GetCounterByID(15);
		Select(w, R, -1, 14);
		// The covered arc belongs to the gun 15, not to crew 14.
		Assert.Equal("Select a gun to change its Covered Arc", Tooltip(h, "Change Gun\\nCovered Arc"));
		Select(w, R, -1, 15);
		string screen = h.Do("click Change Gun\\nCovered Arc", "screen");
		Assert.Contains("Text: For Weapon # 15 in Loc #42", screen);
		// Changing the arc runs its own blocking event, which returns to the setup event after the
		// commit.
		Assert.IsType<WW2TSetCoveredArcEvent>(w.scenarioPlayer.GetBlockingEvent());
		h.Do("click Turn CA ->", "click Commit\\nCovered Arc");
		// One clockwise turn leaves the arc facing SouthWest.
		Assert.Equal(CADirection.SouthWest, gun.coveredArc.direction);
		Assert.IsType<WW2TSetupUnitsEvent>(w.scenarioPlayer.GetBlockingEvent());

		// the German sets up squad 12 in the gully (1,1), Loc #93, in crest position on a hexside not of the gully
		h.Do("click Commit Setup", "click Yes, I'm done", "click Switch Player");
		Select(w, G, -1, 12);
		// Squad 12 must stand in the gully's location 93 before crest position is offered.
		Assert.Equal("Select units IN depression location", Tooltip(h, "Setup in\\nCrest position"));
		Select(w, G, 93, 12);
		h.Do("click Setup Unit");
		Assert.Equal(93, Unit(w, 12).locationID);
		Select(w, G, 93, 12);
		// Hexside 0 of hex (1,1) is part of the gully and is refused; hexside 2 is accepted below.
		w.Do(G, "SelectHexSideAdd", "1", "1", "0");
		Assert.Equal("Select a hex side that is not part of the depression terrain", Tooltip(h, "Setup in\\nCrest position"));
		Select(w, G, 93, 12);
		w.Do(G, "SelectHexSideAdd", "1", "1", "2");
		h.Do("click Setup in\\nCrest position");
		Assert.True(Unit(w, 12).hasCrestStatus);
		Assert.Equal("One or more units has declared Crest move already or is in Crest position", Tooltip(h, "Setup in\\nCrest position"));
	}

	[Fact]
	public void TheGermanSetsUpSecondInItsOwnArea()
	{
		Harness h = new Harness();
		WW2T w = StartSetup(h);
		h.Do("click Commit Setup", "click Yes, I'm done", "click Switch Player");
		SetupArea area = (SetupArea)w.scenario.GetCounterByID(0);
		Select(w, G, 60, 4);
		Assert.Equal("Select a Location inside of Setup Area this Unit is assigned to", Tooltip(h, "Setup Unit"));
		Select(w, G, 86, 4);
		h.Do("click Setup Unit");
		Select(w, G, -1, 4);
		h.Do("click (Un-)Conceal\\nUnit");
		Assert.True(Unit(w, 4).IsConcealed());
		Assert.Equal(1, area.GetConcealmentPoints(G));
		// After one concealment the German has 1 of its Concealment Points left, the Russian's
		// counts show 0.
		Assert.Equal("Points left: Concealment / HIP / Trench\\nAttacker: 1 / 11 / 1\\nDefender: 0 / 0 / 0", h.Do("screen").Split('\n').Single(l => l.Contains("Points left")).Trim().Substring("Text: ".Length));
		Select(w, R, -1, 7);
		// The Russian, who has committed, can no longer conceal a unit during the German's setup.
		Assert.False(w.Do(R, "ConcealUnit"));
		Assert.False(Unit(w, 7).IsConcealed());
	}
}
