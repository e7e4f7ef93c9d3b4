/*
 * Extends the rally phase with a reinforcement roll for the scenario's defending side, keeping its
 * state in the data slots of the scenario special rule. IsInitialized resolves the building and
 * setup area from those slots and seeds the exit counter. StartPhase rolls two dice to add Russian
 * elite squads, and possibly a leader and the ammunition boat flag. GetNumberOfGermanExits counts
 * attacker exits through the setup area, and those exits cancel squads.
 */
using System;
using UnityEngine;

public class RallyPhaseSSR0001 : RallyPhase {

	private Building building;
	private SetupArea setupArea;
	private ScenarioSpecialRule ssR;
	/// <summary>
	/// These are indexes into the ssR data; the two AMMUNITION values are the states of the stored
	/// flag.
	/// </summary>
	public static int DATA_SETUP_AREA_ID = 1;
	public static int DATA_TERRAIN_ID = 0;
	public static int DATA_AMMUNITION_BOAT_ARRIVED = 2;
	public static int DATA_LAST_EXITED_GERMAN_UNIT_COUNT = 3;
	public static int AMMUNITION_BOAT_ARRIVED = 1;
	public static int AMMUNITION_BOAT_NOT_ARRIVED = 0;

	public RallyPhaseSSR0001(ScenarioSpecialRule ssR_) {
		this.ssR = ssR_;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		building = (Building)ww2t.map.terrainByID[(Int32)ssR.data[DATA_TERRAIN_ID]];
		setupArea = (SetupArea)ww2t.scenario.GetCounterByID((Int32)ssR.data[DATA_SETUP_AREA_ID]);
		// Seeding 0 lets StartPhase cast the stored count without a null check.
		object lastExitedGermanUnitCount = ssR.GetData(DATA_LAST_EXITED_GERMAN_UNIT_COUNT);
		if (lastExitedGermanUnitCount == null) {
			ssR.SetData(DATA_LAST_EXITED_GERMAN_UNIT_COUNT, 0);
		}
	}

