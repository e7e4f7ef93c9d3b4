using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Close Combat in one Location: the Units of both sides, the rows each side declares (its attacking groups against groups of
/// the enemy), the SMC assigned to MMC, ambush status and the resolution on the Close Combat Table
/// </summary>
public class CloseCombatAttack : AbstractFact
{
	public int locationID;
	public string sideWithAmbushStatus;
	public bool qualifiesForAmbush;
	public bool withdrawFromAmbushDeclared;
	public bool attackerSMCLocked;
	public bool defenderSMCLocked;
	public bool isSubmittedByAttacker;
	public bool isSubmittedByDefender;
	public bool isResolved;

	// rows declared by the attacker: his attacking groups against groups of the defender
	public List<CloseCombatAttackGroup> attackerGroupsOfAttacker;
	public List<CloseCombatAttackGroup> defenderGroupsOfAttacker;
	// rows declared by the defender: his attacking groups against groups of the attacker
	public List<CloseCombatAttackGroup> defenderGroupsOfDefender;
	public List<CloseCombatAttackGroup> attackerGroupsOfDefender;

	// SMC id (x) assigned to MMC id (y)
	public List<KeyPair> smcIDsToMMCIDs;

	[XmlIgnore]
	public Location location;
	[XmlIgnore]
	public List<Unit> attackerUnits;
	[XmlIgnore]
	public List<Unit> defenderUnits;
	[XmlIgnore]
	public Dictionary<SMC, MMC> smcToMMC;
	[XmlIgnore]
	public List<int> attackerCCTColumns;
	[XmlIgnore]
	public List<int> defenderCCTColumns;

	public CloseCombatAttack()
	{
	}

	public CloseCombatAttack(Location l)
	{
		location = l;
		locationID = l.id;
		sideWithAmbushStatus = string.Empty;
		attackerGroupsOfAttacker = new List<CloseCombatAttackGroup>();
		defenderGroupsOfAttacker = new List<CloseCombatAttackGroup>();
		defenderGroupsOfDefender = new List<CloseCombatAttackGroup>();
		attackerGroupsOfDefender = new List<CloseCombatAttackGroup>();
		smcIDsToMMCIDs = new List<KeyPair>();
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		location = ww2t.map.GetLocationByID(locationID);
		foreach (List<CloseCombatAttackGroup> groups in GetAllGroups())
		{
			foreach (CloseCombatAttackGroup g in groups)
			{
				g.units = new List<Unit>();
				foreach (int id in g.unitIDs)
				{
					g.units.Add((Unit)ww2t.scenario.GetCounterByID(id));
				}
			}
		}
		attackerUnits = new List<Unit>();
		defenderUnits = new List<Unit>();
		smcToMMC = new Dictionary<SMC, MMC>();
		foreach (CloseCombatAttackGroup g in attackerGroupsOfAttacker)
		{
			attackerUnits.AddRange(g.units);
		}
		foreach (CloseCombatAttackGroup g in defenderGroupsOfDefender)
		{
			defenderUnits.AddRange(g.units);
		}
		foreach (Unit u in GetUnits())
		{
			if (u.Is(typeof(SMC)))
			{
				smcToMMC[(SMC)u] = null;
			}
		}
		foreach (KeyPair kP in smcIDsToMMCIDs)
		{
			smcToMMC[(SMC)ww2t.scenario.GetCounterByID(kP.x)] = (MMC)ww2t.scenario.GetCounterByID(kP.y);
		}
		CalculateOdds();
	}

	/** Adds a Unit of either side to row 0 of both sides' rows (once) */
	public void AddUnit(Unit u)
	{
		if (attackerUnits.Contains(u) || defenderUnits.Contains(u))
		{
			return;
		}
		if (u.owner == ww2t.scenario.attacker)
		{
			attackerUnits.Add(u);
		}
		else
		{
			defenderUnits.Add(u);
		}
		AddUnitToGroup(GetGroups(ww2t.scenario.attacker, u.owner), 0, u);
		AddUnitToGroup(GetGroups(ww2t.scenario.defender, u.owner), 0, u);
		if (u.Is(typeof(SMC)))
		{
			smcToMMC[(SMC)u] = null;
		}
		CalculateOdds();
	}

	/** Removes a Unit that leaves the Close Combat */
	public void RemoveUnit(Unit u)
	{
		attackerUnits.Remove(u);
		defenderUnits.Remove(u);
		foreach (List<CloseCombatAttackGroup> groups in GetAllGroups())
		{
			foreach (CloseCombatAttackGroup g in groups)
			{
				g.RemoveUnit(u);
			}
			groups.RemoveAll(g => g.units.Count == 0);
		}
		foreach (SMC smc in new List<SMC>(smcToMMC.Keys))
		{
			if (smc == u || smcToMMC[smc] == u)
			{
				smcIDsToMMCIDs.RemoveAll(kP => kP.x == smc.id);
				smcToMMC[smc] = null;
			}
		}
		if (u.Is(typeof(SMC)))
		{
			smcToMMC.Remove((SMC)u);
		}
		CalculateOdds();
	}

	/** The rows declared by side, holding the Units of owner */
	public List<CloseCombatAttackGroup> GetGroups(string side, string owner)
	{
		if (side == ww2t.scenario.attacker)
		{
			return owner == side ? attackerGroupsOfAttacker : defenderGroupsOfAttacker;
		}
		return owner == side ? defenderGroupsOfDefender : attackerGroupsOfDefender;
	}

	/** Moves a Unit (with the SMC assigned to it, or its MMC) to a row declared by actor; row Count opens a new row */
	public void AssignUnitToGroup(string actor, int rowIx, Unit u)
	{
		List<CloseCombatAttackGroup> groups = GetGroups(actor, u.owner);
		if (rowIx == groups.Count)
		{
			groups.Add(new CloseCombatAttackGroup());
		}
		CloseCombatAttackGroup group = groups[rowIx];
		foreach (Unit linkedUnit in GetLinkedUnits(u))
		{
			MoveUnit(groups, linkedUnit, group);
		}
		groups.RemoveAll(g => g.units.Count == 0);
		CalculateOdds();
	}

	/** The SMC fights with the MMC: it joins the MMC's rows on both sides */
	public void AssignSMCToMMC(SMC smc, MMC mmc)
	{
		smcToMMC[smc] = mmc;
		smcIDsToMMCIDs.RemoveAll(kP => kP.x == smc.id);
		smcIDsToMMCIDs.Add(new KeyPair(smc.id, mmc.id));
		foreach (string side in new string[] { ww2t.scenario.attacker, ww2t.scenario.defender })
		{
			List<CloseCombatAttackGroup> groups = GetGroups(side, smc.owner);
			CloseCombatAttackGroup group = groups.Find(g => g.units.Contains(mmc));
			MoveUnit(groups, smc, group);
			groups.RemoveAll(g => g.units.Count == 0);
		}
		CalculateOdds();
	}

	/** Sorting in a row of the CC inspector (high to low): MMC, then the SMC assigned to it */
	public int GetSorting(Unit u)
	{
		if (u.Is(typeof(SMC)) && smcToMMC[(SMC)u] != null)
		{
			return smcToMMC[(SMC)u].id * 2;
		}
		return u.id * 2 + (u.Is(typeof(MMC)) ? 1 : 0);
	}

	public bool IsNoGroupAttacking(string actor)
	{
		foreach (CloseCombatAttackGroup g in GetGroups(actor, actor))
		{
			if (g.isAttacking)
			{
				return false;
			}
		}
		return true;
	}

	/** The CCT column of each row of both sides */
	public void CalculateOdds()
	{
		attackerCCTColumns = GetCCTColumns(attackerGroupsOfAttacker, defenderGroupsOfAttacker);
		defenderCCTColumns = GetCCTColumns(defenderGroupsOfDefender, attackerGroupsOfDefender);
	}

	/** Both sides' attacks on the Close Combat Table; the side with ambush status attacks first, else attacks are simultaneous */
	public void Resolve()
	{
		ViewEvent vE = new ViewEvent(location);
		vE.AddLine();
		vE.AddValue("Close Combat", Color.red);
		vE.AddValue("Loc #" + locationID, Color.blue);

		string firstSide = sideWithAmbushStatus == ww2t.scenario.defender ? ww2t.scenario.defender : ww2t.scenario.attacker;
		List<Unit> eliminatedUnits = new List<Unit>();
		ResolveAttacks(firstSide, eliminatedUnits, vE);
		if (sideWithAmbushStatus != string.Empty)
		{
			Eliminate(eliminatedUnits);
		}
		ResolveAttacks(ww2t.scenario.GetOtherSide(firstSide), eliminatedUnits, vE);
		Eliminate(eliminatedUnits);

		foreach (Unit u in GetUnits())
		{
			if (!u.IsInPlay())
			{
				RemoveUnit(u);
			}
			else if (u.isWithdrawingFromMelee)
			{
				u.isWithdrawingFromMelee = false;
				u.isInMelee = false;
				RemoveUnit(u);
				u.Rout(0f, ww2t.map.GetLocationByID(u.withdrawToLocation));
				vE.AddLine();
				vE.AddValue(u.GetNameAndID() + " withdrew from Melee to Loc #" + u.withdrawToLocation, Color.black);
			}
		}

		// Units of both sides left: they stay locked in Melee
		bool isMelee = attackerUnits.Count > 0 && defenderUnits.Count > 0;
		foreach (Unit u in GetUnits())
		{
			if (isMelee)
			{
				u.Melee();
			}
			else
			{
				u.isInMelee = false;
			}
			u.Refresh();
		}
		vE.AddLine();
		vE.AddValue(isMelee ? "Melee" : "Close Combat ended", Color.red);

		isResolved = true;
		vM.Display("ShowEvent", vE);
	}

	private void ResolveAttacks(string side, List<Unit> eliminatedUnits, ViewEvent vE)
	{
		List<CloseCombatAttackGroup> attackingGroups = GetGroups(side, side);
		List<CloseCombatAttackGroup> attackedGroups = GetGroups(side, ww2t.scenario.GetOtherSide(side));
		List<int> cctColumns = GetCCTColumns(attackingGroups, attackedGroups);
		int ambushDRM = sideWithAmbushStatus == string.Empty ? 0 : (sideWithAmbushStatus == side ? -1 : 1);

		for (int i = 0; i < attackingGroups.Count; i++)
		{
			if (!attackingGroups[i].isAttacking)
			{
				continue;
			}
			DRM drm = new DRM();
			float leadershipDRM = 0f;
			bool isExhausted = false;
			foreach (Unit u in attackingGroups[i].units)
			{
				if (IsAttackingUnit(u))
				{
					if (u.Is(typeof(Leader)))
					{
						leadershipDRM = Mathf.Min(leadershipDRM, ((Leader)u).GetLeadershipDRM());
					}
					isExhausted |= u.isExhausted;
				}
			}
			drm.SetModifier(DRModifier.LEADERSHIP(leadershipDRM));
			if (isExhausted)
			{
				drm.AddModifier(DRModifier.CX());
			}

			DiceRoll diceRoll = ww2t.dice.Roll(2, 1, 6);
			int finalDR = diceRoll.sum + (int)drm.result + ambushDRM;
			int killNumber = CloseCombatRule.KILL_NUMBERS[cctColumns[i]];

			vE.AddLine();
			vE.AddValue(ww2t.scenario.GetNationalityBySide(side) + " row " + (i + 1) + " " + CloseCombatRule.ODDS_NAMES[cctColumns[i]] + " (kill number " + killNumber + ")", Color.blue);
			vE.AddValue("DR " + diceRoll.sum + " + DRM " + ((int)drm.result + ambushDRM) + " = " + finalDR, Color.black);
			if (finalDR <= killNumber)
			{
				vE.AddValue("eliminated", Color.red);
				eliminatedUnits.AddRange(attackedGroups[i].units);
			}
			else
			{
				vE.AddValue("no effect", Color.black);
			}

			// original DR 2: field promotion, with a DRM for odds worse than 1:1
			if (diceRoll.sum == 2)
			{
				Unit mmc = attackingGroups[i].units.Find(u => u.Is(typeof(MMC)) && u.IsInPlay());
				if (mmc != null)
				{
					WW2TFieldPromotionEvent.GenerateLeader(ww2t, mmc, mmc.isBroken, Mathf.Min(0, cctColumns[i] - Array.IndexOf(CloseCombatRule.ODDS_NAMES, "1:1")));
				}
			}
		}
	}

	private void Eliminate(List<Unit> eliminatedUnits)
	{
		foreach (Unit u in eliminatedUnits)
		{
			u.KillInAction();
		}
		eliminatedUnits.Clear();
	}

	private List<int> GetCCTColumns(List<CloseCombatAttackGroup> attackingGroups, List<CloseCombatAttackGroup> attackedGroups)
	{
		List<int> cctColumns = new List<int>();
		for (int i = 0; i < attackingGroups.Count; i++)
		{
			CloseCombatAttackGroup g = attackingGroups[i];
			g.canAttack = i < attackedGroups.Count && attackedGroups[i].units.Exists(u => u.IsInPlay());
			float attackFP = GetFP(g, true);
			int column = 0;
			if (g.canAttack && attackFP > 0f)
			{
				float defenceFP = GetFP(attackedGroups[i], false);
				column = 1;
				while (column + 1 < CloseCombatRule.ODDS_RATIOS.Length && attackFP >= CloseCombatRule.ODDS_RATIOS[column + 1] * defenceFP)
				{
					column++;
				}
			}
			if (column == 0)
			{
				g.isAttacking = false;
			}
			cctColumns.Add(column);
		}
		return cctColumns;
	}

	/** MMC count their FP, SMC 1; attacking Units that are broken or withdrawing don't count, pinned ones count half */
	private float GetFP(CloseCombatAttackGroup g, bool isAttacking)
	{
		float fp = 0f;
		foreach (Unit u in g.units)
		{
			if (!u.IsInPlay() || (isAttacking && !IsAttackingUnit(u)))
			{
				continue;
			}
			float unitFP = u.Is(typeof(MMC)) ? ((MMC)u).fp : (u.Is(typeof(SMC)) ? 1f : 0f);
			fp += (isAttacking && u.isPinned) ? unitFP / 2f : unitFP;
		}
		return fp;
	}

	private bool IsAttackingUnit(Unit u)
	{
		return u.IsInPlay() && !u.isBroken && !u.isWithdrawingFromMelee;
	}

	/** The Unit, or the MMC it is assigned to, with all SMC assigned to that MMC */
	private List<Unit> GetLinkedUnits(Unit u)
	{
		Unit mmc = u;
		if (u.Is(typeof(SMC)) && smcToMMC[(SMC)u] != null)
		{
			mmc = smcToMMC[(SMC)u];
		}
		List<Unit> linkedUnits = new List<Unit>() { mmc };
		foreach (KeyValuePair<SMC, MMC> kV in smcToMMC)
		{
			if (kV.Value == mmc)
			{
				linkedUnits.Add(kV.Key);
			}
		}
		return linkedUnits;
	}

	private void MoveUnit(List<CloseCombatAttackGroup> groups, Unit u, CloseCombatAttackGroup group)
	{
		foreach (CloseCombatAttackGroup g in groups)
		{
			g.RemoveUnit(u);
		}
		group.AddUnit(u);
	}

	private void AddUnitToGroup(List<CloseCombatAttackGroup> groups, int rowIx, Unit u)
	{
		if (rowIx == groups.Count)
		{
			groups.Add(new CloseCombatAttackGroup());
		}
		groups[rowIx].AddUnit(u);
	}

	private List<Unit> GetUnits()
	{
		List<Unit> units = new List<Unit>(attackerUnits);
		units.AddRange(defenderUnits);
		return units;
	}

	private List<List<CloseCombatAttackGroup>> GetAllGroups()
	{
		return new List<List<CloseCombatAttackGroup>>() { attackerGroupsOfAttacker, defenderGroupsOfAttacker, defenderGroupsOfDefender, attackerGroupsOfDefender };
	}
}
