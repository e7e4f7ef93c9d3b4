/*
 * Runs a morale check on a group of units against one modifier number and tallies the outcomes.
 * The constructor does all the work through Init, so the counters and resultingUnits are filled
 * once it returns. Unbroken leaders in play are checked first, best first, then all other units in
 * play, broken leaders included. A leader left broken, wounded or out of play after its check is
 * dropped, so later checks take the next leader's DRM.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoraleCheck {

	public int unitsPinned;
	public int unitsBroken;
	public int unitsReduced;
	public int unitsEliminated;
	public List<Unit> resultingUnits;

	private List<Leader> leaders;
	private List<Unit> otherUnits;

	private List<Unit> units;
	private int number;
	private bool leadershipDRMApplies;

	private DiceRoll diceRoll;

	public MoraleCheck(List<Unit> units_, int number_, bool leadershipDRMApplies_ = true) {
		units = units_;
		number = number_;
		leadershipDRMApplies = leadershipDRMApplies_;
		Init();
	}

	/// <summary>
	/// Every unit is checked against this same roll. With the first constructor diceRoll stays
	/// null, and the MoraleCheck overload without a roll is used instead.
	/// </summary>
	public MoraleCheck(DiceRoll diceRoll_, List<Unit> units_, int number_) {
		units = units_;
		number = number_;
		diceRoll = diceRoll_;
		leadershipDRMApplies = true;
		Init();
	}

	private void Init() {
		unitsPinned = 0;
		unitsBroken = 0;
		unitsReduced = 0;
		unitsEliminated = 0;
		resultingUnits = new List<Unit>();
		leaders = new List<Leader>();
		otherUnits = new List<Unit>();
		PerformMoraleCheck();
	}

	private void PerformMoraleCheck() {
		List<Leader> workingLeaders = new List<Leader>();
		foreach (Unit u in units) {
			if (u.IsInPlay()) {
				if (u.Is(typeof(Leader))) {
					Leader l = (Leader)u;
					if (l.isBroken) {
						otherUnits.Add(l);
					} else {
						AddLeaderSorted(l, workingLeaders);
					}
				} else {
					otherUnits.Add(u);
				}
			}
		}
		leaders = workingLeaders;
		foreach (Leader l in leaders.ToArray()) {
			MoraleCheckResult moraleCheckResult = GetMoraleCheckResult(l);
			if (l.isBroken || l.isWounded || !l.IsInPlay()) {
				workingLeaders = new List<Leader>();
				foreach (Leader ll in leaders.ToArray()) {
					if (ll != l) {
						AddLeaderSorted(ll, workingLeaders);
					}
				}
				leaders = workingLeaders;
			}
		}
		foreach (Unit u in otherUnits) {
			MoraleCheckResult moraleCheckResult = GetMoraleCheckResult(u);
		}
	}

	private MoraleCheckResult GetMoraleCheckResult(Unit u) {
		bool isBroken = u.isBroken;
		bool isPinned = u.isPinned;
		MoraleCheckResult moraleCheckResult = diceRoll == null ? u.MoraleCheck(number + GetLeadershipDRM(u)) : u.MoraleCheck(diceRoll, number + GetLeadershipDRM(u));
		// Each unit adds to at most one of these counters, taken in order: eliminated with no
		// replacement, then newly broken, then newly pinned. A unit that was already broken or
		// pinned before the check is not counted again.
		if (!u.IsInPlay() && moraleCheckResult.resultingUnits.Count == 0) {
			unitsEliminated++;
		} else if (u.isBroken && !isBroken) { // covers Desp MC outcome
			unitsBroken++;
		} else if (u.isPinned && !isPinned) {
			unitsPinned++;
		}
		if (moraleCheckResult.resultingUnits != null && moraleCheckResult.resultingUnits.Count > 0) {
			unitsReduced++; // in this case = replaced
			resultingUnits.Add(moraleCheckResult.unit); // will be dealt with further by the menu work flow, because need choice
		}
		return moraleCheckResult;
	}

	private int GetLeadershipDRM(Unit u) {
		int lDRM = 0;
		// For example, number 2 with a best leader DRM of -1 checks at 1. The best leader gets no
		// DRM on its own check, and a concealed best leader is revealed whenever its DRM is used.
		if (leadershipDRMApplies && leaders.Count > 0 && leaders[0] != u) {
			lDRM = leaders[0].GetLeadershipDRM();
			if (leaders[0].IsConcealed()) {
				leaders[0].Unconceal();
			}
		}
		return lDRM;
	}

	/// <summary>
	/// sorted from best to worse
	/// </summary>
	private void AddLeaderSorted(Leader l, List<Leader> leaders_) {
		if (leaders_.Count == 0) {
			leaders_.Add(l);
		} else {
			int ix = 0;
			foreach (Leader ll in leaders_.ToArray()) {
				// A lower DRM sorts first, and ties keep arrival order. Adding -1 to [-2, 0]
				// inserts it at index 1; adding 1 finds no larger DRM, so it is appended.
				if (l.GetLeadershipDRM() < ll.GetLeadershipDRM()) {
					leaders_.Insert(ix, l);
					break;
				}
				ix++;
			}
			if (ix == leaders_.Count) {
				leaders_.Add(l);
			}
		}
	}

}
