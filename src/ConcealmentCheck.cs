/*
 * Decides which concealed units lose concealment to enemy units that can see them. For each
 * concealed unit it checks, it also records the concealed enemy observers that passed every
 * filter. The check reveals units directly and fills the shared map. RequestRevealEvent later
 * reads that map to queue blocking reveal events, so it only acts on units an earlier check
 * recorded.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConcealmentCheck {
	WW2T ww2t;
	/// <summary>
	/// Keyed by concealed unit; the list holds qualifying concealed observers and is emptied when
	/// the unit is unconcealed.
	/// </summary>
	Dictionary<Unit, List<Unit>> unitsInLOSOfConcealedEnemyUnits;

	public ConcealmentCheck(WW2T ww2t_) {
		ww2t = ww2t_;
		unitsInLOSOfConcealedEnemyUnits = new Dictionary<Unit, List<Unit>>();
	}

	/// <summary>
	/// The stack's trench movement during its last move seeds the assaulting flag.
	/// </summary>
	public void CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(MovingStack mS, bool limitTo16Hexes, bool losMustBeUnobstructed = false) {
		CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(mS.GetUnits(), limitTo16Hexes, losMustBeUnobstructed, mS.HasTrenchMovedDuringLastMove());
	}

	public void CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(List<Unit> units, bool limitTo16Hexes = true, bool losMustBeUnobstructed = false, bool isAssaulting = false) {
		foreach (Unit u in units) {
			// Every unit in a stack is assaulting (or has been flagged as such)
			if (!isAssaulting) {
				// Once any unit sets isAssaulting, it stays true for every later unit in the list,
				// and so does losMustBeUnobstructed.
				isAssaulting = u.isAssaulting;
			}
			if (!u.IsConcealed()) {
				continue;
			}
			// Assaulting units only lose concealment in open ground
			if (isAssaulting && !u.location.hex.IsOpenGroundForMovement()) {
				continue;
			}
			// Assaulting units can only lose concealment to an enemy with unobstructed LOS
			if (isAssaulting) {
				losMustBeUnobstructed = true;
			}
			List<Unit> losInLOS = new List<Unit>();
			// Dictionary.Add throws if this unit already has an entry from an earlier check.
			unitsInLOSOfConcealedEnemyUnits.Add(u, losInLOS);
			foreach (LOSUnit lU in ww2t.scenario.GetListOfUnitsInLOSOf(u)) {
				if (!lU.unit.IsOnboard()) {
					continue;
				}
				// Dummy observers count even when not in good order.
				if (!lU.unit.IsInGoodOrder() && !lU.unit.Is(typeof(Dummy))) {
					continue;
				}
				if (limitTo16Hexes && u.hex.DistanceFrom(lU.unit.hex) > 16) {
					continue;
				}
				if (losMustBeUnobstructed && lU.isLOSWithHindrance) {
					continue;
				}
				// The first qualifying unconcealed observer reveals u at once, and concealed
				// observers gathered before it are discarded.
				if (lU.unit.IsConcealed()) {
					losInLOS.Add(lU.unit);
				} else {
					// u is revealed and we can clear the unitsInLOSOfConcealedUnits
					u.Unconceal();
					u.Refresh();
					losInLOS.Clear();
					ww2t.game.vM.Log("Unit # " + u.id + " loses its concealment");
					break;
				}
			}
		}
	}

	public void RequestRevealEvent(List<Unit> units, string previousActor, string revealingActor) {
		foreach (KeyValuePair<Unit, List<Unit>> kVP in unitsInLOSOfConcealedEnemyUnits) {
			if (kVP.Key.IsConcealed() && kVP.Value.Count > 0 && units.Contains(kVP.Key)) {
				ww2t.scenario.QueueEventFirst(new WW2TRevealUnitEvent(WW2TEvent.BLOCKING, previousActor, revealingActor, kVP.Key.location, kVP.Key, kVP.Value));
			}
		}
	}
}
