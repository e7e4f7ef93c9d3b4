/*
 * Keeps, for each side, which map locations, hexes, hex sides, hex vertices, setup areas and
 * counters are picked, and turns string commands into changes of that state. Each Command_ method
 * first returns when a networked scenario game has no connected opponent. It then parses its
 * string arguments, looks up the map or scenario object and passes it to the attacker container
 * for the engine or attacker actor, or to the defender container for the defender actor, and
 * finally runs PhaseCallback. The private Select and Deselect helpers keep derived state in step:
 * a selected location pulls in its hex, and a hex is dropped with its last location, taking its
 * selected sides and vertices with it. Counters pull in or release their setup area in the same
 * way. IsInitialized must run before any other member, because it creates both containers; the
 * getters at the end read the containers, some returning whole lists and others the first entry or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Selection is a Fact that keeps the selected objects of the attacker and the defender.
/// Location, Hex, HexSide, HexVertex, SetupArea and PlayerCounter are the objects that are kept here,
/// PlayerCounters also by owner.
/// </summary>

public class Selection : AbstractFact {
	public static string SELECT = "Select";
	public static string DESELECT = "Deselect";
	/// <summary>
	/// Selection state of the attacker side. Every actor test in this class also sends
	/// WW2T.ACTOR_ENGINE here, so the engine shares the attacker's selection.
	/// </summary>
	private SelectionContainer attacker;
	/// <summary>
	/// Selection state of the defender side. Methods whose actor test ends in a plain else also
	/// send any actor that is neither engine nor attacker here; methods ending in else-if defender
	/// ignore such an actor.
	/// </summary>
	private SelectionContainer defender;

	public Selection(WW2T ww2t) {
	}

	public override void IsInitialized() {
		base.IsInitialized();
		priority = 10; //Some commands refer to this and hitSections, this must be first
		// The containers are created here, not in the constructor, so a command or getter used
		// before IsInitialized meets null containers.
		attacker = new SelectionContainer();
		defender = new SelectionContainer();
	}

	/// <summary>
	/// Calls SelectionContainer.Clear on both containers directly, bypassing this class's Deselect
	/// helpers and PhaseCallback.
	/// </summary>
	public void Clear() {
		attacker.Clear();
		defender.Clear();
	}

	/// <summary>
	/// Passes the scenario's attacker and defender names so each call reaches its own container.
	/// Hex sides and vertices go only where a dropped location takes its hex with it, so sides or
	/// vertices on other hexes stay selected. No PhaseCallback follows.
	/// </summary>
	public void DeselectAll() {
		DeselectAllPlayerCounters(ww2t.scenario.attacker);
		DeselectAllPlayerCounters(ww2t.scenario.defender);
		DeselectAllLocations(ww2t.scenario.attacker);
		DeselectAllLocations(ww2t.scenario.defender);
		DeselectAllSetupAreas(ww2t.scenario.attacker);
		DeselectAllSetupAreas(ww2t.scenario.defender);
	}

	/// <summary>
	/// Clears the counters, locations and setup areas of the actor's side. In a LAN or WAN scenario
	/// game with no connected opponent it returns before touching state and skips PhaseCallback;
	/// every Command_ method starts with this same guard.
	/// </summary>
	public void Command_DeselectAll(string actor) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		DeselectAllPlayerCounters(actor);
		DeselectAllLocations(actor);
		DeselectAllSetupAreas(actor);
		PhaseCallback(actor);
	}

	/// <summary>
	/// Single-select by hex coordinates: the location returned by hex.GetLocation replaces the
	/// side's location selection, or is deselected if it was already selected. An unknown hex
	/// changes nothing, but PhaseCallback still runs.
	/// </summary>
	public void Command_SelectHex(string actor, string x_, string y_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		// Int32.Parse throws FormatException or OverflowException on a malformed or out-of-range
		// number, so bad input fails here before any state changes.
		int x = Int32.Parse(x_);
		int y = Int32.Parse(y_);
		Hex hex = ww2t.map.GetHex(x, y);
		if (hex != null) {
			Location location = hex.GetLocation();
			// An actor that is neither engine, attacker nor defender falls through both branches
			// and only triggers PhaseCallback.
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectLocation(actor, attacker, location.id);
			} else if (actor == ww2t.scenario.defender) {
				SelectLocation(actor, defender, location.id);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Like Command_SelectHex but adds to the location selection instead of replacing it. For
	/// example, with location 3 selected, adding 7 leaves {3, 7}, and adding 3 again then leaves
	/// {7}.
	/// </summary>
	public void Command_SelectHexAdd(string actor, string x_, string y_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int x = Int32.Parse(x_);
		int y = Int32.Parse(y_);
		Hex hex = ww2t.map.GetHex(x, y);
		if (hex != null) {
			Location location = hex.GetLocation();
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectLocationAdd(actor, attacker, location.id);
			} else if (actor == ww2t.scenario.defender) {
				SelectLocationAdd(actor, defender, location.id);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Replaces the side's hex-side selection with one side, given by hex coordinates and a
	/// Direction number. The hex itself is not selected by this path.
	/// </summary>
	public void Command_SelectHexSide(string actor, string x_, string y_, string direction_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int x = Int32.Parse(x_);
		int y = Int32.Parse(y_);
		Hex hex = ww2t.map.GetHex(x, y);
		// The parsed number is cast to Direction with no range check, so any integer reaches
		// GetHexSideByDirection.
		Direction direction = (Direction) Int32.Parse(direction_);
		// The side is looked up only when the hex exists. Nothing changes unless both the hex and
		// the side are found.
		HexSide hexSide = hex != null ? hex.GetHexSideByDirection(direction) : null;
		if (hex != null && hexSide != null) {
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectHexSide(actor, attacker, hexSide);
			} else if (actor == ww2t.scenario.defender) {
				SelectHexSide(actor, defender, hexSide);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Toggles one hex side in or out of the side's hex-side selection and keeps the others.
	/// </summary>
	public void Command_SelectHexSideAdd(string actor, string x_, string y_, string direction_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int x = Int32.Parse(x_);
		int y = Int32.Parse(y_);
		Hex hex = ww2t.map.GetHex(x, y);
		Direction direction = (Direction) Int32.Parse(direction_);
		HexSide hexSide = hex != null ? hex.GetHexSideByDirection(direction) : null;

		if (hex != null && hexSide != null) {
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectHexSideAdd(actor, attacker, hexSide);
			} else if (actor == ww2t.scenario.defender) {
				SelectHexSideAdd(actor, defender, hexSide);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Same flow as Command_SelectHexSide, but for a vertex: the side's vertex selection is
	/// replaced by one vertex.
	/// </summary>
	public void Command_SelectHexVertex(string actor, string x_, string y_, string direction_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int x = Int32.Parse(x_);
		int y = Int32.Parse(y_);
		Hex hex = ww2t.map.GetHex(x, y);
		VertexDirection direction = (VertexDirection) Int32.Parse(direction_);
		// The cast to VertexDirection is undone again, so the parsed number itself is the index
		// given to GetHexVertexByIndex; for example "2" looks up vertex index 2.
		HexVertex hexVertex = hex != null ? hex.GetHexVertexByIndex((int)direction) : null;
		if (hex != null && hexVertex != null) {
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectHexVertex(actor, attacker, hexVertex);
			} else if (actor == ww2t.scenario.defender) {
				SelectHexVertex(actor, defender, hexVertex);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Toggles one vertex and keeps any other selected vertices.
	/// </summary>
	public void Command_SelectHexVertexAdd(string actor, string x_, string y_, string direction_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int x = Int32.Parse(x_);
		int y = Int32.Parse(y_);
		Hex hex = ww2t.map.GetHex(x, y);
		VertexDirection direction = (VertexDirection) Int32.Parse(direction_);
		HexVertex hexVertex = hex != null ? hex.GetHexVertexByIndex((int)direction) : null;
		if (hex != null && hexVertex != null) {
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectHexVertexAdd(actor, attacker, hexVertex);
			} else if (actor == ww2t.scenario.defender) {
				SelectHexVertexAdd(actor, defender, hexVertex);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Single-select by location ID, with the same replace-or-toggle-off result as
	/// Command_SelectHex. The location is found through GetLocationByID rather than through a hex.
	/// </summary>
	public void Command_SelectLocation(string actor, string locationID_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int locationID = Int32.Parse(locationID_);
		Location location = ww2t.map.GetLocationByID(locationID);
		if (location != null) {
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectLocation(actor, attacker, location.id);
			} else if (actor == ww2t.scenario.defender) {
				SelectLocation(actor, defender, location.id);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Selects a setup area by its counter ID, or turns it off if it is already selected (see
	/// SelectSetupArea).
	/// </summary>
	public void Command_SelectSetupArea(string actor, string setupAreaID_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int setupAreaID = Int32.Parse(setupAreaID_);
		// A counter of another type throws InvalidCastException here. A null lookup result casts
		// to null and is skipped below.
		SetupArea setupArea = (SetupArea) ww2t.scenario.GetCounterByID(setupAreaID);
		if (setupArea != null) {
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectSetupArea(actor, attacker, setupArea);
			} else if (actor == ww2t.scenario.defender) {
				SelectSetupArea(actor, defender, setupArea);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Toggles one location by ID without clearing the others.
	/// </summary>
	public void Command_SelectLocationAdd(string actor, string locationID_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int locationID = Int32.Parse(locationID_);
		Location location = ww2t.map.GetLocationByID(locationID);
		if (location != null) {
			if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
				SelectLocationAdd(actor, attacker, locationID);
			} else if (actor == ww2t.scenario.defender) {
				SelectLocationAdd(actor, defender, locationID);
			}
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Selects or toggles a counter by ID. withShift_ goes through Boolean.Parse, which accepts
	/// "true" or "false" in any case. true keeps the other selected counters; false may clear them
	/// (see SelectCounter).
	/// </summary>
	public void Command_SelectCounter(string actor, string id_, string withShift_) {
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if ( (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && 
				!ww2t.game.net.isConnectedToOtherPlayer) {
				return;
			}
		}
		int id = Int32.Parse(id_);
		bool withShift = Boolean.Parse(withShift_);
		// The cast throws InvalidCastException if the ID belongs to a counter that is not a
		// PlayerCounter.
		PlayerCounter playerCounter = (PlayerCounter) ww2t.scenario.GetCounterByID(id);
		if (playerCounter != null && (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker)) {
			SelectCounter(actor, playerCounter, attacker, withShift);
		} else if (playerCounter != null && actor == ww2t.scenario.defender) {
			SelectCounter(actor, playerCounter, defender, withShift);
		}
		PhaseCallback(actor);
	}

	/// <summary>
	/// Iterates over a ToArray snapshot because DeselectCounterInternal removes from playerCounters
	/// while the loop runs. Unlike the location and setup-area versions, any actor other than
	/// engine or attacker is sent to the defender container.
	/// </summary>
	public void DeselectAllPlayerCounters(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			foreach (PlayerCounter pC in attacker.playerCounters.ToArray()) {
				DeselectCounterInternal(actor, pC, attacker);
			}
		} else {
			foreach (PlayerCounter pC in defender.playerCounters.ToArray()) {
				DeselectCounterInternal(actor, pC, defender);
			}
		}
	}

	/// <summary>
	/// Acts only if the actor's side has pC selected, so calling it for an unselected counter does
	/// nothing.
	/// </summary>
	public void DeselectPlayerCounter(string actor, PlayerCounter pC) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			if (attacker.playerCounters.Contains(pC)) {
				DeselectCounterInternal(actor, pC, attacker);
			}
		} else {
			if (defender.playerCounters.Contains(pC)) {
				DeselectCounterInternal(actor, pC, defender);
			}
		}
	}

	/// <summary>
	/// A snapshot is needed because DeselectLocationInternal removes entries. Each removal can also
	/// drop the location's hex together with that hex's selected sides and vertices.
	/// </summary>
	public void DeselectAllLocations(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			foreach (Location l in attacker.locations.ToArray()) {
				DeselectLocationInternal(actor, l, attacker);
			}
		} else if (actor == ww2t.scenario.defender) {
			foreach (Location l in defender.locations.ToArray()) {
				DeselectLocationInternal(actor, l, defender);
			}
		}
	}

	/// <summary>
	/// A snapshot is used again, since DeselectSetupAreaInternal removes from setupAreas during the
	/// loop.
	/// </summary>
	public void DeselectAllSetupAreas(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			foreach (SetupArea sA in attacker.setupAreas.ToArray()) {
				DeselectSetupAreaInternal(actor, sA, attacker);
			}
		} else if (actor == ww2t.scenario.defender) {
			foreach (SetupArea sA in defender.setupAreas.ToArray()) {
				DeselectSetupAreaInternal(actor, sA, defender);
			}
		}
	}

	/// <summary>
	/// Adds with no duplicate check; its only caller tests container.hexes first. For the GUI actor
	/// the hex is passed to ww2t.inspection.InspectHex before hex.Select runs.
	/// </summary>
	private void SelectHex(string actor, SelectionContainer container, Hex selectedHex) {
		container.hexes.Add(selectedHex);
		if (actor == ww2t.guiActor) {
			ww2t.inspection.InspectHex(selectedHex);
		}
		selectedHex.Select(actor);
	}

	/// <summary>
	/// A hex not in the container is ignored. Otherwise the hex's selected sides and vertices are
	/// deselected first, then the hex itself, and only then is it removed from the list.
	/// </summary>
	private void DeselectHex(string actor, SelectionContainer container, Hex selectedHex) {
		if (container.hexes.Contains(selectedHex)) {
			if (actor == ww2t.guiActor) {
				ww2t.inspection.InspectHex(selectedHex);
			}
			DeselectHexSides(actor, container, selectedHex);
			DeselectHexVertices(actor, container, selectedHex);
			selectedHex.Deselect(actor);
			container.hexes.Remove(selectedHex);
		}
	}

	/// <summary>
	/// Looks only at this hex's own sides, so sides selected on other hexes stay selected.
	/// </summary>
	private void DeselectHexSides(string actor, SelectionContainer container, Hex h) {
		foreach (HexSide hS in h.hexSides) {
			if (container.hexSides.Contains(hS)) {
				DeselectHexSideInternal(actor, hS, container);
			}
		}

	}

	/// <summary>
	/// Looks only at this hex's own vertices, so vertices selected on other hexes stay selected.
	/// </summary>
	private void DeselectHexVertices(string actor, SelectionContainer container, Hex h) {
		foreach (HexVertex hV in h.GetHexVertices()) {
			if (container.hexVertices.Contains(hV)) {
				DeselectHexVertexInternal(actor, hV, container);
			}
		}

	}

	private void DeselectSetupAreas(string actor, SelectionContainer container) {
		foreach (SetupArea sA in container.setupAreas) {
			DeselectSetupAreaInternal(actor, sA, container);
		}
	}

	/// <summary>
	/// Toggle-or-replace. A selected location is deselected on its own; otherwise all the
	/// container's locations are dropped and l is selected. For example {4} then 9 gives {9}, and
	/// {9} then 9 gives {}. An unknown ID only logs an error.
	/// </summary>
	private void SelectLocation(string actor, SelectionContainer container, int locationID) {
		Location l = ww2t.map.GetLocationByID(locationID);
		if (l != null) { 
			if (container.locations.Contains(l)) {
				DeselectLocationInternal(actor, l, container); 
			} else {
				// Snapshot, because each DeselectLocationInternal call removes from
				// container.locations.
				foreach (Location l1 in container.locations.ToArray()) {
					DeselectLocationInternal(actor, l1, container);
				}
				SelectLocationInternal(actor, l, container);
			}
		} else {
			vM.Log("No Location found with #: " + locationID, Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Toggles l without clearing other locations; an unknown ID only logs an error.
	/// </summary>
	private void SelectLocationAdd(string actor, SelectionContainer container, int locationID) {
		Location l = ww2t.map.GetLocationByID(locationID);
		if (l != null) { 
			if (container.locations.Contains(l)) {
				DeselectLocationInternal(actor, l, container); 
			} else {
				SelectLocationInternal(actor, l, container);
			}
		} else {
			vM.Log("No Location found with #: " + locationID, Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Adds l and makes sure its hex is selected too, so container.hexes holds the hex of every
	/// location selected through here.
	/// </summary>
	private void SelectLocationInternal(string actor, Location l, SelectionContainer container) {
		if (!container.locations.Contains(l)) {
			container.locations.Add(l);
			l.Select(actor);
			if (!container.hexes.Contains(l.hex)) {
				SelectHex(actor, container, l.hex);
			}
		} else {
			vM.Log("Location already selected", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Keeps at most one setup area. Every current area is deselected, and sA is selected again
	/// only if it was not among them, so picking the selected area turns it off.
	/// SelectSetupAreaInternal is called only from here, after this clearing.
	/// </summary>
	private void SelectSetupArea(string actor, SelectionContainer container, SetupArea sA) {
		bool exit = false;
		if (container.setupAreas.Contains(sA)) {
			exit = true;
		}
		foreach (SetupArea sA1 in container.setupAreas.ToArray()) {
			DeselectSetupAreaInternal(actor, sA1, container);
		}
		if (!exit) {
			SelectSetupAreaInternal(actor, sA, container);
		}
	}

	private void SelectSetupAreaInternal(string actor, SetupArea sA, SelectionContainer container) {
		if (!container.setupAreas.Contains(sA)) {
			container.setupAreas.Add(sA);
			sA.Select(actor);
		} else {
			vM.Log("SetupArea already selected", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// After removal, the hex is kept while any other location of the same hex is still selected.
	/// For example, with locations A and B of hex H selected, removing A keeps H, and removing B
	/// then drops H together with its selected sides and vertices.
	/// </summary>
	private void DeselectLocationInternal(string actor, Location l, SelectionContainer container) {
		if (container.locations.Contains(l)) {
			container.locations.Remove(l);
			l.Deselect(actor);
			bool doesHexContain = false;
			foreach (Location l1 in l.hex.locations) {
				if (container.locations.Contains(l1)) {
					doesHexContain = true;
					break;
				}
			}
			if (!doesHexContain) {
				DeselectHex(actor, container, l.hex);
			}
		} else {
			vM.Log("Location was not selected", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// An area that is not selected is skipped silently, unlike the hex-side and vertex versions,
	/// which log an error.
	/// </summary>
	private void DeselectSetupAreaInternal(string actor, SetupArea sA, SelectionContainer container) {
		if (container.setupAreas.Contains(sA)) {
			sA.Deselect(actor);
			container.setupAreas.Remove(sA);
		}
	}

	/// <summary>
	/// Replace, not toggle: all sides are dropped and then hS is selected, so picking the already
	/// selected side leaves it selected.
	/// </summary>
	private void SelectHexSide(string actor, SelectionContainer container, HexSide hS) {
		foreach (HexSide hS1 in container.hexSides.ToArray()) {
			DeselectHexSideInternal(actor, hS1, container);
		}
		SelectHexSideInternal(actor, hS, container);
	}

	/// <summary>
	/// Toggle: removes hS if present, otherwise adds it, and leaves other sides alone.
	/// </summary>
	private void SelectHexSideAdd(string actor, SelectionContainer container, HexSide hS) {
		if (container.hexSides.Contains(hS)) {
			DeselectHexSideInternal(actor, hS, container);
		} else {
			SelectHexSideInternal(actor, hS, container);
		}
	}

	private void SelectHexSideInternal(string actor, HexSide hS, SelectionContainer container) {
		if (!container.hexSides.Contains(hS)) {
			container.hexSides.Add(hS);
			hS.Select(actor);
		} else {
			vM.Log("HexSide already selected", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Calls Deselect on the side before removing it; an unselected side only logs an error.
	/// </summary>
	private void DeselectHexSideInternal(string actor, HexSide hS, SelectionContainer container) {
		if (container.hexSides.Contains(hS)) {
			hS.Deselect(actor);
			container.hexSides.Remove(hS);
		} else {
			vM.Log("HexSide was not selected", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Replace, not toggle, as in SelectHexSide: picking the selected vertex leaves it selected.
	/// </summary>
	private void SelectHexVertex(string actor, SelectionContainer container, HexVertex hV) {
		foreach (HexVertex hV1 in container.hexVertices.ToArray()) {
			DeselectHexVertexInternal(actor, hV1, container);
		}
		SelectHexVertexInternal(actor, hV, container);
	}

	/// <summary>
	/// Toggle: removes hV if present, otherwise adds it, and leaves other vertices alone.
	/// </summary>
	private void SelectHexVertexAdd(string actor, SelectionContainer container, HexVertex hV) {
		if (container.hexVertices.Contains(hV)) {
			DeselectHexVertexInternal(actor, hV, container);
		} else {
			SelectHexVertexInternal(actor, hV, container);
		}
	}

	private void SelectHexVertexInternal(string actor, HexVertex hV, SelectionContainer container) {
		if (!container.hexVertices.Contains(hV)) {
			container.hexVertices.Add(hV);
			hV.Select(actor);
		} else {
			vM.Log("HexVertex already selected", Game.LOG_TYPE_ERROR);
		}
	}

	private void DeselectHexVertexInternal(string actor, HexVertex hV, SelectionContainer container) {
		if (container.hexVertices.Contains(hV)) {
			hV.Deselect(actor);
			container.hexVertices.Remove(hV);
		} else {
			vM.Log("HexVertex was not selected", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Toggles c. When adding without shift, the other counters are cleared unless
	/// container.IsHexOfSelectedPlayerCounter returns true for c.hex. DeselectAllPlayerCounters
	/// picks its container from actor, which matches the container the Command_ caller chose.
	/// </summary>
	private void SelectCounter(string actor, PlayerCounter c, SelectionContainer container, bool withShift) {
		if (container.playerCounters.Contains(c)) {
			DeselectCounterInternal(actor, c, container);
		} else {
			if (!withShift && ! container.IsHexOfSelectedPlayerCounter(c.hex)) {
				DeselectAllPlayerCounters(actor);
			}
			SelectCounterInternal(actor, c, container);
		}
	}

	/// <summary>
	/// Used for a counter being removed. It checks both containers regardless of actor and
	/// deselects with each side's own actor name.
	/// </summary>
	public void DeselectCounterOnRemove(PlayerCounter c) {
		if (attacker.playerCounters.Contains(c)) {
			DeselectCounterInternal(ww2t.scenario.attacker, c, attacker);
		}
		if (defender.playerCounters.Contains(c)) {
			DeselectCounterInternal(ww2t.scenario.defender, c, defender);
		}
	}

	/// <summary>
	/// Registers c in the flat list and in the per-owner lists. The type tests run in order, so a
	/// counter matching Unit is filed only under units, and Gun is tested only when SupportWeapon
	/// did not match.
	/// </summary>
	private void SelectCounterInternal(string actor, PlayerCounter c, SelectionContainer container) {
		container.playerCounters.Add(c);
		c.Select(actor);
		container.playerCountersByOwner[c.owner].Add(c);
		if (c.Is(typeof(Unit))) {
			Unit u = (Unit) c;
			container.unitsByOwner[u.owner].Add(u);
		} else if (c.Is(typeof(SupportWeapon))) {
			SupportWeapon sW = (SupportWeapon) c;
			container.supportWeaponsByOwner[sW.owner].Add(sW);
		} else if (c.Is(typeof(Gun))) {
			Gun g = (Gun) c;
			container.gunsByOwner[g.owner].Add(g);
		}
		// Auto-selects the counter's setup area for any counter in ScenarioEditor mode. In
		// Scenario mode it does so only for a Unit or Weapon, and only during the setup phase or
		// when the counter is offboard. SelectSetupArea replaces any other selected setup area.
		if (
			((c.Is(typeof(Unit)) || c.Is(typeof(Weapon))) &&
			 (ww2t.ww2tmode == WW2TMode.Scenario && 
			  (ww2t.scenarioPlayer.GetCurrentPhase() == vM.game.ww2t.scenarioPlayer.setupPhase || c.IsOffboard()))) || 
			ww2t.ww2tmode == WW2TMode.ScenarioEditor) {
				// A setupAreaID of -1 is skipped. An area that is already selected is not passed
				// on, because SelectSetupArea would toggle it off.
				if (!container.setupAreas.Contains(c.setupCondition.setupArea) && c.setupCondition.setupAreaID != -1) {
					SelectSetupArea(actor, container, c.setupCondition.setupArea);
				}
		}
	}

	/// <summary>
	/// Undoes SelectCounterInternal, using the same order of type tests to find the per-owner list
	/// to remove from.
	/// </summary>
	private void DeselectCounterInternal(string actor, PlayerCounter c, SelectionContainer container) {
		container.playerCounters.Remove(c);
		c.Deselect(actor);
		container.playerCountersByOwner[c.owner].Remove(c);
		if (c.Is(typeof(Unit))) {
			Unit u = (Unit) c;
			container.unitsByOwner[c.owner].Remove(u);
		} else if (c.Is(typeof(SupportWeapon))) {
			SupportWeapon sW = (SupportWeapon) c;
			container.supportWeaponsByOwner[sW.owner].Remove(sW);
		} else if (c.Is(typeof(Gun))) {
			Gun g = (Gun) c;
			container.gunsByOwner[g.owner].Remove(g);	
		}

		// Releases the setup area once no other selected counter of the same owner shares c's
		// setupAreaID; counters of other owners are not checked. For example, if X and Y of one
		// owner are both in area 5, deselecting X keeps area 5 and deselecting Y then drops it.
		// Snipers never keep an area selected, and deselecting a Sniper never releases one.
		bool empty = true;
		foreach (PlayerCounter pC in container.playerCountersByOwner[c.owner]) {
			if (!pC.Is(typeof(Sniper)) && !c.Is(typeof(Sniper)) && pC.setupCondition.setupAreaID == c.setupCondition.setupAreaID) {
				empty = false;
				break;
			}
		}
		if (empty && !c.Is(typeof(Sniper))) {
			DeselectSetupAreaInternal(actor, c.setupCondition.setupArea, container);
		}
	}

	private bool CountersIdentical(List<PlayerCounter> selectedPlayerCounters, List<PlayerCounter> hexPlayerCounters) {
		bool identical = true;
		if (selectedPlayerCounters.Count == hexPlayerCounters.Count) {
			foreach (PlayerCounter p in selectedPlayerCounters) {
				if (!hexPlayerCounters.Contains(p)) {
					identical = false;
					break;
				}
			}
		} else {
			identical = false;
		}
		return identical;
	}
  //BELOW HERE IS WHERE I BRING OUT INFORMATION ABOUT THE SELECTION

	public List<PlayerCounter> GetPlayerCounters(string actor) {
		// Any actor other than engine or attacker reads the defender's list.
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.playerCounters;
		}
		return defender.playerCounters;
	}

	public List<PlayerCounter> GetPlayerCounters(string actor, string owner) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			// Indexes the per-owner collection by owner, so the owner must be a key the container
			// holds.
			return attacker.playerCountersByOwner[owner];
		}
		return defender.playerCountersByOwner[owner];
	}

	public List<Unit> GetUnits(string actor, string owner) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.unitsByOwner[owner];
		}
		return defender.unitsByOwner[owner];
	}

	public List<SupportWeapon> GetSupportWeapons(string actor, string owner) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.supportWeaponsByOwner[owner];
		}
		return defender.supportWeaponsByOwner[owner];
	}

	public List<Gun> GetGuns(string actor, string owner) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.gunsByOwner[owner];
		}
		return defender.gunsByOwner[owner];
	}

	//HEX RELATED STUFF
	public bool IsAttackerHexSelected() {
		// Checks for null as well as count, so this returns false before the list exists.
		return attacker.hexes != null && attacker.hexes.Count > 0;
	}

	public bool IsDefenderHexSelected() {
		return defender.hexes != null && defender.hexes.Count > 0;
	}

	public bool IsDefenderHexVertexSelected() {
		return defender.hexVertices != null && defender.hexVertices.Count > 0;
	}

	public bool IsDefenderHexSideSelected() {
		return defender.hexSides != null && defender.hexSides.Count > 0;
	}

	public bool IsPlayerCounterSelected(string actor, PlayerCounter pC) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.playerCounters.Contains(pC);
		}
		return defender.playerCounters.Contains(pC);
	}

	public List<Location> GetLocations(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.locations;
		}
		return defender.locations;
	}

	public List<Hex> GetHexes(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.hexes;
		}
		return defender.hexes;
	}

	public List<HexSide> GetHexSides(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.hexSides;
		}
		return defender.hexSides;
	}

	public List<HexVertex> GetHexVertices(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.hexVertices;
		}
		return defender.hexVertices;
	}

	public List<SetupArea> GetSetupAreas(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return attacker.setupAreas;
		}
		return defender.setupAreas;
	}

	/// <summary>
	/// Reads the attacker container directly, with no actor routing.
	/// </summary>
	public bool IsAttackerHex(Hex h) {
		return attacker.hexes.Contains(h);
	}

	/// <summary>
	/// Reads the defender container directly, with no actor routing.
	/// </summary>
	public bool IsDefenderHex(Hex h) {
		return defender.hexes.Contains(h);
	}

	public bool IsAttackerHexSide(HexSide hS) {
		return attacker.hexSides.Contains(hS);
	}

	public bool IsDefenderHexSide(HexSide hS) {
		return defender.hexSides.Contains(hS);
	}

	public bool IsAttackerHexVertex(HexVertex hV) {
		return attacker.hexVertices.Contains(hV);
	}

	public bool IsDefenderHexVertex(HexVertex hV) {
		return defender.hexVertices.Contains(hV);
	}

	public bool IsSetupAreaSelected(SetupArea sA, string actor) {
		bool b = false;
		// Routes the engine and attacker to the attacker container; every other actor is tested
		// against the defender container.
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			b = attacker.setupAreas.Contains(sA);
		} else {
			b = defender.setupAreas.Contains(sA);
		}
		return b;
	}

	/// <summary>
	/// Returns the first selected setup area, which through SelectSetupArea is the only one, or
	/// null when none is selected.
	/// </summary>
	public SetupArea GetSetupArea(string actor) {
		SetupArea setupArea = null;
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			if (attacker.setupAreas.Count > 0) {
				setupArea = attacker.setupAreas[0];
			}
		} else {
			if (defender.setupAreas.Count > 0) {
				setupArea = defender.setupAreas[0];
			}
		}
		return setupArea;
	}

	/// <summary>
	/// The engine and attacker get the attacker's first hex; every other actor gets the defender's
	/// first hex.
	/// </summary>
	public Hex GetHex(string actor) {
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			return GetAttackerHex();
		}
		return GetDefenderHex();
	}

	/// <summary>
	/// After SelectLocation this is the single selected location; after SelectLocationAdd calls it
	/// is the first entry of the list. Null when nothing is selected.
	/// </summary>
	public Location GetAttackerLocation() {
		Location location = null;
		if (attacker.locations != null && attacker.locations.Count > 0) {
			location = attacker.locations [0];
		}
		return location;
	}

	public Location GetDefenderLocation() {
		Location location = null;
		if (defender.locations != null && defender.locations.Count > 0) {
			location = defender.locations[0];
		}
		return location;
	}

	/// <summary>
	/// Actor-routed form of GetAttackerLocation and GetDefenderLocation. Any actor other than
	/// engine or attacker reads the defender side.
	/// </summary>
	public Location GetLocation(string actor) {
		Location location = null;
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			if (attacker.locations != null && attacker.locations.Count > 0) {
				location = attacker.locations[0];
			}
		} else {
			if (defender.locations != null && defender.locations.Count > 0) {
				location = defender.locations[0];
			}
		}
		return location;
	}

	public Hex GetAttackerHex() {
		Hex hex = null;
		if (attacker.hexes != null && attacker.hexes.Count > 0) {
			hex = attacker.hexes[0];
		}
		return hex;
	}

	public HexVertex GetAttackerHexVertex() {
		HexVertex hV = null;
		if (attacker.hexVertices != null && attacker.hexVertices.Count > 0) {
			hV = attacker.hexVertices[0];
		}
		return hV;
	}

	/// <summary>
	/// Returns the first selected vertex of the actor's side, or null. Any actor other than engine
	/// or attacker reads the defender side.
	/// </summary>
	public HexVertex GetHexVertex(string actor) {
		HexVertex hV = null;
		if (actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
			if (attacker.hexVertices != null && attacker.hexVertices.Count > 0) {
				hV = attacker.hexVertices[0];
			}
		} else {
			if (defender.hexVertices != null && defender.hexVertices.Count > 0) {
				hV = defender.hexVertices[0];
			}
		}
		return hV;
	}

	public Hex GetDefenderHex() {
		Hex hex = null;
		if (defender.hexes != null && defender.hexes.Count > 0) {
			hex = defender.hexes[0];
		}
		return hex;
	}

	/// <summary>
	/// Returns the defender's first selected hex side, which after SelectHexSide is the single one,
	/// or null.
	/// </summary>
	public HexSide GetDefenderHexSide() {
		HexSide hS = null;
		if (defender.hexSides != null && defender.hexSides.Count > 0) {
			hS = defender.hexSides[0];
		}
		return hS;
	}

	public HexVertex GetDefenderHexVertex() {
		HexVertex hV = null;
		if (defender.hexVertices != null && defender.hexVertices.Count > 0) {
			hV = defender.hexVertices[0];
		}
		return hV;
	}

	//Various callback methods
	private void PhaseCallback(string actor) {
		// Runs after each Command_ method that passes the network guard; outside Scenario mode it
		// does nothing. In the movement, advance and rout phases it calls
		// MovementPhase.GrantMFWouldBeBonuses for the actor. For the GUI actor it also calls
		// Test_UI on the current phase.
		if (ww2t.ww2tmode == WW2TMode.Scenario) {
			if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT ||
				ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCE ||
				ww2t.scenario.phaseName == Scenario.PHASE_NAME_ROUT) {
				MovementPhase.GrantMFWouldBeBonuses(ww2t, actor);
			}
			if (actor == ww2t.guiActor) {
				ww2t.scenarioPlayer.GetCurrentPhase().Test_UI(actor);
			}
		}
	}
}