	public override void StartPhase() {
		base.StartPhase();
		// Runs only in player turns where the scenario defender is the active attacker.
		if (ww2t.scenario.attacker == Scenario.SCENARIO_DEFENDER) {
			ViewEvent viewEvent = new ViewEvent(setupArea.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Reinforcements");
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(Scenario.SCENARIO_DEFENDER), Color.blue);
			viewEvent.AddLine();
			// No reinforcements arrive while the attacker side controls the building.
			if (!building.IsControlledBy(Scenario.SCENARIO_ATTACKER)) {
				DiceRoll dr = ww2t.dice.Roll(2, 1, 6);
				viewEvent.AddValue("DR " + dr.sum + " (" + dr.result[0] + "," + dr.result[1] + ")");
				viewEvent.AddLine();
				// The first die must not exceed the turn: on turn 3, a first die of 3 brings 3
				// squads and a 4 brings none.
				if (dr.result[0] < ww2t.scenario.turn + 1) {
					Int32 squadsToSetup = dr.result[0];
					Int32 numberOfGermanExits = GetNumberOfGermanExits();
					Int32 lastExitedGermanUnitCount = (Int32)ssR.GetData(DATA_LAST_EXITED_GERMAN_UNIT_COUNT);
					Int32 negatedUnits = 0;
					// Only exits not already used to cancel squads count. With 5 exit points, 2
					// already used and 2 squads rolled, 2 squads are negated, the stored count
					// becomes 4 and 0 squads arrive.
					if (numberOfGermanExits > lastExitedGermanUnitCount) {
						negatedUnits = numberOfGermanExits - lastExitedGermanUnitCount;
					}
					negatedUnits = Mathf.Min(squadsToSetup, negatedUnits);
					if (negatedUnits > 0) {
						ssR.SetData(DATA_LAST_EXITED_GERMAN_UNIT_COUNT, lastExitedGermanUnitCount + negatedUnits);
						squadsToSetup = squadsToSetup - negatedUnits;
					}
					viewEvent.AddValue(squadsToSetup + " 6-2-8 Squads received on East edge");
					if (negatedUnits > 0) {
						viewEvent.AddLine();
						viewEvent.AddValue(negatedUnits + " Squads negated due to Germans exited on East edge");
					}
					SetupCondition setupCondition = new SetupCondition(ww2t.scenario.turn, 0, setupArea.id);
					for (Int32 i = 0; i < squadsToSetup; i++) {
						MMCCapability mmcc = ww2t.nationalCapabilitiesChart.GetMMCCapability(Scenario.NATIONALITY_RUSSIAN, MMC.CLAZZ_ELITE, typeof(Squad).ToString(), "0");
						Squad squad = new Squad(Scenario.NATIONALITY_RUSSIAN, Scenario.SCENARIO_DEFENDER, mmcc, setupArea.locationIDs[0], setupCondition);
						ww2t.scenario.AddCounter(squad);
					}
					// The boat and the leader are checked only if at least one squad arrives after
					// negation.
					if (squadsToSetup > 0) {
						if (dr.isDoubles && !HasAmmunitionBoatArrived()) {
							ssR.SetData(DATA_AMMUNITION_BOAT_ARRIVED, AMMUNITION_BOAT_ARRIVED);
							viewEvent.AddLine();
							viewEvent.AddValue("An ammunition boat has arrived.\nRussians not longer suffer from ammunition shortage.");
						}
						// A sum of 7 or more adds a leader: 7 gives 7/0, 8 gives 8/0, 9 gives
						// 8/-1, 10 gives 9/-1, 11 gives 9/-2 and 12 gives 10/-2.
						if (dr.sum >= 7) {
							viewEvent.AddLine();
							Int32 smclevel = 0;
							Int32 smccommand = 0;
							if (dr.sum == 12) {
								smclevel = 10;
								smccommand = -2;
							} else if (dr.sum == 11) {
								smclevel = 9;
								smccommand = -2;
							} else if (dr.sum == 10) {
								smclevel = 9;
								smccommand = -1;
							} else if (dr.sum == 9) {
								smclevel = 8;
								smccommand = -1;
							} else if (dr.sum == 8) {
								smclevel = 8;
								smccommand = 0;
							} else if (dr.sum == 7) {
								smclevel = 7;
								smccommand = 0;
							}
							viewEvent.AddValue("Leader " + smclevel + " " + smccommand + " received on East edge");
							Leader leader = new Leader(Scenario.NATIONALITY_RUSSIAN, Scenario.SCENARIO_DEFENDER, smclevel, smccommand, setupArea.locationIDs[0], setupCondition);
							ww2t.scenario.AddCounter(leader);
						}
					}
				} else {
					viewEvent.AddValue("None - Colored dr > current turn");
				}
			} else {
				viewEvent.AddValue("None - Building #" + building.terrainID + " is occupied by Germans");
			}
			ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });
		}
	}

	private Int32 GetNumberOfGermanExits() {
		Int32 number = 0;
		foreach (PlayerCounter playerCounter in ww2t.scenario.playerCountersMovedOffboard) {
			// Only attacker pieces that left from a setup area location count: a Squad adds 2, and
			// a HalfSquad, HeavyMachineGun, MediumMachineGun or Leader adds 1.
			if (playerCounter.owner == Scenario.SCENARIO_ATTACKER && setupArea.locationIDs.Contains(playerCounter.location.id)) {
				if (playerCounter.Is(typeof(Squad))) {
					number = number + 2;
				} else if (playerCounter.Is(typeof(HalfSquad)) || playerCounter.Is(typeof(HeavyMachineGun)) || playerCounter.Is(typeof(MediumMachineGun)) || playerCounter.Is(typeof(Leader))) {
					number++;
				}
			}
		}
		return number;
	}

	public Boolean HasAmmunitionBoatArrived() {
		// True only when the stored flag equals AMMUNITION_BOAT_ARRIVED.
		return ((Int32)ssR.GetData(DATA_AMMUNITION_BOAT_ARRIVED)) == AMMUNITION_BOAT_ARRIVED;
	}
}
