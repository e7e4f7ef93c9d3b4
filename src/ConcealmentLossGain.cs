// Gain of concealment at the end of the Close Combat Phase: a Good Order unit, not in Melee, in concealment terrain,
// out of the LOS of (or more than 16 hexes from) every Good Order enemy ground unit. Loss is ConcealmentCheck's part.
public class ConcealmentLossGain : AbstractFact {

	public bool GainsConcealment(Unit u) {
		if (u.Is(typeof(Dummy)) || !u.IsOnboard() || !u.IsInGoodOrder() || u.isInMelee) {
			return false;
		}
		if (!ww2t.terrainChart.IsConcealment(u.location)) {
			return false;
		}
		foreach (LOSUnit lU in ww2t.scenario.GetListOfUnitsInLOSOf(u)) {
			// A seeing enemy at exactly 16 hexes still prevents the gain. Dummies, offboard units
			// and units not in Good Order never do.
			if (lU.unit.IsOnboard() && lU.unit.IsInGoodOrder() && !lU.unit.Is(typeof(Dummy))
				&& u.hex.DistanceFrom(lU.unit.hex) <= 16) {
				return false;
			}
		}
		return true;
	}
}
