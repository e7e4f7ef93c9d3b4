/*
 * Builds a unit from nationality, owner, an MMCCapability record and a location id, copying its
 * stats field by field. It overrides sizing, sorting and casualty handling, so a casualty
 * reduction removes the unit outright rather than producing a smaller one.
 */
using UnityEngine;

public class Crew : MMC {

	public Crew() {}

	public Crew(string nationality_, string owner_, MMCCapability cap, int locationID_) {
		nationality = nationality_;
		setupCondition = SetupCondition.DEFAULT();
		owner = owner_;
		clazz = cap.clazz;
		variant = cap.variant;
		fp = cap.fp;
		range = cap.range;
		morale = cap.morale;
		assaultFire = cap.assaultFire;
		sprayingFire = cap.sprayingFire;
		brokenMorale = cap.brokenMorale;
		smokePlacementExponent = cap.smokePlacementExponent;
		bpv = cap.bpv;
		locationID = locationID_;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}
	
	override public int GetSizeNumber() {
		return 2;
	}
	
	override public void KillInAction() {
		base.KillInAction();
	}
	
	/// <summary>
	/// Always returns null after KillInAction, so callers receive no replacement unit.
	/// </summary>
	override public Unit CasualtyReduction(bool fromCasualtyMC) {
		KillInAction();
		vM.Log("Crew killed by CR");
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

	override public float GetIPC() {
		return 2f;
	}

}
