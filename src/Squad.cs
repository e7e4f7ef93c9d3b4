/*
 * A three-size infantry counter that is built either from a capability record or as a copy of a
 * squad or of two half squads. The copy constructors only remember their sources. IsInitialized
 * later takes over path history, optionally the support weapons, and reported events, then forgets
 * the sources. CasualtyReduction, Deploy and ReplaceUnit build new half squads or a squad through
 * these copy constructors, add them to the scenario, and then deselect and remove this counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class Squad : MMC
{
	/// <summary>
	/// Sources for a copy. They are set only by the copy constructors and cleared once
	/// IsInitialized has copied from them.
	/// </summary>
	private MMC copiedFromMMC1;
	private MMC copiedFromMMC2;
	private bool copyWithSupportWeapons;

	public Squad()
	{}

	public Squad(string nationality_, string owner_, MMCCapability cap, int locationID_, SetupCondition setupCondition_ = null)
	{
		nationality = nationality_;
		// A null setup condition is replaced by SetupCondition.DEFAULT().
		setupCondition = setupCondition_ == null ? SetupCondition.DEFAULT() : setupCondition_;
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
	/// Only records the source here. Path history, weapons and events are taken over later in
	/// IsInitialized.
	/// </summary>
	public Squad(Squad squad, MMCCapability cap, bool copyWithSupportWeapons_)
	{
		copiedFromMMC1 = squad;
		copyWithSupportWeapons = copyWithSupportWeapons_;
		CopyProperties(squad, cap);
	}

	/// <summary>
	/// Properties and capability come from the first half squad only. The second one contributes
	/// only its weapons, its reported events and its lastReportedEventID.
	/// </summary>
	public Squad(HalfSquad halfSquad1, HalfSquad halfSquad2, MMCCapability cap, bool copyWithSupportWeapons_)
	{
		copiedFromMMC1 = halfSquad1;
		copiedFromMMC2 = halfSquad2;
		copyWithSupportWeapons = copyWithSupportWeapons_;
		CopyProperties(halfSquad1, cap);
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		// The null check makes the copy run once. The sources are cleared at the end, so later
		// calls only run the base initialization.
		if(copiedFromMMC1 != null)
		{
			// Path history is copied from the first source only, as new lists.
			terrainsPassed = new List<int>(copiedFromMMC1.terrainsPassed);
			locationsPassed = new List<int>(copiedFromMMC1.locationsPassed);
			differentLocationsPassed = new List<int>(copiedFromMMC1.differentLocationsPassed);

			if(copyWithSupportWeapons)
			{
				// Iterates over a snapshot array, so the loop does not depend on the source's
				// weapon list staying unchanged while weapons move.
				foreach(Weapon weapon in copiedFromMMC1.weapons.ToArray())
				{
					weapon.TransferFromInfantryToInfantry(this);
				}
				if(copiedFromMMC2 != null)
				{
					foreach(Weapon weapon in copiedFromMMC2.weapons.ToArray())
					{
						weapon.TransferFromInfantryToInfantry(this);
					}
				}
			}

			reportedEvents.AddRange(copiedFromMMC1.reportedEvents);
			if(copiedFromMMC2 != null)
			{
				reportedEvents.AddRange(copiedFromMMC2.reportedEvents);
				// With two sources, the lower of their last reported event IDs is kept.
				lastReportedEventID = Mathf.Min(copiedFromMMC1.lastReportedEventID, copiedFromMMC2.lastReportedEventID);
			}
			else
			{
				lastReportedEventID = copiedFromMMC1.lastReportedEventID;
			}

			copiedFromMMC1 = null;
			copiedFromMMC2 = null;
		}
	}

	public override int GetSorting()
	{
		if(IsConcealed())
		{
			// Concealed squads sort 2000 below the base value.
			return base.GetSorting() - 2000;
		}
		return base.GetSorting();
	}

	public override int GetSizeNumber()
	{
		return 3;
	}

	public override float GetIPC()
	{
		return 3f;
	}

	// casualty reduction

	public override Unit CasualtyReduction(bool fromCasualtyMC)
	{
		// fromCasualtyMC is not read. The squad is split into two half squads using its nation's
		// half squad capability. The one without support weapons is killed, and the one with them
		// survives and is returned. Both are added to the scenario before the kill and before this
		// squad is deselected and removed.
		Report(ReportEvent.CR_SQUAD_ID);
		Unconceal();
		MMCCapability halfSquadCap = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(HalfSquad).ToString(), variant);
		HalfSquad killedHalfSquad = new HalfSquad(this, halfSquadCap, HalfSquad.COPY_WITHOUT_SUPPORT_WEAPONS);
		HalfSquad survivingHalfSquad = new HalfSquad(this, halfSquadCap, HalfSquad.COPY_WITH_SUPPORT_WEAPONS);
		ww2t.scenario.AddCounter(killedHalfSquad);
		ww2t.scenario.AddCounter(survivingHalfSquad);
		killedHalfSquad.KillInAction();
		ww2t.selection.DeselectCounterOnRemove(this);
		ww2t.scenario.RemoveCounter(this);
		return survivingHalfSquad;
	}

	/// <summary>
	/// The first half squad in the returned list carries the support weapons; the second has none.
	/// </summary>
	public List<HalfSquad> Deploy()
	{
		List<HalfSquad> halfSquads = new List<HalfSquad>();
		MMCCapability halfSquadCap = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(HalfSquad).ToString(), variant);
		HalfSquad halfSquadWithWeapons = new HalfSquad(this, halfSquadCap, HalfSquad.COPY_WITH_SUPPORT_WEAPONS);
		HalfSquad halfSquadWithoutWeapons = new HalfSquad(this, halfSquadCap, HalfSquad.COPY_WITHOUT_SUPPORT_WEAPONS);
		ww2t.scenario.AddCounter(halfSquadWithWeapons);
		ww2t.scenario.AddCounter(halfSquadWithoutWeapons);
		halfSquads.Add(halfSquadWithWeapons);
		halfSquads.Add(halfSquadWithoutWeapons);
		ww2t.selection.DeselectCounterOnRemove(this);
		ww2t.scenario.RemoveCounter(this);
		return halfSquads;
	}

	/// <summary>
	/// The replacement class decides the outcome. NA keeps this squad as the only entry. ELR5 swaps
	/// it for two half squads, with the unarmed one first. Any other class swaps it for a squad of
	/// that class and replacement variant that keeps the support weapons. Unit.MoraleCheck treats
	/// every entry other than this as an ELR replacement.
	/// </summary>
	public override List<Unit> ReplaceUnit()
	{
		List<Unit> units = new List<Unit>();
		Report(ReportEvent.REPLACEMENT_UNIT_ID);
		string replacementClazz = ww2t.nationalCapabilitiesChart.GetMMCReplacementClazz(nationality, clazz, typeof(Squad).ToString(), variant);
		if(replacementClazz == MMCCapability.REPLACEMENT_CLAZZ_NA)
		{
			units.Add(this);
		}
		else if(replacementClazz == MMCCapability.REPLACEMENT_CLAZZ_ELR5)
		{
			MMCCapability halfSquadCap = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(HalfSquad).ToString(), variant);
			HalfSquad halfSquadWithoutWeapons = new HalfSquad(this, halfSquadCap, HalfSquad.COPY_WITHOUT_SUPPORT_WEAPONS);
			HalfSquad halfSquadWithWeapons = new HalfSquad(this, halfSquadCap, HalfSquad.COPY_WITH_SUPPORT_WEAPONS);
			ww2t.scenario.AddCounter(halfSquadWithoutWeapons);
			ww2t.scenario.AddCounter(halfSquadWithWeapons);
			units.Add(halfSquadWithoutWeapons);
			units.Add(halfSquadWithWeapons);
			ww2t.selection.DeselectCounterOnRemove(this);
			ww2t.scenario.RemoveCounter(this);
		}
		else
		{
			string replacementVariant = ww2t.nationalCapabilitiesChart.GetMMCReplacementVariant(nationality, clazz, typeof(Squad).ToString(), variant);
			MMCCapability replacementCap = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, replacementClazz, typeof(Squad).ToString(), replacementVariant);
			// HalfSquad.COPY_WITH_SUPPORT_WEAPONS is passed here as the Squad copy flag.
			Squad replacementSquad = new Squad(this, replacementCap, HalfSquad.COPY_WITH_SUPPORT_WEAPONS);
			ww2t.scenario.AddCounter(replacementSquad);
			units.Add(replacementSquad);
			ww2t.selection.DeselectCounterOnRemove(this);
			ww2t.scenario.RemoveCounter(this);
		}
		return units;
	}
}
