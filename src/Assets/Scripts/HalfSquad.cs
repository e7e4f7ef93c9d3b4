/*
 * Represents a unit that can be made from a Squad or another HalfSquad. It takes the source's
 * state through CopyProperties and its stats from the capability, then pulls movement history,
 * weapons if the flag allows, and event reports from the source in IsInitialized. Recombine merges
 * two of them into a Squad, and ReplaceUnit swaps this one for a HalfSquad of a replacement class.
 * A casualty reduction kills it without leaving a replacement.
 */
using UnityEngine;
using System.Collections.Generic;

public class HalfSquad : MMC {
	
	/// <summary>
	/// Source unit held only until IsInitialized copies its lists and weapons, then cleared so the
	/// copy happens once.
	/// </summary>
	private MMC copiedFromMMC;
	private bool copyWithSupportWeapons;
	public static bool COPY_WITHOUT_SUPPORT_WEAPONS;

	public HalfSquad() {}

	public HalfSquad(Squad squad, MMCCapability cap, bool copyWithSupportWeapons_) {
		copiedFromMMC = squad;
		copyWithSupportWeapons = copyWithSupportWeapons_;
		base.CopyProperties(squad, cap);
	}

	public HalfSquad(HalfSquad halfSquad, MMCCapability cap, bool copyWithSupportWeapons_) {
		copiedFromMMC = halfSquad;
		copyWithSupportWeapons = copyWithSupportWeapons_;
		base.CopyProperties(halfSquad, cap);
	}

	public HalfSquad(string nationality_, string owner_, MMCCapability cap, int locationID_) {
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

	/// <summary>
	/// Recombine and ReplaceUnit pass this as the copy flag; COPY_WITHOUT_SUPPORT_WEAPONS has no
	/// initializer, so it starts false.
	/// </summary>
	static public bool COPY_WITH_SUPPORT_WEAPONS = true;
	
	override public void IsInitialized() {
		base.IsInitialized();
		if (copiedFromMMC != null) {
			terrainsPassed = new List<int>(copiedFromMMC.terrainsPassed);
			locationsPassed = new List<int>(copiedFromMMC.locationsPassed);
			differentLocationsPassed = new List<int>(copiedFromMMC.differentLocationsPassed);
			if (copyWithSupportWeapons) {
				// Iterates over a snapshot array, so the loop is unaffected if a transfer edits
				// copiedFromMMC.weapons.
				Weapon[] receivedWeapons = copiedFromMMC.weapons.ToArray();
				foreach (Weapon w in receivedWeapons) {
					w.TransferFromInfantryToInfantry(this);
				}			
			}
			// Appends the source's event history and copies its read marker, so
			// HasUnreportedEvents measures from the source's position.
			reportedEvents.AddRange(copiedFromMMC.reportedEvents);
			lastReportedEventID = copiedFromMMC.lastReportedEventID;
			copiedFromMMC = null;
		}
	}
	
	override public int GetSizeNumber() {
		return 2;
	}
	
	override public void KillInAction() {
		base.KillInAction();
	}
	
	override public Unit CasualtyReduction(bool fromCasualtyMC) {
		KillInAction();
		vM.Log("Half Squad killed by CR");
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

	public Squad Recombine(HalfSquad otherHalfSquad) {
		// Looks up Squad stats for this unit's nationality, class and variant; both half squads
		// are deselected and removed only after the new Squad is added.
		MMCCapability cap = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(Squad).ToString(), variant);
		Squad newSquad = new Squad(this, otherHalfSquad, cap, COPY_WITH_SUPPORT_WEAPONS);
		ww2t.scenario.AddCounter(newSquad);
		ww2t.selection.DeselectCounterOnRemove(this);
		ww2t.selection.DeselectCounterOnRemove(otherHalfSquad);
		ww2t.scenario.RemoveCounter(this);
		ww2t.scenario.RemoveCounter(otherHalfSquad);
		return newSquad;
	}

	override public List<Unit> ReplaceUnit() {
		List<Unit> returnedUnits = new List<Unit>();
		Report(new object[] {ReportEvent.REPLACEMENT_UNIT_ID});
		string newClazz = ww2t.nationalCapabilitiesChart.GetMMCReplacementClazz(nationality, clazz, typeof(Squad).ToString(), variant);
		// The NA and ELR5 markers both leave this unit unchanged in the returned list; any other
		// class yields a new HalfSquad with the replacement class and variant that takes this
		// unit's weapons and replaces it.
		if (newClazz == MMCCapability.REPLACEMENT_CLAZZ_NA) {
			returnedUnits.Add(this);
		}
		else if (newClazz == MMCCapability.REPLACEMENT_CLAZZ_ELR5) {
			returnedUnits.Add(this);
		}
		else {
			string newVariant = ww2t.nationalCapabilitiesChart.GetMMCReplacementVariant(nationality, clazz, typeof(Squad).ToString(), variant);
			MMCCapability cap = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, newClazz, typeof(HalfSquad).ToString(), newVariant);
			HalfSquad halfSquad = new HalfSquad(this, cap, COPY_WITH_SUPPORT_WEAPONS);
			ww2t.scenario.AddCounter(halfSquad);
			returnedUnits.Add(halfSquad);
			ww2t.selection.DeselectCounterOnRemove(this);
			ww2t.scenario.RemoveCounter(this);
		}
		return returnedUnits;
	}

}
