/*
 * Records a moving stack's route step by step, in lists kept in parallel with mfSpent and the
 * path. Index 0 is the start location with 0 MF, and each step method appends one path entry, its
 * id, its MF, a bypassed-side list and a vertex entry. IsInitialized rebuilds the unit and
 * location objects from the stored id lists, so it must run before any step or AddUnit. Most steps
 * end in MoveInternal, which redraws the path, turns broken defenders next to the new location
 * back to desperation morale, and readies intended demolition charges. Rout and LowCrawl only
 * record, announce and redraw.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Keeps track of a stack of units during movement.<br></br>
/// • patrol movement is broken up into individual phases, with an included condition check<br></br>
/// • any missing unit is removed from the stack, and the movement ended if there are no moveable units left<br></br>
/// </summary>
public class MovingStack : AbstractFact {

	/// <summary>
	/// Marks a step with no rowhouse vertex bypass; HasBypassedRowHouseDuringLastMove compares the
	/// last vertex entry against it.
	/// </summary>
	public static int NO_VERTEX = -1;

	[XmlIgnore]
	private List<Unit> units; // is serialized
	/// <summary>
	/// Set only by EndMove.
	/// </summary>
	public bool hasMoveEnded;
	[XmlIgnore]
	private List<Location> path;
	public List<float> mfSpent; // has one element extra, at the very beginning as the "start location"
	public float smokePlacedMF; // MF spent for placing smoke
	public float nonMovementMF; // MF spent in a phase that is not the movement phase; hence also counted in mfSpent
	/// <summary>
	/// These four lists start empty and gain one inner list per step. The last inner list therefore
	/// belongs to the latest step, and each shots list holds counts at the same inner positions as
	/// the matching id list.
	/// </summary>
	public List<List<int>> firedUponByDefenderUnitShots;
	public List<List<int>> firedUponByDefenderWeaponShots;
	public List<List<int>> firedUponByDefenderUnit;
	public List<List<int>> firedUponByDefenderWeapon;
	/// <summary>
	/// Has one inner list per path entry, holding the direction ints of the hexsides bypassed to
	/// reach that location. Entry 0 stands for the start location and stays empty.
	/// </summary>
	public List<List<int>> bypassedHexSides;
	/// <summary>
	/// Has one entry per path entry: either the direction int of a bypassed rowhouse vertex, or
	/// NO_VERTEX.
	/// </summary>
	public List<int> bypassedHexVertices;
	/// <summary>
	/// Grows only on Bypass calls, so its indices do not line up with the path.
	/// </summary>
	public List<int> bypassDirections;

	/// <summary>
	/// These id lists are kept alongside units and path so that IsInitialized can rebuild both.
	/// </summary>
	public List<int> unitIDs;
	public List<int> locationIDs;

	public List<int> dashLocations; // has always 3 elements per item, if a dash occured; that's the origin, the road and the dash target location!

	public MovingStack() { } // for json

	/// <summary>
	/// Seeds index 0 for the start location: 0 MF, an empty bypassed-side list, NO_VERTEX and the
	/// start id. units and path stay null until IsInitialized runs.
	/// </summary>
	public MovingStack(Location startingLocation_) {
		mfSpent = new List<float>();
		mfSpent.Add(0);
		smokePlacedMF = 0;
		nonMovementMF = 0;
		firedUponByDefenderUnit = new List<List<int>>();
		firedUponByDefenderUnitShots = new List<List<int>>();
		firedUponByDefenderWeapon = new List<List<int>>();
		firedUponByDefenderWeaponShots = new List<List<int>>();
		bypassedHexSides = new List<List<int>>();
		bypassedHexSides.Add(new List<int>());
		bypassDirections = new List<int>();
		bypassedHexVertices = new List<int>();
		bypassedHexVertices.Add(NO_VERTEX);
		dashLocations = new List<int>();
		unitIDs = new List<int>();
		locationIDs = new List<int>();
		locationIDs.Add(startingLocation_.id);
	}

	/// <summary>
	/// Counters whose id returns null are skipped, but their ids stay in unitIDs.
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		units = new List<Unit>();
		path = new List<Location>();
		foreach (int locationID in locationIDs) {
			path.Add(ww2t.map.locationByID[locationID]);
		}
		foreach (int unitID in unitIDs) {
			Unit u = (Unit)ww2t.scenario.GetCounterByID(unitID);
			if (u != null) {
				units.Add(u);
			}
		}
	}

	public override void Remove() {
		base.Remove();
	}
	
	/// <summary>
	/// Keeps units and unitIDs in step.
	/// </summary>
	public void AddUnit(Unit u) {
		units.Add(u);
		unitIDs.Add(u.id);
	}

	/// <summary>
	/// List.Remove drops only the first matching id. When the last unit leaves, the drawn path is
	/// cleared.
	/// </summary>
	public void RemoveUnit(Unit u) {
		units.Remove(u);
		unitIDs.Remove(u.id);
		if (units.Count == 0) {
			Clear();
		}
	}

	/// <summary>
	/// no broken or pinned infantry
	/// </summary>
	public bool ContainsMoveableUnits() {
		// Stops at the first infantry unit that is neither broken nor pinned. Units that are not
		// infantry never count, and an empty stack gives false.
		bool containsMoveableUnits = false;
		foreach (Unit u in units) {
			if (u.Is(typeof(Infantry))) {
				Infantry infantry = (Infantry)u;
				if (!infantry.isBroken && !infantry.isPinned) {
					containsMoveableUnits = true;
					break;
				}
			}
		}
		return containsMoveableUnits;
	}

	public bool IsDummyStack() {
		// An empty stack counts as a dummy stack, because no unit disproves it.
		bool isDummyStack = true;
		foreach (Unit u in units) {
			if (!u.Is(typeof(Dummy))) {
				isDummyStack = false;
				break;
			}
		}
		return isDummyStack;
	}

	public List<Unit> GetUnits() {
		return units;
	}

	public float GetMaxMFRemaining() {
		// Returns the lowest MF among the units, with 1000 as a start value. For example, units
		// with 4 and 6 MF give 4, and an empty stack gives 0.
		float mf = 1000;
		foreach (Unit u in units) {
			mf = Mathf.Min(mf, u.GetMFWithWouldBeBonuses());
		}
		if (mf == 1000) {
			mf = 0;
		}
		return mf;
	}

	public bool HasSpentNonMovementMFOnly() {
		bool hasSpentNonMovementMFOnly = false;
		// True only when exactly one step is recorded and its MF equals nonMovementMF. For
		// example, RecoverSW for 1 MF as the first step leaves mfSpent [0, 1] with nonMovementMF
		// 1.
		if (GetLastMFSpent() == nonMovementMF && mfSpent.Count == 2) {
			hasSpentNonMovementMFOnly = true;
		}
		return hasSpentNonMovementMFOnly;
	}

	/// <summary>
	/// Adds units from unitList that are in play and missing here, then removes units that are
	/// absent from unitList or out of play. The removal loop runs over a copy because RemoveUnit
	/// changes units. The final Clear also fires when the stack was already empty.
	/// </summary>
	public void SyncUnits(List<Unit> unitList) {
		foreach (Unit u in unitList) {
			if (!units.Contains(u) && u.IsInPlay()) {
				AddUnit(u);
			}
		}
		foreach (Unit u in units.ToArray()) {
			if (!unitList.Contains(u) || !u.IsInPlay()) {
				RemoveUnit(u);
			}
		}
		if (units.Count == 0) {
			Clear();
		}
	}

	public List<Location> GetPath() {
		return path;
	}

	/// <summary>
	/// A new inner list is added first and then filled, so the hexsides land on the same index as
	/// the location that MoveInternal appends.
	/// </summary>
	public void Bypass(Location location, List<HexSide> hexSides, int direction, float mf) {
		AdvanceBypassList();
		bypassDirections.Add(direction);
		List<int> workingDirectionList = bypassedHexSides[bypassedHexSides.Count - 1];
		foreach (HexSide hs in hexSides) {
			workingDirectionList.Add((int)hs.direction);
		}
		bypassedHexVertices.Add(NO_VERTEX);
		MoveInternal(location, mf);
	}

	/// <summary>
	/// Also clears dashLocations, so HasDashedDuringLastMove turns false.
	/// </summary>
	public void BypassRowhouse(Location location, HexVertex rowHouseBypassVertex_, float mf) {
		AdvanceBypassList();
		dashLocations.Clear();
		bypassedHexVertices.Add((int)rowHouseBypassVertex_.direction);
		MoveInternal(location, mf);
	}

	/// <summary>
	/// The stack moves only to the road location, while all three ids are kept in dashLocations. A
	/// second Dash before a Move or BypassRowhouse appends three more ids.
	/// </summary>
	public void Dash(Location originLocation, Location roadLocation, Location dashTargetLocation, float mf) {
		AdvanceBypassList();
		dashLocations.Add(originLocation.id);
		dashLocations.Add(roadLocation.id);
		dashLocations.Add(dashTargetLocation.id);
		bypassedHexVertices.Add(NO_VERTEX);
		MoveInternal(roadLocation, mf);
	}

	/// <summary>
	/// Clearing dashLocations here ends the dash record that HasDashedDuringLastMove reports.
	/// </summary>
	public void Move(Location location, float mf) {
		AdvanceBypassList();
		dashLocations.Clear();
		bypassedHexVertices.Add(NO_VERTEX);
		MoveInternal(location, mf);
	}

	/// <summary>
	/// Unlike Move, this leaves dashLocations as it is.
	/// </summary>
	public void Search(Location location, float mf) {
		AdvanceBypassList();
		bypassedHexVertices.Add(NO_VERTEX);
		MoveInternal(location, mf);
	}

	/// <summary>
	/// The smoke MF is counted three times: in smokePlacedMF, in nonMovementMF, and in mfSpent
	/// through MoveInternal.
	/// </summary>
	public void PlaceSmoke(Location location, float mf) {
		AdvanceBypassList();
		smokePlacedMF += mf;
		nonMovementMF += mf;
		bypassedHexVertices.Add(NO_VERTEX);
		MoveInternal(location, mf);
	}

	public void RecoverSW(Location location, float mf) {
		AdvanceBypassList();
		nonMovementMF += mf;
		bypassedHexVertices.Add(NO_VERTEX);
		MoveInternal(location, mf);
	}

	/// <summary>
	/// Passing true skips TestForDCIntendedToPlace for this step.
	/// </summary>
	public void PlaceDC(Location location, Location targetLocation, float mf) {
		AdvanceBypassList();
		bypassedHexVertices.Add(NO_VERTEX);
		MoveInternal(location, mf, true);
	}

	public void Advance(Location location, float mf) {
		AdvanceBypassList(); // no bypassing in advancing, this is here for an edge case when an item is dropped upon the first hex
		bypassedHexVertices.Add(NO_VERTEX);
		// The event text is built from the current last location, before MoveInternal appends the
		// new one.
		ShowEvent("Advance " + GetLastLocation().hex.x + "," + GetLastLocation().hex.y + " to " + location.hex.x + "," + location.hex.y, location, mf);
		MoveInternal(location, mf);
	}

	/// <summary>
	/// The path and MF are appended first, so that TestForBrokenUnitsADJACENTToBecomeDM reads the
	/// new location as the last path entry.
	/// </summary>
	private void MoveInternal(Location location, float mf, bool isPlaceDC = false) {
		path.Add(location);
		locationIDs.Add(location.id);
		mfSpent.Add(mf);
		AdvanceFiredUponLists();
		Refresh();
		TestForBrokenUnitsADJACENTToBecomeDM();
		if (!isPlaceDC) {
			TestForDCIntendedToPlace();
		}
	}

	private void AdvanceBypassList() {
		// the element index should reference to mfSpent
		bypassedHexSides.Add(new List<int>());
	}

	private void AdvanceFiredUponLists() {
		// the element index should reference to mfSpent
		firedUponByDefenderUnit.Add(new List<int>());
		firedUponByDefenderUnitShots.Add(new List<int>());
		firedUponByDefenderWeapon.Add(new List<int>());
		firedUponByDefenderWeaponShots.Add(new List<int>());
	}

	/// <summary>
	/// A null vertex is recorded as NO_VERTEX. The start location is read before the path grows, so
	/// the event shows where the stack came from and where it went. The DM and demolition charge
	/// tests do not run on this step.
	/// </summary>
	public void Rout(Location location, HexVertex rowHouseBypassVertex_, float mf) {
		AdvanceBypassList();
		if (rowHouseBypassVertex_ != null) {
			bypassedHexVertices.Add((int)rowHouseBypassVertex_.direction);
		} else {
			bypassedHexVertices.Add(NO_VERTEX);
		}
		Location sl = GetLastLocation();
		path.Add(location);
		locationIDs.Add(location.id);
		mfSpent.Add(mf);
		AdvanceFiredUponLists();
		ShowEvent("Rout " + sl.hex.x + "," + sl.hex.y + " to " + location.hex.x + "," + location.hex.y, location, mf);
		Refresh();
	}

	/// <summary>
	/// Records the step the same way as Rout, without a vertex and without the DM or demolition
	/// charge tests.
	/// </summary>
	public void LowCrawl(Location location, float mf) {
		AdvanceBypassList();
		bypassedHexVertices.Add(NO_VERTEX);
		Location sl = GetLastLocation();
		path.Add(location);
		locationIDs.Add(location.id);
		mfSpent.Add(mf);
		AdvanceFiredUponLists();
		ShowEvent("Low Crawl " + sl.hex.x + "," + sl.hex.y + " to " + location.hex.x + "," + location.hex.y, location, mf);
		Refresh();
	}

	/// <summary>
	/// Builds a two-line view event: the movement text with the acting side's nationality and the
	/// MF spent, then every unit id in the stack.
	/// </summary>
	private void ShowEvent(string movementType, Location l, float mf) {
		ViewEvent ve = new ViewEvent(l);
		ve.AddLine();
		ve.AddValue(movementType, Color.black);
		ve.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.actor), Color.blue);
		ve.AddValue(mf + " MF", Color.red);
		ve.AddLine();
		ve.AddValue("Units");
		foreach (Unit u in units) {
			ve.AddValue(" #" + u.id, Color.magenta);
		}
		ww2t.game.vM.Display("ShowEvent", new object[] { ve });
	}

	private void TestForBrokenUnitsADJACENTToBecomeDM() {
		// test for broken units with ADJACENT location to become desp morale again as per errata
		//	NOTE: The only exception to this rule would occur if a leader had the ability to recover squads from the Desperation Morale status - 
		//			in this instance, the squad in question could not be recovered because the leader had already moved and therefore was limited to the rallying capabilities that are permitted to a moving leader.
		Location location = path[path.Count - 1]; // last location
		// Hexes around the new location that are not on the map come back null and are skipped.
		// Only neighbour locations that pass IsADJACENT are tested, plus the locations reached by
		// a stairwell up or down.
		List<HexCubeCoord> neighbourHexCubeCoords = HexCubeCoord.RING(location.hex.cubeCoord, 1);
		foreach (HexCubeCoord neighbourHexCubeCoord in neighbourHexCubeCoords) {
			Hex neighbourHex = ww2t.map.GetHexByCubeCoord(neighbourHexCubeCoord.x, neighbourHexCubeCoord.y, neighbourHexCubeCoord.z);
			if (neighbourHex != null) {
				foreach (Location neighbourLocation in neighbourHex.locations) {
					if (neighbourLocation.IsADJACENT(location)) {
						TestInfantryInLocationToBecomeDM(neighbourLocation);
					}
				}
			}
		}
		if (location.HasStairwellUp()) {
			TestInfantryInLocationToBecomeDM(location.hex.GetLocationByTypeAndLevel(location.type, location.level + 1));
		}
		if (location.HasStairwellDown()) {
			TestInfantryInLocationToBecomeDM(location.hex.GetLocationByTypeAndLevel(location.type, location.level - 1));
		}
	}

	/// <summary>
	/// Only the defender's units are looked at. Broken infantry not yet in desperation morale is
	/// set to it, while units already in it are left alone.
	/// </summary>
	private void TestInfantryInLocationToBecomeDM(Location l) {
		List<Unit> units = l.GetUnits(ww2t.scenario.defender);
		foreach (Unit u in units) {
			if (u.Is(typeof(Infantry))) {
				Infantry infantry = (Infantry)u;
				if (infantry.isBroken && !infantry.isDesperationMorale) {
					infantry.DM();
					vM.Log("Enemy Infantry #" + infantry.id + " ADJACENT became DM again");
				}
			}
		}
	}

	/// <summary>
	/// Runs each time MoveInternal records a step without isPlaceDC, so demolition charges marked
	/// as intended are made operable at every location entered.
	/// </summary>
	private void TestForDCIntendedToPlace() {
		foreach (Unit u in units) {
			if (u.Is(typeof(Infantry))) {
				Infantry infantry = (Infantry)u;
				foreach (SupportWeapon sw in infantry.supportWeapons.ToArray()) {
					if (sw.Is(typeof(DemolitionCharge))) {
						DemolitionCharge dc = (DemolitionCharge)sw;
						if (dc.isIntendedToPlace) {
							dc.SetOperably();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// For each unit, a pushed gun triggers TI and intended demolition charges are made operable
	/// before the unit's own EndMove and Refresh.
	/// </summary>
	public void EndMove() {
		hasMoveEnded = true;
		foreach (Unit u in units) {
			if (u.hasPushedGun) {
				u.TI();
			}
			if (u.Is(typeof(Infantry))) {
				Infantry infantry = (Infantry)u;
				foreach (SupportWeapon sw in infantry.supportWeapons.ToArray()) {
					if (sw.Is(typeof(DemolitionCharge))) {
						DemolitionCharge dc = (DemolitionCharge)sw;
						if (dc.isIntendedToPlace) {
							dc.SetOperably();
						}
					}
				}
			}
			u.EndMove();
			u.Refresh();
		}
	}

	public Location GetLastLocation() {
		return path[path.Count - 1];
	}

	/// <summary>
	/// Needs at least one recorded step; with only the start location the index is -1.
	/// </summary>
	public Location GetLocationBeforeLast() {
		return path[path.Count - 2];
	}

	public bool IsOffboard() {
		return GetLastLocation().terrain.Is(typeof(Offboard));
	}

	public float GetLastMFSpent() {
		return mfSpent[mfSpent.Count -1];
	}

	/// <summary>
	/// ix is a path index. The stored direction ints are turned back into hexsides of the hex at
	/// path[ix].
	/// </summary>
	public List<HexSide> GetBypassedHexSides(int ix) {
		List<HexSide> hexSides = new List<HexSide>();
		foreach (int directionIndex in bypassedHexSides[ix]) {
			hexSides.Add(path[ix].hex.GetHexSideByDirection((Direction)directionIndex));
		}
		return hexSides;
	}

	public int GetBypassedHexVertex(int ix) {
		return bypassedHexVertices[ix];
	}

	public int GetDirectionIndexOfLastBypassedHexVertex() {
		return bypassedHexVertices[bypassedHexVertices.Count - 1];
	}

	/// <summary>
	/// Only valid when HasBypassedDuringLastMove is true, because the last inner list must hold at
	/// least one direction.
	/// </summary>
	public Direction GetDirectionOfLastBypassedHexSide() {
		List<int> workingDirectionList = bypassedHexSides[bypassedHexSides.Count - 1];
		return (Direction)(workingDirectionList[workingDirectionList.Count - 1]);
	}

	/// <summary>
	/// Only valid after at least one Bypass call.
	/// </summary>
	public int GetDirectionOfLastBypass() {
		return bypassDirections[bypassDirections.Count - 1];
	}

	public bool HasBypassedDuringLastMove() {
		return bypassedHexSides[bypassedHexSides.Count - 1].Count > 0 ? true : false;
	}

	public bool HasBypassedRowHouseDuringLastMove() {
		return bypassedHexVertices[bypassedHexVertices.Count - 1] == NO_VERTEX ? false : true;
	}

	public bool HasDashedDuringLastMove() {
		return dashLocations.Count > 0 ? true : false;
	}

	/// <summary>
	/// True only when the stack moved between two different locations that both have a Trench
	/// entrenchment. A step that records the same location again, such as a search in place, gives
	/// false.
	/// </summary>
	public bool HasTrenchMovedDuringLastMove() {
		bool hasTrenchMovedDuringLastMove = false;
		Location targetLocation = path[path.Count - 1];
		Location originLocation = path[path.Count - 2];
		if (targetLocation != originLocation && originLocation.HasEntrenchment() && originLocation.GetEntrenchment().Is(typeof(Trench)) && targetLocation.HasEntrenchment() && targetLocation.GetEntrenchment().Is(typeof(Trench))) {
			hasTrenchMovedDuringLastMove = true;
		}
		return hasTrenchMovedDuringLastMove;
	}

	public List<int> GetBypassedHexSidesOfLastMove() {
		return bypassedHexSides[bypassedHexSides.Count - 1];
	}

	/// <summary>
	/// For example, if unit 12 fires twice during the same step, its id is added with a count of 0,
	/// which then rises to 1 and then to 2. The method needs at least one recorded step, because
	/// these lists start empty.
	/// </summary>
	public void FiredUponBy(Unit u) {
		int ix = firedUponByDefenderUnit.Count - 1;
		List<int> units = firedUponByDefenderUnit[ix];
		int count = 0;
		if (units.Contains(u.id)) {
			count = firedUponByDefenderUnitShots[ix][units.IndexOf(u.id)];
		} else {
			units.Add(u.id);
			firedUponByDefenderUnitShots[ix].Add(0);
		}
		count++;
		firedUponByDefenderUnitShots[ix][units.IndexOf(u.id)] = count;
	}

	public void FiredUponBy(Weapon w) {
		int ix = firedUponByDefenderWeapon.Count - 1;
		List<int> weapons = firedUponByDefenderWeapon[ix];
		int count = 0;
		if (weapons.Contains(w.id)) {
			count = firedUponByDefenderWeaponShots[ix][weapons.IndexOf(w.id)];
		} else {
			weapons.Add(w.id);
			firedUponByDefenderWeaponShots[ix].Add(0);
		}
		count++;
		firedUponByDefenderWeaponShots[ix][weapons.IndexOf(w.id)] = count;
	}

	/// <summary>
	/// Returns 0 when the unit has not fired during the latest step, even if it fired during
	/// earlier ones.
	/// </summary>
	public int GetShotsFiredByDefender(Unit u) {
		int count = 0;
		int ix = firedUponByDefenderUnit.Count - 1;
		List<int> units = firedUponByDefenderUnit[ix];
		if (units.Contains(u.id)) {
			count = firedUponByDefenderUnitShots[ix][units.IndexOf(u.id)];
		}
		return count;
	}

	public int GetShotsFiredByDefender(Weapon w) {
		int count = 0;
		int ix = firedUponByDefenderWeapon.Count - 1;
		List<int> weapons = firedUponByDefenderWeapon[ix];
		if (weapons.Contains(w.id)) {
			count = firedUponByDefenderWeaponShots[ix][weapons.IndexOf(w.id)];
		}
		return count;
	}

	/// <summary>
	/// Clear and Refresh only ask the view manager to remove or redraw this stack's path.
	/// </summary>
	public void Clear() {
		vM.Display("ClearMovingStackPath", new object[] { this });
	}

	public void Refresh() {
		vM.Display("ShowMovingStackPath", new object[] { this });
	}

}
