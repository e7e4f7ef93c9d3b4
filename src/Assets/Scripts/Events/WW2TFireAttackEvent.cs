/*
 * Resolves one fire attack by a fire group and applies its effects on the firers. The constructor
 * turns the live FireAttack and FireGroup into saveable id lists and aiming data. IsInitialized
 * rebuilds both from those lists when the event was loaded. Display executes the attack as a
 * demolition charge, ordnance or a normal attack. It then runs the finish step for the attack
 * type, which marks units and support weapons as having fired. It also applies malfunctions and
 * loss of inherent firepower, stores new leader-directed fire groups and shows the result. If
 * final protective fire was used, each firing location then takes a morale check. A first fire,
 * and a thrown charge in the movement phase, leave residual firepower where the moving stack
 * ended.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TFireAttackEvent : WW2TEvent
{
	/// <summary>
	/// Filled from previousActor_ in the constructor; the firing side is the one that was acting
	/// when the event was created.
	/// </summary>
	public string actor;
	public string phaseName;
	public FireAttackType fireAttackType;
	public VertexDirection hexVertexDirectionAimedAt;
	public Direction snapShotHexSide;
	public bool isAimedAtHexVertex;
	public bool isAimedAtHexSide;
	public bool isThrowingDCAttackerAttackedAsWell;
	public bool isFireLaneDeclared;
	public List<int> targetLocationIDs;
	public List<int> targetUnitIDs;
	public List<int> fireGroupSWIDs;
	public List<int> fireGroupGunIDs;
	public List<int> fireGroupUnitIDs;
	public List<int> fireGroupLeaderIDs;

	/// <summary>
	/// Protected so the scenario special rule subclass can inspect the resolved attack and its
	/// group after base.Display.
	/// </summary>
	protected FireAttack fireAttack;
	protected FireGroup fireGroup;

	/// <summary>
	/// Set only for first fire and for thrown charges in the movement phase; other attack types
	/// leave it null.
	/// </summary>
	private MovingStack movingStack;
	/// <summary>
	/// Created in Display only for first fire; FinishFirstFire fills it with the firers that used
	/// final protective fire, grouped by location.
	/// </summary>
	private Dictionary<Location, List<Unit>> unitsUsingFPF;

	public WW2TFireAttackEvent()
	{
	}

	public WW2TFireAttackEvent(bool isBlocking_, string previousActor_, FireAttack fireAttack_, FireGroup fireGroup_, string phaseName_)
		: base(isBlocking_, previousActor_)
	{
		actor = previousActor_;
		phaseName = phaseName_;
		fireAttack = fireAttack_;
		isThrowingDCAttackerAttackedAsWell = fireAttack.isThrowingDCAttackerAttackedAsWell;
		isFireLaneDeclared = fireAttack.isFireLaneDeclared;
		fireGroup = fireGroup_;
		targetLocationIDs = new List<int>();
		foreach (KeyValuePair<Location, FireAttackTargetLocation> fireAttackTargetLocation in fireAttack.target.fireAttackTargetLocations)
		{
			targetLocationIDs.Add(fireAttackTargetLocation.Key.id);
		}
		fireAttackType = fireAttack.type;
		// Target unit ids are recorded only for these attack types. First fire and movement-phase
		// thrown charges record aiming data and the moving stack instead, and any other type
		// records neither, so targetUnitIDs stays null.
		if (fireAttackType == FireAttackType.StandardOrWeaponOverrun || fireAttackType == FireAttackType.FinalFire || fireAttackType == FireAttackType.AdvancingFire || fireAttackType == FireAttackType.PlacedDC || (fireAttackType == FireAttackType.ThrownDC && fireGroup.phaseName != Scenario.PHASE_NAME_MOVEMENT))
		{
			targetUnitIDs = new List<int>();
			foreach (Unit attackedUnit in fireAttack.target.attackedUnits)
			{
				targetUnitIDs.Add(attackedUnit.id);
			}
		}
		else if (fireAttackType == FireAttackType.FirstFire || (fireAttackType == FireAttackType.ThrownDC && ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT))
		{
			isAimedAtHexVertex = fireAttack.target.isAimedAtHexVertex;
			hexVertexDirectionAimedAt = fireAttack.target.hexVertexAimedAt;
			isAimedAtHexSide = fireAttack.target.isAimedAtHexSide;
			snapShotHexSide = fireAttack.target.snapShotHexSide;
			movingStack = fireAttack.target.movingStack;
		}
		// These lists are shared with the fire group, not copied.
		fireGroupLeaderIDs = fireGroup.leaderIDs;
		fireGroupUnitIDs = fireGroup.unitIDs;
		fireGroupSWIDs = fireGroup.swIDs;
		fireGroupGunIDs = fireGroup.gunIDs;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		// A non-null attack means the constructor already built everything; only an event rebuilt
		// from XML goes on.
		if (fireAttack != null)
		{
			return;
		}
		bool isValid = true;
		string errors = string.Empty;
		List<Location> locations = new List<Location>();
		foreach (int targetLocationID in targetLocationIDs)
		{
			locations.Add(ww2t.map.GetLocationByID(targetLocationID));
		}
		fireAttack = new FireAttack(ww2t, fireAttackType);
		fireAttack.isThrowingDCAttackerAttackedAsWell = isThrowingDCAttackerAttackedAsWell;
		fireAttack.isFireLaneDeclared = isFireLaneDeclared;
		if (fireAttackType == FireAttackType.StandardOrWeaponOverrun || fireAttackType == FireAttackType.FinalFire || fireAttackType == FireAttackType.AdvancingFire || fireAttackType == FireAttackType.PlacedDC || (fireAttackType == FireAttackType.ThrownDC && phaseName != Scenario.PHASE_NAME_MOVEMENT))
		{
			List<Unit> targetUnits = new List<Unit>();
			foreach (int targetUnitID in targetUnitIDs)
			{
				targetUnits.Add(ww2t.scenario.GetUnitKIAOrNotByID(targetUnitID));
			}
			fireAttack.SetupAttackedUnitsAndLocations(actor, locations, ref isValid, ref errors);
		}
		else if (fireAttackType == FireAttackType.FirstFire || (fireAttackType == FireAttackType.ThrownDC && ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT))
		{
			// The target is the last moving stack at the first target location, so this branch
			// needs at least one saved target location id.
			movingStack = ww2t.scenario.GetLastMovingStackAtLocation(locations[0]);
			fireAttack.SetupAttackedUnitsAndLocations(actor, movingStack, locations, isAimedAtHexVertex, hexVertexDirectionAimedAt, isAimedAtHexSide, snapShotHexSide, ref isValid, ref errors);
		}
		// The group is rebuilt from the saved id lists after the attack is set up, because
		// SetupFromIDs and TestValidity both use the rebuilt attack.
		fireGroup = new FireGroup(ww2t, phaseName);
		fireGroup.unitIDs = fireGroupUnitIDs;
		fireGroup.leaderIDs = fireGroupLeaderIDs;
		fireGroup.swIDs = fireGroupSWIDs;
		fireGroup.gunIDs = fireGroupGunIDs;
		fireGroup.SetupFromIDs(fireAttack);
		fireAttack.TestValidity(ref isValid, ref errors, fireGroup);
	}

	public override void Free()
	{
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display()
	{
		// Demolition charges execute first and then get their own finish step: a placed charge is
		// destroyed, and a thrown one may draw a response attack.
		if (fireAttack.type == FireAttackType.ThrownDC || fireAttack.type == FireAttackType.ThrownDCResponse || fireAttack.type == FireAttackType.PlacedDC)
		{
			fireAttack.ExecuteDC(fireGroup);
			if (fireAttack.type == FireAttackType.PlacedDC)
			{
				FinishPlacedDC();
			}
			else
			{
				FinishThrowDC();
			}
		}
		else if (fireAttack.weaponType == FireAttackWeaponType.Ordnance)
		{
			fireAttack.ExecuteOrdnance(fireGroup);
		}
		else
		{
			fireAttack.Execute(fireGroup);
		}
		// Thrown and placed charges match none of these types, so only the charge finish steps
		// above apply to them.
		if (fireAttackType == FireAttackType.StandardOrWeaponOverrun)
		{
			FinishPrepFire();
		}
		else if (fireAttackType == FireAttackType.FinalFire)
		{
			FinishFinalFire();
		}
		else if (fireAttackType == FireAttackType.AdvancingFire)
		{
			FinishAdvancingFire();
		}
		else if (fireAttackType == FireAttackType.FirstFire)
		{
			// Must exist before FinishFirstFire, which adds to it, and before the morale loop
			// below reads it.
			unitsUsingFPF = new Dictionary<Location, List<Unit>>();
			FinishFirstFire();
		}
		fireAttack.RandomSelectMalfunctionedWeapons();
		foreach (Infantry infantry in fireGroup.infantryLosingInherentFirepower)
		{
			infantry.LoseInherentFirepower();
		}
		// Only groups that are both new and directed by a leader are stored on the scenario.
		if (fireGroup.isDirectedByLeader && fireGroup.isNewFireGroup)
		{
			ww2t.scenario.AddFireGroup(fireGroup);
		}
		fireAttack.ShowEvent(fireGroup, actor);
		// Each location whose firers used final protective fire gets one morale check, and that
		// check reuses the attack's own dice roll.
		if (fireAttack.finalProtectiveFireUsed)
		{
			foreach (KeyValuePair<Location, List<Unit>> fpfUnitsAtLocation in unitsUsingFPF)
			{
				MoraleCheck moraleCheck = new MoraleCheck(fireAttack.diceRoll, fpfUnitsAtLocation.Value, 0);
				ViewEvent viewEvent = new ViewEvent(fpfUnitsAtLocation.Key);
				viewEvent.AddLine();
				viewEvent.AddValue("MC due to Units using FPF", Color.black);
				viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
				viewEvent.AddLine();
				viewEvent.AddValue("Loc #" + fpfUnitsAtLocation.Key.id);
				viewEvent.AddLine();
				viewEvent.AddValue("Units ");
				foreach (Unit fpfUnit in fpfUnitsAtLocation.Value)
				{
					viewEvent.AddValue("#" + fpfUnit.id + " ");
				}
				viewEvent.AddLine();
				viewEvent.AddValue("KIA " + moraleCheck.unitsEliminated, Color.red);
				viewEvent.AddValue("CR " + moraleCheck.unitsReduced, Color.red);
				viewEvent.AddValue("Broken " + moraleCheck.unitsBroken, Color.red);
				viewEvent.AddValue("Pinned " + moraleCheck.unitsPinned, Color.red);
				ww2t.game.vM.Display("ShowEvent", new object[1] { viewEvent });
			}
		}
		hasBeenDisplayed = true;
	}

	private void FinishThrowDC()
	{
		if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT)
		{
			LeaveResidualFirepower();
		}
		// The thrower is attacked in return only when the flag is set and no weapon broke down.
		// The response is a ThrownDCResponse from the same charge against the stack in the
		// charge's location, with a THROWN_DC(3) modifier. It is queued non-blocking ahead of
		// other events. Otherwise the charge is used up and destroyed.
		if (isThrowingDCAttackerAttackedAsWell && fireAttack.breakdownWeapons.Count == 0)
		{
			bool isValid = true;
			string errors = string.Empty;
			FireAttack fireAttack_ = new FireAttack(ww2t, FireAttackType.ThrownDCResponse);
			// A demolition charge group is expected to hold the charge as its first support
			// weapon.
			fireAttack_.SetupAttackedUnitsInDCLocation(actor, movingStack, fireGroup.sws[0].location, ref isValid, ref errors);
			FireGroup fireGroup_ = new FireGroup(ww2t, ww2t.scenario.phaseName);
			fireGroup_.AddSupportWeapon(fireGroup.sws[0], ref isValid, ref errors, fireAttack_);
			fireGroup_.drm.SetModifier(DRModifier.THROWN_DC(3f));
			ww2t.scenario.QueueEventFirst((WW2TFireAttackEvent)ww2t.scenarioPlayer.LoadClassDynamically(typeof(WW2TFireAttackEvent).ToString(), new object[5] { WW2TEvent.NON_BLOCKING, actor, fireAttack_, fireGroup_, ww2t.scenario.phaseName }));
		}
		else
		{
			fireGroup.sws[0].isPossessedByInfantry.UseSupportWeapon(fireGroup.sws[0]);
			fireGroup.sws[0].Destroy();
			foreach (Infantry infantry in fireGroup.infantryLosingInherentFirepower)
			{
				infantry.LoseInherentFirepower();
			}
		}
	}

	private void FinishPlacedDC()
	{
		fireGroup.sws[0].Destroy();
	}

	public void FinishPrepFire()
	{
		foreach (Unit mmc in fireGroup.mmcs)
		{
			mmc.PrepFire();
			mmc.Refresh();
		}
		foreach (Leader leader in fireGroup.leaders)
		{
			leader.PrepFire();
			leader.Refresh();
		}
		foreach (SupportWeapon sw in fireGroup.sws)
		{
			sw.isPossessedByInfantry.UseSupportWeapon(sw);
			fireAttack.CheckForMalfunctionedSupportWeapon(sw);
			// A weapon keeps firing only when the first die is at or below its rate of fire and
			// its owner is not marked for cowering. With a rate of fire of 2, a first die of 2
			// keeps it available, while a 3 marks it as prep fired.
			if (fireAttack.diceRoll.result[0] <= sw.rateOfFire && !fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry))
			{
				vM.Log("Support Weapon #" + sw.id + " retains multiple rate of fire");
				continue;
			}
			sw.hasPrepFired = true;
			sw.Refresh();
		}
	}

	public void FinishFinalFire()
	{
		foreach (Unit mmc in fireGroup.mmcs)
		{
			mmc.FinalFire();
			mmc.Refresh();
		}
		foreach (Leader leader in fireGroup.leaders)
		{
			leader.FinalFire();
			leader.Refresh();
		}
		foreach (SupportWeapon sw in fireGroup.sws)
		{
			sw.isPossessedByInfantry.UseSupportWeapon(sw);
			fireAttack.CheckForMalfunctionedSupportWeapon(sw);
			// Unlike prep fire, a weapon that has already first fired cannot keep its rate of fire
			// in final fire.
			if (fireAttack.diceRoll.result[0] <= sw.rateOfFire && !sw.hasFirstFired && !fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry))
			{
				vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire");
				continue;
			}
			sw.hasFinalFired = true;
			sw.Refresh();
		}
	}

	public void FinishAdvancingFire()
	{
		foreach (Unit mmc in fireGroup.mmcs)
		{
			mmc.AdvancingFire();
			mmc.Refresh();
		}
		foreach (Leader leader in fireGroup.leaders)
		{
			leader.AdvancingFire();
			leader.Refresh();
		}
		foreach (SupportWeapon sw in fireGroup.sws)
		{
			sw.isPossessedByInfantry.UseSupportWeapon(sw);
			fireAttack.CheckForMalfunctionedSupportWeapon(sw);
			// Cowering always marks the weapon. Otherwise only a bounding-fire weapon whose first
			// die is at or below its rate of fire stays available. Advancing fire records the mark
			// in the same hasPrepFired flag.
			if (fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry))
			{
				sw.hasPrepFired = true;
				sw.Refresh();
			}
			else if (sw.isBoundingFire && fireAttack.diceRoll.result[0] <= sw.rateOfFire)
			{
				vM.Log("Support Weapon #" + sw.id + " retains multiple rate of fire");
			}
			else
			{
				sw.hasPrepFired = true;
				sw.Refresh();
			}
		}
	}

	public void FinishFirstFire()
	{
		foreach (Unit unit in fireGroup.mmcs)
		{
			// Entries in the mmcs list that are not MMC are skipped entirely, including the moving
			// stack's record of who fired.
			if (!unit.Is(typeof(MMC)))
			{
				continue;
			}
			MMC mmc = (MMC)unit;
			movingStack.FiredUponBy(unit);
			// A unit that has first fired but not final fired makes subsequent first fire and
			// becomes final fired. A unit that has already final fired uses final protective fire
			// and is recorded for the morale check. Any other unit simply first fires. Cowering
			// marks it final fired in every case.
			if (mmc.hasFirstFired && !mmc.hasFinalFired)
			{
				fireAttack.subsequentFirstFireUsed = true;
				mmc.FinalFire();
			}
			else if (mmc.hasFinalFired)
			{
				fireAttack.finalProtectiveFireUsed = true;
				if (!unitsUsingFPF.ContainsKey(mmc.location))
				{
					unitsUsingFPF.Add(mmc.location, new List<Unit>());
				}
				unitsUsingFPF[mmc.location].Add(mmc);
			}
			else
			{
				mmc.FirstFire();
			}
			if (fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(mmc))
			{
				mmc.FinalFire();
			}
			mmc.Refresh();
		}
		foreach (Leader leader in fireGroup.leaders)
		{
			leader.FirstFire();
			// Leaders join the final protective fire list only when an MMC above has already set
			// the flag, so the MMC loop must run first.
			if (fireAttack.finalProtectiveFireUsed)
			{
				if (!unitsUsingFPF.ContainsKey(leader.location))
				{
					unitsUsingFPF.Add(leader.location, new List<Unit>());
				}
				unitsUsingFPF[leader.location].Add(leader);
			}
			leader.Refresh();
		}
		// The stack is synced with the attack's resulting units before the support weapons are
		// handled.
		movingStack.SyncUnits(fireAttack.resolution.resultingUnits);
		foreach (SupportWeapon sw in fireGroup.sws)
		{
			sw.isPossessedByInfantry.UseSupportWeapon(sw);
			movingStack.FiredUponBy(sw);
			bool isCowering = fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(sw.isPossessedByInfantry);
			bool hasMalfunctioned = fireAttack.CheckForMalfunctionedSupportWeapon(sw);
			// A weapon that has already first fired becomes final fired. An unfired weapon becomes
			// first and final fired if its owner cowers or it malfunctions. If it declared a fire
			// lane, it becomes first fired and leaves fire-lane residual firepower. Otherwise a
			// first die above its rate of fire makes it first fired, and a die at or below keeps
			// it available.
			if (sw.hasFirstFired)
			{
				sw.hasFinalFired = true;
			}
			else if (!sw.hasFinalFired)
			{
				if (isCowering || hasMalfunctioned)
				{
					sw.hasFirstFired = true;
					sw.hasFinalFired = true;
				}
				else if (sw.hasDeclaredFireLane)
				{
					sw.hasFirstFired = true;
					// After a bypass move, the fire lane residual goes in the hex's location
					// rather than the stack's last location.
					Location location = (movingStack.HasBypassedDuringLastMove() ? movingStack.GetLastLocation().hex.GetLocation() : movingStack.GetLastLocation());
					FireLaneResidualFirepower.Create(ww2t, sw, location);
				}
				else if (fireAttack.diceRoll.result[0] > sw.rateOfFire)
				{
					sw.hasFirstFired = true;
				}
				else
				{
					vM.Log("Support Weapon # " + sw.id + " retains multiple rate of fire");
				}
			}
			sw.Refresh();
		}
		LeaveResidualFirepower();
	}

	private void LeaveResidualFirepower()
	{
		// No residual firepower is left when the group's LOS is LOS_NONE or LOS_NOBODY.
		if (fireGroup.hasLOS != FireGroup.LOS_NONE && fireGroup.hasLOS != FireGroup.LOS_NOBODY)
		{
			Location location = movingStack.GetLastLocation();
			Location location2 = null;
			if (movingStack.HasBypassedDuringLastMove())
			{
				location2 = location.hex.GetLocation();
			}
			foreach (KeyValuePair<Location, FireAttackTargetLocation> fireAttackTargetLocation in fireAttack.target.fireAttackTargetLocations)
			{
				// After a bypass move, residual for a target in the stack's hex is placed in the
				// hex's location. Targets in other hexes keep their own location.
				if (movingStack.HasBypassedDuringLastMove())
				{
					if (fireAttackTargetLocation.Key.hex == location2.hex)
					{
						fireAttack.LeaveResidualFirepower(location2, fireAttackTargetLocation.Value, fireGroup);
					}
					else
					{
						fireAttack.LeaveResidualFirepower(fireAttackTargetLocation.Key, fireAttackTargetLocation.Value, fireGroup);
					}
				}
				else
				{
					fireAttack.LeaveResidualFirepower(fireAttackTargetLocation.Key, fireAttackTargetLocation.Value, fireGroup);
				}
			}
		}
	}
}
