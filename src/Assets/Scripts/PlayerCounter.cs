/*
 * Adds ownership, nationality, setup data and an event log to counters, along with per-side
 * selection flags and a hex placement that mirrors attacker counters. Report appends a
 * comma-joined event string to reportedEvents, and lastReportedEventID marks how many events have
 * been shown. HasUnreportedEvents compares the two, and RefreshLastReportedEventID moves the
 * marker to the end. Sniper adds placement, pinning and a kill that decrements sanAttacker or
 * sanDefender.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlInclude(typeof(Sniper)), XmlInclude(typeof(Weapon)), XmlInclude(typeof(Unit))]
public class PlayerCounter : Counter {

	public string name;
	public string nationality;
	public string owner;
	public SetupCondition setupCondition;
	public List<string> reportedEvents;
	[XmlIgnore]
	public int lastReportedEventID;
	[XmlIgnore]
	public bool isSelectedByAttacker;
	[XmlIgnore]
	public bool isSelectedByDefender;

	public PlayerCounter() {}

	override public void IsInitialized() {
		base.IsInitialized();
		// The Sniper constructor sets no setupCondition, so snipers skip this lookup.
		if (!Is(typeof(Sniper))) {
			setupCondition.setupArea = (SetupArea) ww2t.GetCounterByID(setupCondition.setupAreaID);
		}
		if (reportedEvents == null) {
			reportedEvents = new List<string>();
		}
		// Starting the marker at the log's length treats events loaded with the counter as already
		// shown.
		lastReportedEventID = reportedEvents.Count;
	}

	public void Select(string actor) {
		// Any actor other than the defender is treated as the attacker.
		if (actor == ww2t.scenario.defender) {
			isSelectedByDefender = true;
		}
		else {
			isSelectedByAttacker = true;
		}
		vM.Display("SelectCounter", new object[] {this, actor});
	}
	
	public void Deselect(string actor) {
		if (actor == ww2t.scenario.defender) {
			isSelectedByDefender = false;
		}
		else {
			isSelectedByAttacker = false;
		}
		vM.Display("DeselectCounter", new object[] {this, actor});
	}

	override public Vector2 GetPositionInHex() {
		Vector2 positionInHex = POSITION_IN_HEX[typeof(PlayerCounter).ToString()];
		float sideFactor = 1f;
		// Attacker counters use the mirrored x offset, so the two sides sit on opposite halves of
		// the hex.
		if (owner == Scenario.SCENARIO_ATTACKER) {
			sideFactor = -1f;
		}
		return new Vector2(hex.xCenter + ((positionInHex.x * sideFactor)), hex.yCenter + positionInHex.y);
	}

	public Vector2 GetWorldPosition() {
		Vector2 positionInHex = this.GetPositionInHex();
		return new Vector2(positionInHex.x * Map.SCALE, positionInHex.y * Map.SCALE);
	}

	public bool IsOffboard() {
		return location.terrain.Is(typeof(Offboard));
	}

	public bool IsOnboard() {
		return !location.terrain.Is(typeof(Offboard));
	}

	public bool IsSetupTurn() {
		// True from setupCondition.turn onward, and only for counters owned by the attacker.
		return ww2t.scenario.turn >= setupCondition.turn && owner == ww2t.scenario.attacker;
	}

	public void Report(params object[] parameters) {
		string result = string.Empty;
		for (int i = 0; i < parameters.Length; i++) {
			// Example: parameters 5 and 12 build "5,12," and the trailing comma is trimmed to give
			// "5,12".
			result += (parameters[i] + ",");
		}
		result = result.TrimEnd(new char[] {','});
		reportedEvents.Add(result);
	}

	public void RefreshLastReportedEventID() {
		lastReportedEventID = reportedEvents.Count;
		Refresh();
	}

	public bool HasUnreportedEvents() {
		return (lastReportedEventID < reportedEvents.Count);
	}

	virtual public Location GetLOSLocation(bool attackedUnitsBypassingRowhouse = false) {
		return location;
	}

}


public class Sniper : PlayerCounter {

	public bool isPlaced;
	public bool isPinned;

	public Sniper() {}

	public Sniper(string nationality_, string owner_, Hex h_) {
		nationality = nationality_;
		owner = owner_;
		locationID = h_.GetLocation().id;
	}

	public void Place(Location l) {
		isPlaced = true;
		this.SetLocation(l);
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}

	public void KillInAction() {
		if (owner == Scenario.SCENARIO_ATTACKER) {
			ww2t.scenario.sanAttacker--;
		}
		else {
			ww2t.scenario.sanDefender--;
		}
	}

	public void Pin() {
		isPinned = true;
	}


}
