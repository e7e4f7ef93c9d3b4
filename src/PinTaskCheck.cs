/*
 * Runs a pin task check over a group of units with one modifier number, counting the units that
 * become pinned and listing them in resultingUnits; the constructor does all the work. Broken
 * units in play, leaders included, are left out. Unbroken leaders are checked first, best to
 * worst, then the rest. Each check adds the best remaining leader's DRM unless the unit is that
 * leader, and a leader who gets pinned is dropped so the next leader's DRM applies.
 */
using UnityEngine;
using System.Collections.Generic;

public class PinTaskCheck {

	public int unitsPinned;
	private List<Leader> leaders;
	private List<Unit> otherUnits;

	private List<Unit> units;
	private int number;
	private bool leadershipDRMApplies;

	public List<Unit> resultingUnits;

	public PinTaskCheck(List<Unit> units_, int number_, bool leadershipDRMApplies_ = true) {
		units = units_;
		number = number_;
		leadershipDRMApplies = leadershipDRMApplies_;
		Init();
	}

	private void Init() {
		unitsPinned = 0;
		leaders = new List<Leader>();
		otherUnits = new List<Unit>();
		resultingUnits = new List<Unit>();
		PerformPinTaskCheck();
	}

	private void PerformPinTaskCheck() {
		List<Leader> workingLeaders = new List<Leader>();
		foreach (Unit u in units) {
			if (u.IsInPlay()) {
				if (u.Is(typeof(Leader))) {
					Leader l = (Leader)u;
					if (!l.isBroken) {
						AddLeaderSorted(l, workingLeaders);
					}
				} else if (!u.isBroken) {
					otherUnits.Add(u);
				}
			}
		}
		leaders = workingLeaders;
		foreach (Leader l in leaders.ToArray()) {
			CalculatedPinTaskCheckResult(l);
			if (l.isPinned) {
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
			CalculatedPinTaskCheckResult(u);
		}
	}

	private void CalculatedPinTaskCheckResult(Unit u) {
		// A unit that is already pinned is neither checked nor counted. For example, number 1 with
		// a leader DRM of -1 calls PinTaskCheck(0), and the unit counts only if it is pinned
		// afterwards.
		if (!u.isPinned) {
			u.PinTaskCheck(number + GetLeadershipDRM(u));
			if (u.isPinned) {
				unitsPinned++;
				resultingUnits.Add(u);
			}
		}
	}

	private int GetLeadershipDRM(Unit u) {
		int lDRM = 0;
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
