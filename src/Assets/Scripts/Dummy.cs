/*
 * Represents a counter that exists only while concealed: it reports itself concealed, never in
 * good order and never a known enemy. Loss of concealment, a failed morale check, a kill or a
 * casualty reduction does not change its state; each one shows a removal event and takes the
 * counter off the scenario.
 */
using UnityEngine;

public class Dummy : Unit {

	public Dummy() {}

	public Dummy(string nationality_, string owner_, int locationID_, SetupCondition setupCondition_) {
		nationality = nationality_;
		setupCondition = SetupCondition.DEFAULT();
		owner = owner_;
		locationID = locationID_;
		setupCondition = setupCondition_;
	}

	override public void IsInitialized() {
		isConcealed = true;
		morale = 7;
		base.IsInitialized();
	}
	
	override public bool IsKnownEnemy(Unit toUnit) {
		return false;
	}

	override public bool IsInGoodOrder() {
		return false;
	}

	override public bool IsConcealed() {
		return true;
	}

	override public void SetLocation(Location location_) {
		// Placing the counter takes control of the location for its owner unless the other side
		// has a unit there. It passes true to SetControl, where MMC.SetLocation passes false.
		if (!location_.ContainsEnemyUnit(ww2t.scenario.GetOtherSide(owner))) {
			location_.SetControl(owner, true);
		}
		base.SetLocation(location_);
	}

	override public void Unconceal() {
		DisplayRemovalEvent("Concealment lost");
		ww2t.scenario.RemoveCounter(this);
	}
	
	override public void Break() {
		DisplayRemovalEvent("Morale Check failed");
		ww2t.scenario.RemoveCounter(this);
	}
	
	override public void KillInAction() {
		DisplayRemovalEvent("Killed In Action");
		ww2t.scenario.RemoveCounter(this);
	}
	
	override public Unit CasualtyReduction(bool fromCasualtyMC) {
		DisplayRemovalEvent("Casualty Reduction");
		ww2t.scenario.RemoveCounter(this);
		return null;
	}

	override public int GetSorting() {
		if (IsConcealed()) {
			return base.GetSorting() - 1000;
		}
		else {
			return base.GetSorting();
		}
	}

	/// <summary>
	/// Shows a view event with the unit id, the owner's nationality in blue and the given cause.
	/// </summary>
	public void DisplayRemovalEvent(string cause) {
		ViewEvent vEvent = new ViewEvent(location);
		
		vEvent.AddLine();
		vEvent.AddValue("Dummy Unit # " + id + " removed");
		vEvent.AddValue(ww2t.scenario.GetNationalityBySide(owner), Color.blue);
		vEvent.AddLine();
		vEvent.AddValue("Cause: " + cause);
		ww2t.game.vM.Display("ShowEvent", new object[] {vEvent});
	}

}
