/*
 * Provides the scenario editor that the game runs as a fact, working on the shared WW2T object.
 * IsInitialized gives the GUI to the engine actor and shows the editor menu, and Remove unloads
 * the scenario. Each public Command_ method takes the acting side's name first, then string
 * arguments it parses with int.Parse. The commands work on ww2t.scenario, ww2t.map and
 * ww2t.selection. Commands that touch the scenario dereference ww2t.scenario, so a scenario must
 * be loaded through Command_LoadScenario first; several of them then refresh ww2t.inspection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScenarioEditor: AbstractFact {

	public ScenarioEditor(WW2T ww2t_) {
		ww2t = ww2t_;
		priority = 25;
	} //  ScenarioEditor

	public override void IsInitialized() {
		base.IsInitialized();
		// The GUI actor is switched to the engine before the editor menu is shown.
		ww2t.guiActor = WW2T.ACTOR_ENGINE;
		vM.Display("EnableScenarioEditorMenu");
		vM.Log("Scenario Editor opened");
	} //  IsInitialized

	public override void Remove() {
		// The scenario is taken out of ww2t and the reference is cleared, so later commands see no
		// loaded scenario; unlike Command_CloseScenario, no menu is shown here.
		ww2t.Remove(ww2t.scenario);
		ww2t.scenario = null;
		vM.Log("Scenario Editor closed");
	} //  Remove


	// ********** Commands *************************************
	// Commands are public methods named Command_<name of command>

	// *** Scenario *** 
	public void Command_CloseScenario(string actor) {
		// Unloads in the same way as Remove but keeps the editor open, returning to the base
		// editor menu so that another scenario can be loaded.
		ww2t.Remove(ww2t.scenario);
		ww2t.scenario = null;
		vM.Display("EnableScenarioEditorMenu");
	} //  Command_CloseScenario

	public void Command_LoadScenario(string actor, string filename) {
		// reason is passed by ref for LoadScenario to fill, but it is not shown here; a null
		// result leaves ww2t.scenario and the menu as they were.
		string reason = string.Empty;
		Scenario scenario = Scenario.LoadScenario(filename, vM, ref reason, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
		if (scenario != null) {
			// The scenario is stored and added to ww2t before the loaded-scenario menu is enabled,
			// and only on success.
			ww2t.scenario = scenario;
			ww2t.Add(ww2t.scenario);
			vM.Display("EnableScenarioEditorLoadedMenu");
		}
	} //  Command_LoadScenario

	public void Command_SaveScenario(string actor) {
		string reason = string.Empty;
		// The file name is the scenario's own name, so this overwrites the file it was loaded or
		// last saved under; a scenario must be loaded.
		Scenario.SaveScenario(ww2t.scenario, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], ww2t.scenario.name, vM, ref reason);
	} //  Command_SaveScenario

	public void Command_SaveScenarioAs(string actor, string filename) {
		string reason = string.Empty;
		// Saves under a caller-chosen file name; this method leaves ww2t.scenario.name unchanged.
		Scenario.SaveScenario(ww2t.scenario, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], filename, vM, ref reason);
	} //  Command_SaveScenarioAs

	// *** Map and Locations ***

	public void Command_AddSetupArea(string actor) {
		// Only a hex selection counts here, and the area covers the locations the selection holds
		// for this actor.
		if (ww2t.selection.IsAttackerHexSelected()) { // add Setup area
			SetupArea setupArea = new SetupArea(ww2t.selection.GetLocations(actor));
			ww2t.scenario.AddCounter(setupArea);
		} else {
			vM.Log("No Location(s) selected", Game.LOG_TYPE_ERROR);
		}
	} //  Command_AddSetupArea

	public void Command_AddSetupAreaByDirection(string actor, string x_, string y_, string dirX_, string dirY_) {
		int x = int.Parse(x_);
		int y = int.Parse(y_);
		int dirX = int.Parse(dirX_);
		int dirY = int.Parse(dirY_);

		List<Location> locations = new List<Location>();
		// Walks from (x, y) in steps of dirX and dirY until it leaves the map. A direction of 0
		// jumps the index to the map size, which ends that loop after one pass. Example: x=3, y=0,
		// dirX=-1, dirY=0 covers columns 3, 2, 1, 0 of row 0 only. A start outside the map yields
		// an empty list, and that empty area is still added.
		for (int _x = x; _x >= 0 && _x < ww2t.map.dimX; _x = dirX == 0 ? ww2t.map.dimX : _x + dirX)
			for (int _y = y; _y >= 0 && _y < ww2t.map.dimY; _y = dirY == 0 ? ww2t.map.dimY : _y + dirY) {
				Hex hex = ww2t.map.GetHex(_x, _y);
				// Offboard hexes add no locations.
				if (!hex.IsOffboard()) {
					foreach (Location location in hex.locations) {
						locations.Add(location);
					}
				}
			}
		SetupArea setupArea = new SetupArea(locations);
		ww2t.scenario.AddCounter(setupArea);
	} //  Command_AddSetupAreaByDirection

	public void Command_RemoveSetupArea(string actor) {
		SetupArea setupArea = ww2t.selection.GetSetupArea(actor);
		if (setupArea != null) {
			ww2t.scenario.RemoveCounter(setupArea);
			// Counters whose setup condition points at the removed area are reset to the default
			// condition and refreshed, so that none keeps the removed id.
			foreach (Counter counter in ww2t.scenario.counters) {
				if (counter.Is(typeof(PlayerCounter))) {
					PlayerCounter playerCounter = (PlayerCounter)counter;
					if (playerCounter.setupCondition.setupAreaID == setupArea.id) {
						playerCounter.setupCondition = SetupCondition.DEFAULT();
						playerCounter.Refresh();
					}
				}
			}
		} else {
			vM.Log("No SetupArea selected", Game.LOG_TYPE_ERROR);
		}
	} //  Command_RemoveSetupArea

	public void Command_RubbleLocation(string actor, string locationID, string level, string rubbleType_) {
		// The location id arrives as a string and throws FormatException if it is not numeric.
		Location location = ww2t.map.GetLocationByID(int.Parse(locationID));
		if (location == null) {
			vM.Log("Select a Hex to Rubble", Game.LOG_TYPE_ERROR);
		} else {
			// Only center-type locations of the chosen hex are taken. They are sorted by their int
			// keys, then inserted at the front of the list, so the loop handles the highest key
			// first.
			SortedDictionary<int, Location> sortedLocations = new SortedDictionary<int, Location>(location.hex.GetLocationsByType(Location.TYPE_CENTER));
			List<Location> reversedLocations = new List<Location>();
			foreach (KeyValuePair<int, Location> pair in sortedLocations) {
				reversedLocations.Insert(0, pair.Value);
			}
			foreach (Location locationInHex in reversedLocations) {
				// Every location above the chosen level is removed from the hex. Each location at
				// the chosen level adds one Rubble counter, keyed to the chosen location's id.
				if (locationInHex.level > location.level) { //remove all above
					locationInHex.hex.RemoveLocation(locationInHex);
				} else if (locationInHex.level == location.level) {
					int rubbleType = int.Parse(rubbleType_);
					// Random.Range with int bounds excludes 6, so the rotation is one of the
					// entries at indices 0 to 5.
					Rubble rubble = new Rubble(location.id, rubbleType, Map.ROTATIONS[UnityEngine.Random.Range(0, 6)]);
					ww2t.scenario.AddCounter(rubble);
					rubble.ShowRubbleParticle();
				}
			}
		}
		// This runs even when the location was not found.
		ww2t.inspection.Refresh();
	} //  Command_RubbleLocation

	public void Command_SetConcealmentPoints(string actor, string points_) {
		SetupArea setupArea = ww2t.selection.GetSetupArea(actor);
		if (setupArea != null) {
			int points = int.Parse(points_);
			// AddConcealmentPoints takes a change, so the difference from the current value sets
			// the total: a current value of 2 with 5 requested adds 3, and 0 requested adds -2.
			setupArea.AddConcealmentPoints(actor, points - setupArea.GetConcealmentPoints(actor));
			setupArea.Refresh();
			vM.Log("Set Concealment Points of Setup Area to : " + points.ToString());
		} else {
			vM.Log("Select a Setup Area", Game.LOG_TYPE_ERROR);
		}
	} //  Command_SetConcealmentPoints

	// *** Counters ***

	public void Command_AssignSetupCondition(string actor, string turn, string phase) {
		SetupArea setupArea = ww2t.selection.GetSetupArea(actor);
		// Both a setup area and at least one player counter must be selected; each selected
		// counter gets the area's id, the area object, and the parsed turn and phase.
		if (setupArea != null && ww2t.selection.GetPlayerCounters(actor).Count > 0) {
			foreach (PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters(actor)) {
				playerCounter.setupCondition.setupAreaID = setupArea.id;
				playerCounter.setupCondition.setupArea = setupArea;
				playerCounter.setupCondition.turn = int.Parse(turn);
				playerCounter.setupCondition.phase = int.Parse(phase);
			}
			vM.Log("Assigned Turn, Phase, SetupArea # to PlayerCounters: " + turn + ", " + phase + ", " + setupArea.id);
		} else {
			vM.Log("No SetupArea or Player Counter(s) selected", Game.LOG_TYPE_ERROR);
		}
	} //  Command_AssignSetupCondition

	// *** MMC ***

	public void Command_AddMMC(string actor, string nationality_, string owner_, string clazz_, string type, string variant_, string locationID_) {
		int locationID = int.Parse(locationID_);
		Location location = ww2t.map.GetLocationByID(locationID);
		if (location != null) {
			// Capability is looked up from the nationality, class, type and variant before the
			// type decides which counter is built.
			MMCCapability capability = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality_, clazz_, type, variant_);
			Infantry infantry = null;
			// type is matched against typeof(...).ToString(). A type with no match adds nothing
			// but still refreshes the inspection.
			if (type == typeof(Squad).ToString()) {
				infantry = new Squad(nationality_, owner_, capability, locationID, (SetupCondition)null);
			} else if (type == typeof(HalfSquad).ToString()) {
				infantry = new HalfSquad(nationality_, owner_, capability, locationID);
			} else if (type == typeof(Crew).ToString()) {
				infantry = new Crew(nationality_, owner_, capability, locationID);
			}
			if (infantry != null) {
				ww2t.scenario.AddCounter(infantry);
			}
			ww2t.inspection.Refresh();
		} else {
			vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
		}
	} //  Command_AddMMC

	public void Command_AddSquad(string actor, string nationality_, string owner_, string clazz_, string variant_, string locationID_) {
		Command_AddMMC(actor, nationality_, owner_, clazz_, typeof(Squad).ToString(), variant_, locationID_);
	}

	public void Command_AddHalfSquad(string actor, string nationality_, string owner_, string clazz_, string variant_, string locationID_) {
		Command_AddMMC(actor, nationality_, owner_, clazz_, typeof(HalfSquad).ToString(), variant_, locationID_);
	}

	public void Command_AddCrew(string actor, string nationality_, string owner_, string clazz_, string variant_, string locationID_) {
		Command_AddMMC(actor, nationality_, owner_, clazz_, typeof(Crew).ToString(), variant_, locationID_);
	}

	// the tool bar's Add Unit: a first line squad of the Scenario Attacker in the selected location
	public void Command_AddUnit(string actor) {
		Location location = ww2t.selection.GetLocation(actor);
		// Builds a variant "0" first-line squad owned by the scenario attacker with its
		// nationality. "-1" is passed when no location is selected, so int.Parse in Command_AddMMC
		// always gets a number.
		Command_AddSquad(actor, ww2t.scenario.scenarioAttacker, Scenario.SCENARIO_ATTACKER, MMC.CLAZZ_FIRST_LINE, "0", location == null ? "-1" : location.id.ToString());
	}

	// *** SMC ***

	public void Command_AddSMC(string actor, string nationality_, string owner_, string type, string morale_, string leadershipDRM_, string locationID_) {
		int locationID = int.Parse(locationID_);
		Location location = ww2t.map.GetLocationByID(locationID);
		if (location != null) {
			// Only Leader is built from the SMC type; any other type adds nothing.
			SMCCapability capability = ww2t.nationalCapabilitiesChart.GetSMCCapability(nationality_, type, morale_, leadershipDRM_);
			SMC infantry = null;
			if (type == typeof(Leader).ToString()) {
				infantry = new Leader(nationality_, owner_, capability, locationID);
			}
			if (infantry != null) {
				ww2t.scenario.AddCounter(infantry);
			}
			ww2t.inspection.Refresh();
		} else {
			vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
		}
	} //  Command_AddSMC

	public void Command_AddLeader(string actor, string nationality_, string owner_, string morale_, string leadershipDRM_, string locationID_) {
		Command_AddSMC(actor, nationality_, owner_, typeof(Leader).ToString(), morale_, leadershipDRM_, locationID_);
	}

	// *** SW ***

	public void Command_AddSW(string actor, string nationality_, string owner_, string type, string variant_, string locationID_) {
		int locationID = int.Parse(locationID_);
		Location location = ww2t.map.GetLocationByID(locationID);
		if (location != null) {
			SWCapability capability = ww2t.nationalCapabilitiesChart.GetSWCapability(nationality_, type, variant_);
			SupportWeapon supportWeapon = null;
			// Five support weapon types are built here, while wrapper commands exist only for the
			// three machine guns.
			if (type == typeof(LightMachineGun).ToString()) {
				supportWeapon = new LightMachineGun(nationality_, owner_, capability, locationID);
			} else if (type == typeof(MediumMachineGun).ToString()) {
				supportWeapon = new MediumMachineGun(nationality_, owner_, capability, locationID);
			} else if (type == typeof(HeavyMachineGun).ToString()) {
				supportWeapon = new HeavyMachineGun(nationality_, owner_, capability, locationID);
			} else if (type == typeof(Flamethrower).ToString()) {
				supportWeapon = new Flamethrower(nationality_, owner_, capability, locationID);
			} else if (type == typeof(DemolitionCharge).ToString()) {
				supportWeapon = new DemolitionCharge(nationality_, owner_, capability, locationID);
			}
			if (supportWeapon != null) {
				ww2t.scenario.AddCounter(supportWeapon);
			}
			ww2t.inspection.Refresh();
		} else {
			vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
		}
	} //  Command_AddSW

	public void Command_AddLightMachineGun(string actor, string nationality_, string owner_, string variant_, string locationID_) {
		Command_AddSW(actor, nationality_, owner_, typeof(LightMachineGun).ToString(), variant_, locationID_);
	}

	public void Command_AddMediumMachineGun(string actor, string nationality_, string owner_, string variant_, string locationID_) {
		Command_AddSW(actor, nationality_, owner_, typeof(MediumMachineGun).ToString(), variant_, locationID_);
	}

	public void Command_AddHeavyMachineGun(string actor, string nationality_, string owner_, string variant_, string locationID_) {
		Command_AddSW(actor, nationality_, owner_, typeof(HeavyMachineGun).ToString(), variant_, locationID_);
	}

	public void Command_AssignSW(string actor) {
		// Exactly two counters must be selected by the actor. The loop picks the support weapon
		// and the infantry from the scenario attacker's selection, and nothing changes unless both
		// kinds are found.
		if (ww2t.selection.GetPlayerCounters(actor).Count == 2) {
			SupportWeapon supportWeapon = null;
			Infantry infantry = null;
			foreach (PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters(ww2t.scenario.attacker)) {
				if (playerCounter.Is(typeof(SupportWeapon))) supportWeapon = (SupportWeapon)playerCounter;
				else if (playerCounter.Is(typeof(Infantry))) infantry = (Infantry)playerCounter;
			}
			if (supportWeapon != null && infantry != null) {
				// The weapon is recovered by the infantry, then moved to the infantry's location.
				supportWeapon.RecoverByInfantry(infantry);
				supportWeapon.SetLocation(infantry.location);
			}
			ww2t.inspection.Refresh();
		}
	} //  Command_AssignSW

	public void Command_RemoveCounterByID(string actor, int counterID) {
		// Takes an int id rather than a string; an unknown id is ignored.
		Counter counter = ww2t.scenario.GetCounterByID(counterID);
		if (counter != null) {
			ww2t.scenario.RemoveCounter(counter);
		}
	} //  Command_RemoveCounterByID

	public void Command_RemoveCounter(string actor) {
		// ToArray takes a snapshot, so the loop does not enumerate the selection while counters
		// are deselected and removed inside it.
		foreach (PlayerCounter counter in ww2t.selection.GetPlayerCounters(actor).ToArray()) {
			counter.Deselect(actor);
			ww2t.scenario.RemoveCounter(counter);
		}
		ww2t.inspection.Refresh();
	} //  Command_RemoveCounter

	public void Command_SelectHex(string actor, string x_, string y_) {
		// A selected hex takes precedence and enables the selection menu. With no hex and no
		// attacker counters selected, the base menu returns. With only counters selected, the menu
		// stays as it is.
		if (ww2t.selection.IsAttackerHexSelected()) {
			vM.Display("EnableScenarioEditorSelectionMenu");
		} else if (ww2t.selection.GetPlayerCounters(ww2t.scenario.attacker).Count == 0) {
			vM.Display("EnableScenarioEditorMenu");
		}
	} //  Command_SelectHex

	public void Command_SelectCounter(string actor, string id_, string withShift) {
		// The reverse of Command_SelectHex: selected attacker counters take precedence, and the
		// base menu returns only when no hex is selected either.
		if (ww2t.selection.GetPlayerCounters(ww2t.scenario.attacker).Count > 0) {
			vM.Display("EnableScenarioEditorSelectionMenu");
		} else if (!ww2t.selection.IsAttackerHexSelected()) {
			vM.Display("EnableScenarioEditorMenu");
		}
	} //  Command_SelectCounter

}
