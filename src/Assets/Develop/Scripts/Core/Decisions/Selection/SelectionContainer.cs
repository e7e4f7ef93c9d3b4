/*
 * Keeps one side's picks: flat lists for each kind of map element, plus per-side lists of
 * counters, units, support weapons and guns keyed by the names in Scenario.SCENARIO_SIDES.
 */
using System.Collections.Generic;

/// <summary>
/// SelectionContainer keeps the selected objects of one side (attacker or defender) for Selection.
/// </summary>

public class SelectionContainer {
	public List<Location> locations;
	public List<Hex> hexes;
	public List<HexSide> hexSides;
	public List<HexVertex> hexVertices;
	public List<SetupArea> setupAreas;
	public List<PlayerCounter> playerCounters;
	public Dictionary<string, List<PlayerCounter>> playerCountersByOwner;
	public Dictionary<string, List<Unit>> unitsByOwner;
	public Dictionary<string, List<SupportWeapon>> supportWeaponsByOwner;
	public Dictionary<string, List<Gun>> gunsByOwner;

	public SelectionContainer() {
		Clear();
	}

	/// <summary>
	/// Replaces each collection with a new one instead of emptying it, so a list handed out earlier
	/// keeps its old contents. Every by-owner dictionary gets one empty list per side, so indexing
	/// it with a side name does not throw.
	/// </summary>
	public void Clear() {
		locations = new List<Location>();
		hexes = new List<Hex>();
		hexSides = new List<HexSide>();
		hexVertices = new List<HexVertex>();
		setupAreas = new List<SetupArea>();
		playerCounters = new List<PlayerCounter>();
		playerCountersByOwner = new Dictionary<string, List<PlayerCounter>>();
		unitsByOwner = new Dictionary<string, List<Unit>>();
		supportWeaponsByOwner = new Dictionary<string, List<SupportWeapon>>();
		gunsByOwner = new Dictionary<string, List<Gun>>();
		foreach (string side in Scenario.SCENARIO_SIDES) {
			playerCountersByOwner.Add(side, new List<PlayerCounter>());
			unitsByOwner.Add(side, new List<Unit>());
			supportWeaponsByOwner.Add(side, new List<SupportWeapon>());
			gunsByOwner.Add(side, new List<Gun>());
		}
	}

	/// <summary>
	/// Scans only the flat playerCounters list, not the by-owner lists; returns false when nothing
	/// is selected.
	/// </summary>
	public bool IsHexOfSelectedPlayerCounter(Hex h) {
		foreach (PlayerCounter pC in playerCounters) {
			if (pC.hex == h) {
				return true;
			}
		}
		return false;
	}
}
