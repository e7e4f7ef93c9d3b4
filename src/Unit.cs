/*
 * Base class for game units. It holds serialized movement, fire, concealment, morale,
 * terrain-benefit and labor state, plus the rules that change that state. ResetMovement clears
 * per-phase state. Move records path history and calls SetLocation, which drops wall advantage and
 * labor on leaving a location and may claim wall advantage on arrival. MoraleCheck and
 * PinTaskCheck compare a roll with morale and apply pin, break, casualty reduction or ELR
 * replacement through the virtual CasualtyReduction and ReplaceUnit, which subclasses such as
 * Squad override. Crest sides are saved as direction ints and rebuilt as HexSide objects in
 * IsInitialized, and most state changes are logged through Report.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[XmlInclude(typeof(Infantry))]
[XmlInclude(typeof(Dummy))]
public class Unit : PlayerCounter
{
    // serializables
	public float mf;
	public float mfSpent;
	public float mfRoadBonus;
	public float mfRoadBonusSpent;
	public bool hasMoveEnded;
	public bool hasAdvanced;
	public bool hasPrepFired;
	public bool hasFirstFired;
	public bool hasFinalFired;
	public bool hasMoved;
	public bool hasPushedGun;
	public bool hasLowCrawled;
	public bool isAssaulting;
	public bool isPinned;
	public bool isExhausted;
	public bool wasExhausted;
	public bool isBoundingFire;
	public bool isKIA; // units that are removed from the game
	public bool mustRout;
	public bool canRout;
	public bool canReveal;
	public bool mustCC;
	public bool isInMelee;
	public bool isWithdrawingFromMelee;
	public int withdrawToLocation;
	public bool hasFired;
	// concealment
	public bool isConcealed;
	public bool isConcealedDuringSetup;
	public bool isHidden;
	public bool isHiddenDuringSetup;
	// morale
	public int morale;
	public int brokenMorale;
	public bool canSelfRally;
	public bool isDesperationMorale;
	public bool isBroken;
	// target
	public bool hasWA; // enjoying wall advantage status
	public bool isEntrenched; // so called foxholed units
	public bool hasCrestStatus;
    /// <summary>
    /// Serializable mirror of crestHexSides. GoIntoCrestPosition and GiveUpCrestPosition keep the
    /// two lists in step.
    /// </summary>
    public List<int> crestHexSideDirections;		// crest positions
	public bool hasDeclaredCrestMove;
	/// <summary>
	/// Serialized direction of the declared crest side. declaredCrestMoveHexSide holds the HexSide
	/// object itself, but only for this session.
	/// </summary>
	public int declaredCrestMoveHexSideDirection;
	public bool hasDeclaredEntrenchMove;
	public bool isTemporarilyImmobilized;
	// labor
	public int laborManhandling;
	public int laborEntrenchment;
	public int laborClearance;
	// path history
	public List<int> locationsPassed;
	public List<int> differentLocationsPassed;
	public List<int> terrainsPassed;

    /// <summary>
    /// Not serialized: working values used while a move is being costed.
    /// </summary>
    [XmlIgnore]
	public float mfRoadBonusWouldBe;
	[XmlIgnore]
	public float mfCostWouldBe;
	[XmlIgnore]
	public List<HexSide> crestHexSides;
	[XmlIgnore]
	public HexSide declaredCrestMoveHexSide;

	public Unit()
	{}

	/// <summary>
	/// Rebuilds crestHexSides from the saved directions using hex, so base initialization must have
	/// run first. Null lists are replaced by empty ones, so a unit without saved crest data ends
	/// with both lists empty.
	/// </summary>
	public override void IsInitialized () 
	{
		base.IsInitialized ();
		if(crestHexSides == null)
		{
			crestHexSides = new List<HexSide>();
		}
		if(crestHexSideDirections == null)
		{
			crestHexSideDirections = new List<int>();
		}
		foreach(int dir in crestHexSideDirections)
		{
			crestHexSides.Add(hex.GetHexSideByDirection((Direction)dir));
		}
	}

	// move actions

	public virtual void ResetMovement()
	{
		hasMoveEnded = false;
		hasAdvanced = false;
		isAssaulting = false;
		hasLowCrawled = false;
		mfSpent = 0;
		mfRoadBonusSpent = 0;
		terrainsPassed = new List<int>();
		locationsPassed = new List<int>();
		differentLocationsPassed = new List<int>();
		MovementPhase.GrantUnitMF(this);
	}
		
	/// <summary>
	/// Unlike Rout and LowCrawl, this adds to mfSpent but leaves mf unchanged. Path history is
	/// recorded before SetLocation, so location is still the departure point.
	/// </summary>
	public virtual void Move(float mfCost, Location targetLocation)
	{
		mfSpent += mfCost;

		LocationDirection direction = location.GetLocationDirectionTo(targetLocation);
		if(direction == LocationDirection.Same || direction == LocationDirection.Up || direction == LocationDirection.Down)
		{
			// Steps within the hex, or up and down, record the current location's terrain; other
			// steps record the terrain of the hex side crossed.
			terrainsPassed.Add(location.terrainID);
		}
		else
		{
			HexSide hexSide = hex.GetHexSideByDirection((Direction)direction);
			terrainsPassed.Add(hexSide.terrainID);
		}

		// This add must come before the check, which reads locationsPassed[0]. Example: moving
		// from 10 to 11 and back to 10 gives locationsPassed [10, 11] and differentLocationsPassed
		// [11], because 10 is the start.
		locationsPassed.Add(location.id);
		if(!differentLocationsPassed.Contains(targetLocation.id) && targetLocation.id != locationsPassed[0])
		{
			differentLocationsPassed.Add(targetLocation.id);
		}

		hasMoved = true;
		// A hidden unit that moves becomes concealed rather than fully revealed.
		UnhideDueToAction();
		SetLocation(targetLocation);
	}

	public virtual void PushGun(float mfCost, Location targetLocation)
	{
		Move(mfCost, targetLocation);
	}

    /// <summary>
    /// Rout and LowCrawl subtract the cost from mf and record no path history.
    /// </summary>
    public virtual void Rout(float mfCost, Location targetLocation)
    {
        mf -= mfCost;
        mfSpent += mfCost;
        SetLocation(targetLocation);
    }

    public virtual void LowCrawl(float mfCost, Location targetLocation)
	{
		mf -= mfCost;
		mfSpent += mfCost;
		hasLowCrawled = true;
		SetLocation(targetLocation);
	}

	public virtual void EndMove()
	{
		mf = 0;
		hasMoveEnded = true;
	}

	public override void SetLocation (Location targetLocation)
	{
		// A null location means first placement. That placement skips the wall-advantage loss, the
		// labor reset and the wall-advantage claim below.
		bool init = (location == null);
		if(!init && targetLocation != location)
		{
			if(hasWA)
			{
				GiveUpWallAdvantage();
			}

			// laboring
			laborClearance = 0;
			laborEntrenchment = 0;
			laborManhandling = 0;
		}
		base.SetLocation(targetLocation);
		ww2t.scenario.UpdateLOSUnit(this);
		string reason = string.Empty;
		// Runs after base.SetLocation, so the eligibility check and GetTEM apply to the new
		// location. A claim also needs TEM below 1. The reason text is not used.
		if(!init && ClaimWARule.IsUnitEligibleForWallAdvantage(ww2t, owner, this, ref reason) && location.GetTEM() < 1)
		{
			GetWallAdvantage();
		}
	}

	// labor

	public int GetLaborStatus()
	{
		return laborClearance + laborEntrenchment + laborManhandling;
	}

	/// <summary>
	/// Counts every Move step, including Same, Up and Down steps that cross no hex side.
	/// </summary>
	public int HexSidesPassed()
	{
		return terrainsPassed.Count;
	}

	public int HexSidesPassedOnRoadOrOffboard()
	{
		int num = 0;

		for(int i = 0; i < terrainsPassed.Count; i++)
		{
			// Counts steps whose recorded terrain is Road or Offboard.
			if(ww2t.map.terrainByID[terrainsPassed[i]].Is(typeof(Road)) || ww2t.map.terrainByID[terrainsPassed[i]].Is(typeof(Offboard)))
			{
				num++;
			}
		}

		return num;
	}

	// infantry status

	public virtual bool IsInGoodOrder()
	{
		bool ok = true;
		if(isInMelee || isBroken)
		{
			ok = false;
		}
		return ok;
	}

	// concealment checks

	public virtual bool IsConcealed()
	{
		// Also true for units concealed during setup and for hidden units. Squad sorting depends
		// on this result.
		return isConcealed || isConcealedDuringSetup || isHidden;
	}

	public bool IsHidden()
	{
		return isHidden || isHiddenDuringSetup;
	}

    public virtual void Pin()
    {
        // A broken unit is never pinned; it only gets the NOT_PINNED report.
        if (isBroken) { Report(ReportEvent.NOT_PINNED_ID       );}
        else          { Report(ReportEvent.PINNED_ID           ); isPinned = true; }
    }

    public void Exhaust()
	{
		isExhausted = true;
		isAssaulting = false;
	}

	public void TI()
	{
		isTemporarilyImmobilized = true;
	}

	public bool IsKnownEnemy()
	{
		return !IsConcealed();
	}

	/// <summary>
	/// Concealment alone makes the unit unknown; otherwise the scenario must report LOS from this
	/// unit to toUnit.
	/// </summary>
	public virtual bool IsKnownEnemy(Unit toUnit)
	{
		bool known = true;
		if(IsConcealed())
		{
			known = false;
		}
		else if(!ww2t.scenario.HasUnitLOSToUnit(this, toUnit))
		{   // delegate the problem to los scenario
			known = false;
		}
		return known;
	}

	// concealed or hidden

	public void Conceal()
	{
		isConcealed = true;
		Report(ReportEvent.GAINS_CONCEALMENT_ID);
	}

	public virtual void Unconceal()
	{
		// Acts only if the unit is concealed or hidden. isConcealedDuringSetup is left unchanged.
		if(isConcealed || isHidden)
		{
			Unhide();
			Report(ReportEvent.UNCONCEALED_ID);
			isConcealed = false;
		}
	}

	public override void HideDuringSetup()
	{
		isHiddenDuringSetup = true;
	}

	public override void UnHideDuringSetup()
	{
		isHiddenDuringSetup = false;
	}

	// hidden

	public void Hide()
	{
		isHidden = true;
		Report(ReportEvent.HIDDEN_ID);
	}

	public void Unhide()
	{
		if(isHidden)
		{
			isHidden = false;
			Report(ReportEvent.UNHIDDEN_ID);
		}
	}

    public void UnhideDueToAction()
    {
        if (isHidden)
        {
            isHidden = false;
            Report(ReportEvent.UNHIDDEN_ID);
            Conceal();
        }
    }

    // power related methods

    public virtual int GetSizeNumber()
	{
		return 3;
	}

	public virtual float GetMFWithWouldBeBonuses()
	{
		return mf + mfRoadBonusWouldBe;
	}

	// effect system

	public PinTaskCheckResult PinTaskCheck(int number)
	{
		DiceRoll roll = ww2t.dice.Roll(2, 1, 6);
		PinTaskCheckResult pinTaskCheckResult = new PinTaskCheckResult(ww2t, this, roll, number);
		Report(ReportEvent.PTC_ID, pinTaskCheckResult.originalDR, pinTaskCheckResult.finalDR);

		if(pinTaskCheckResult.finalDR > GetMorale())
		{
			Pin();
			if(!isBroken)
			{
				pinTaskCheckResult.result = PinTaskCheckResult.PINNED;
			}
		}
		else
		{
			Report(ReportEvent.PTC_PASSED_ID);
			pinTaskCheckResult.result = PinTaskCheckResult.PASSED;
		}
		WW2TSniperEvent.Probe(ww2t, owner, roll.sum, location);
		Refresh();
		return pinTaskCheckResult;
	}

	/// <summary>
	/// Any owner other than SCENARIO_ATTACKER gets the defender's ELR.
	/// </summary>
	public int GetELR()
	{
		if(owner == Scenario.SCENARIO_ATTACKER)
		{
			return ww2t.scenario.elrAttacker;
		}
		else
		{
			return ww2t.scenario.elrDefender;
		}
	}

	public virtual List<Unit> ReplaceUnit()
	{
		List<Unit> units = new List<Unit>();
		units.Add(this);
		return units;
	}

	/// <summary>
	/// Delegates to the DiceRoll overload, then probes for a sniper with the raw sum.
	/// </summary>
	public MoraleCheckResult MoraleCheck(int number)
	{
		DiceRoll roll = ww2t.dice.Roll(2, 1, 6);
		MoraleCheckResult result = MoraleCheck(roll, number);
		WW2TSniperEvent.Probe(ww2t, owner, roll.sum, location);
		return result;
	}

	public MoraleCheckResult MoraleCheck(DiceRoll diceRoll, int number)
	{
		MoraleCheckResult moraleCheckResult = new MoraleCheckResult(ww2t, this, diceRoll, number);
		Report(ReportEvent.MC_ID, number, moraleCheckResult.originalDR, moraleCheckResult.finalDR);

		// A raw 12 means casualty reduction whatever the morale. The unit returned by
		// CasualtyReduction breaks. A null return, as in the base Unit, leaves the result at CR.
		if(diceRoll.sum == 12)
		{   // casualty mc
			Report(ReportEvent.CASUALTY_MC_ID);
			moraleCheckResult.result = MoraleCheckResult.CR;
			Unit crUnit = CasualtyReduction(true);
			if(crUnit != null)
			{
				crUnit.Break();
				moraleCheckResult.result = MoraleCheckResult.CR_BROKEN;
				moraleCheckResult.AddResultingUnit(crUnit);
				// Compares the raw sum with this unit's morale plus ELR. Example: morale 7 and ELR
				// 3 give 10, so 12 also replaces the surviving unit. Entries other than that unit
				// are reported as ELR results.
				if(diceRoll.sum > GetMorale() + GetELR())
				{   // apply elr clause in cr in case of failure of mc due to elr
					List<Unit> elrUnits = crUnit.ReplaceUnit();
					foreach(Unit elrUnit in elrUnits)
					{
						if(elrUnit != crUnit)
						{
							moraleCheckResult.result = MoraleCheckResult.CR_BROKEN_ELR;
							moraleCheckResult.AddResultingUnit(elrUnit);
						}
					}				
				}
			}
		}
		else if(isBroken)
		{
			// A broken unit is judged against brokenMorale. Failing leads to casualty reduction,
			// and the survivor gets desperation morale. An exact match calls Pin, which only
			// reports for a broken unit, but the result is still PINNED.
			if(moraleCheckResult.finalDR > brokenMorale)
			{
				Report(ReportEvent.BROKEN_FAILED_MC_ID);
				Unit crUnit = CasualtyReduction(true);
				moraleCheckResult.result = MoraleCheckResult.CR;
				if(crUnit != null)
				{
					moraleCheckResult.result = MoraleCheckResult.CR_BROKEN;
					crUnit.isDesperationMorale = true;
					crUnit.Refresh();
					moraleCheckResult.AddResultingUnit(crUnit);
				}
			}
			else if(moraleCheckResult.finalDR == brokenMorale)
			{
				//pin
				Pin();
				moraleCheckResult.result = MoraleCheckResult.PINNED;
			}
			else
			{
				moraleCheckResult.result = MoraleCheckResult.PASSED;
				Report(ReportEvent.MC_PASSED_ID);
			}
		} // broken
		else if(moraleCheckResult.finalDR > GetMorale())
		{
			// ELR uses the raw sum rather than finalDR. Example: morale 7 and ELR 2 with raw 10
			// exceed 9, so the unit is replaced and every resulting unit breaks; with raw 9 the
			// unit only breaks.
			if(diceRoll.sum > GetMorale() + GetELR())
			{
				List<Unit> units = ReplaceUnit();
				moraleCheckResult.result = MoraleCheckResult.BROKEN;
				foreach(Unit u in units)
				{
					u.Break();
					if(u != this)
					{
						moraleCheckResult.result = MoraleCheckResult.BROKEN_ELR;
						moraleCheckResult.AddResultingUnit(u);
					}
				}
			}
			else
			{
				Break();
				moraleCheckResult.result = MoraleCheckResult.BROKEN;
			}
		} // failure of non-broken unit
		else if(moraleCheckResult.finalDR == GetMorale())
		{
			Pin();
			moraleCheckResult.result = MoraleCheckResult.PINNED;
		}
		else // success of non-broken unit
		{
			moraleCheckResult.result = MoraleCheckResult.PASSED;
			Report(ReportEvent.MC_PASSED_ID);
		}
		Refresh();
		return moraleCheckResult;
	}

	/// <summary>
	/// Breaking clears pin, exhaustion, assault and bounding fire, and sets desperation morale. It
	/// also removes concealment and hiding.
	/// </summary>
	public virtual void Break()
	{
		Report(ReportEvent.BROKEN_ID);
		isBroken = true;
		isDesperationMorale = true;
		isPinned = false;
		isExhausted = false;
		isAssaulting = false;
		isBoundingFire = false;
		Unconceal(); // loss of concealment
		Refresh();
	}

	public void DM()
	{
		Report(ReportEvent.DM_ID);
		isDesperationMorale = true;
		Refresh();
	}

	public virtual void Rally()
	{
		Report(ReportEvent.RALLIED_ID);
		isBroken = false;
		isDesperationMorale = false;
		Refresh();
	}

	public virtual int GetMorale()
	{
		return morale;
	}

	// actions

	public virtual void KillInAction()
	{
		// The isKIA guard makes repeat calls do nothing. The log line adds fp-range-morale for an
		// MMC, or morale-leadership DRM for a Leader.
		if(!isKIA)
		{
			isKIA = true;
			Report(ReportEvent.KIA_ID);
			ww2t.scenario.AddUnitToKIA(this);
			ww2t.selection.DeselectCounterOnRemove(this);
			ww2t.scenario.RemoveCounter(this);

			string firepower = string.Empty;
			if(Is(typeof(MMC)))
			{
				MMC mmc = (MMC)this;
				firepower = " " + mmc.fp + "-" + mmc.range + "-" + mmc.morale;
			}
			else if (Is(typeof(Leader)))
			{
				Leader leader = (Leader)this;
				firepower = " " + leader.morale + "-" + leader.GetLeadershipDRM();
			}

			vM.Log("Unit #" +id + "(" + this.GetType().ToString() + firepower + ") killed in action");
		}
	}

	public virtual void KillInActionAndDestroyAnySW()
	{
		KillInAction();
	}

	public virtual void RemoveFromPlayDueToOffboardMove()
	{
		// Guarded by isRemoved and logged the same way as KillInAction, but the unit goes through
		// RemoveCounterDueToOffboardMove and is not added to the KIA list.
		if(!isRemoved)
		{
			ww2t.selection.DeselectCounterOnRemove(this);
			ww2t.scenario.RemoveCounterDueToOffboardMove(this);

			string firepower = string.Empty;
			if(Is(typeof(MMC)))
			{
				MMC mmc = (MMC)this;
				firepower = " " + mmc.fp + "-" + mmc.range + "-" + mmc.morale;
			}
			else if (Is(typeof(Leader)))
			{
				Leader leader = (Leader)this;
				firepower = " " + leader.morale + "-" + leader.GetLeadershipDRM();
			}
			vM.Log("Unit #" + id + "(" + this.GetType().ToString() + firepower + ") moved Offboard and removed from play");
		}
	}

	/// <summary>
	/// Prep fire is the only fire action here that clears exhaustion. AdvancingFire sets the same
	/// hasPrepFired flag.
	/// </summary>
	public void PrepFire()
	{
		hasPrepFired = true;
		hasFired = true;
		isExhausted = false;
	}

	public void AdvancingFire()
	{
		hasPrepFired = true;
		hasFired = true;
	}

	public void FinalFire()
	{
		hasFinalFired = true;
		hasFired = true;
	}

	public void FirstFire()
	{
		hasFirstFired = true;
		hasFired = true;
	}

	// entrenchment & targeting
	public void Entrench()
	{
		isEntrenched = true;
		hasDeclaredEntrenchMove = false;
		Report(ReportEvent.BECOME_ENTRENCHED_ID);
    }

	public void UnEntrench()
	{
		isEntrenched = false;
		Report(ReportEvent.LOSES_ENTRENCHED_ID);
    }

	public void DeclareEntrenchmentMove()
	{
		hasDeclaredEntrenchMove = true;
	}

	public void UndeclareEntrenchmentMove()
	{
		hasDeclaredEntrenchMove = false;
	}

	public bool IsInPlay()
	{
		return !isKIA && !isRemoved;
	}

	// casualty reduction

	public virtual Unit CasualtyReduction(bool fromCasualtyMC)
	{
		return null;
	}

	/// <summary>
	/// Keeps only units that are neither KIA nor removed, in their original order.
	/// </summary>
	public static List<Unit> CleanUnits(List<Unit> units)
	{
		// cr may have been performed and units may not be in play anymore
		List<Unit> cleanedUnits = new List<Unit>();
		foreach(Unit u in units)
		{
			if(u.IsInPlay())
			{
				cleanedUnits.Add(u);
			}
		}
		return cleanedUnits;
	}

	public virtual bool IsArmed()
	{
		return false;
	}

	// ai related method
	public bool IsADJACENTToKnownArmedEnemy()
	{
		// True at the first onboard, unconcealed, unbroken unit of the other side in any adjacent
		// location. Both loops stop at that point.
		bool adjacent = false;
		List<Location> locations = location.GetADJACENTLocations();
		foreach(Location l in locations)
		{
			List<Unit> units = l.GetUnits(ww2t.scenario.GetOtherSide(owner));
			foreach(Unit u in units)
			{
				if((u.IsOnboard()) && u.IsKnownEnemy() && !u.isBroken)
				{
					adjacent = true;
					break;
				}
			}
			if(adjacent)
			{
				break;
			}
		}
		return adjacent;
	}

	/// <summary>
	/// Looks at every unconcealed Infantry unit in the scenario's LOS list. Its range is the MMC
	/// range or, if larger, the best functioning support weapon range. The result is true at the
	/// first such unit with a range above 0.
	/// </summary>
	public bool IsInLOSAndNormalRangeOfKnownEnemy()
	{
		bool found = false;
		List<LOSUnit> units = ww2t.scenario.GetListOfUnitsInLOSOf(this);
		foreach(LOSUnit u in units)
		{
			if(u.unit.IsKnownEnemy() && u.unit.Is(typeof(Infantry)))
			{
				Infantry friendUnit = (Infantry)u.unit;
				float rangeUnit = 0;
				if(friendUnit.Is(typeof(MMC)))
				{
					MMC mmc = (MMC)friendUnit;
					rangeUnit = mmc.range;
				}
				foreach(SupportWeapon sw in friendUnit.GetFunctioningSupportWeapons())
				{
					if(sw.GetRange() > rangeUnit)
					{
						rangeUnit = sw.GetRange();
					}
				}
				if(rangeUnit > 0)
				{
					found = true;
					break;
				}
			}
		}
		return found;
	}

	/// <summary>
	/// Units that are not Infantry always report false.
	/// </summary>
	public virtual bool HasUsedWeapon()
	{
		bool usedWeapon = false;
		if(Is(typeof(Infantry)))
		{
			usedWeapon = ((Infantry)this).HasUsedWeapon();
		}
		return usedWeapon;
	}

	// labor
	public void IncreaseManhandlingLabor()
	{
		// Example: 0 becomes -1, then -2, and further calls keep it at -2.
		laborManhandling--;
		laborManhandling = Mathf.Max(laborManhandling, -2);
	}

	public void IncreaseEntrenchmentLabor()
	{
        laborEntrenchment--;
		laborEntrenchment = Mathf.Max(laborEntrenchment, -2);
	}

	// wall advantage

	public void GetWallAdvantage()
	{
		hasWA = true;
		Report(ReportEvent.CLAIMED_WA_ID);
	}
		
	public void GiveUpWallAdvantage()
	{
		hasWA = false;
		Report(ReportEvent.FORFEIT_WA_ID);
	}

	// crest position

	public void DeclareCrestMove(HexSide hexSide)
	{
		hasDeclaredCrestMove = true;
		declaredCrestMoveHexSideDirection = (int)hexSide.direction;
		declaredCrestMoveHexSide = hexSide;
	}

	public void UndeclareCrestMove()
	{
		hasDeclaredCrestMove = false;
	}

	/// <summary>
	/// Requires declaredCrestMoveHexSide from DeclareCrestMove. It adds that side plus its
	/// counterclockwise and clockwise neighbours unless they are Gully, so one to three sides go
	/// into both lists.
	/// </summary>
	public void GoIntoCrestPosition()
	{
		hasCrestStatus = true;
		hasDeclaredCrestMove = false;
		crestHexSides.Add(declaredCrestMoveHexSide);
		crestHexSideDirections.Add((int)declaredCrestMoveHexSide.direction);
		HexSide hexSide = ww2t.map.GetHexSideCCW(declaredCrestMoveHexSide);
		if(!hexSide.terrain.Is(typeof(Gully)))
		{
			crestHexSides.Add(hexSide);
			crestHexSideDirections.Add((int)hexSide.direction);
		}
		hexSide = ww2t.map.GetHexSideCW(declaredCrestMoveHexSide);
		if(!hexSide.terrain.Is(typeof(Gully)))
		{
			crestHexSides.Add(hexSide);
			crestHexSideDirections.Add((int)hexSide.direction);
		}
		Report(ReportEvent.CLAIMED_CREST_ID);
	}

	public void GiveUpCrestPosition()
	{
		hasCrestStatus = false;
		crestHexSides.Clear();
		crestHexSideDirections.Clear();
		Report(ReportEvent.FORFEIT_CREST_ID);
	}

	public bool IsCrestHexSide(HexSide hS)
	{
		return crestHexSides.Contains(hS);
	}

	/// <summary>
	/// Crest status, or an attack on bypassing or snap-shot units, uses the hex's first non-center
	/// location instead of the unit's own location.
	/// </summary>
	public override Location GetLOSLocation(bool attackedUnitsBypassingOrSnapShot = false)
	{
		if(hasCrestStatus || attackedUnitsBypassingOrSnapShot)
		{
			return hex.GetFirstNonCenterLocation();
		}
        return location;
	}

	public virtual void Melee()
	{
		isInMelee = true;
	}

	// debug method

	public string GetName()
	{
		// A null or empty name shows as "-".
		return (name == null || name == string.Empty) ? "-" : name; 
	}

	public string GetNameAndID()
	{
		return GetName() + " [#" + id + "]";
	}
}
