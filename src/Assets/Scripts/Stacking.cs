/*
 * Tracks a location's stacking load in points: a Leader counts 1, a HalfSquad or Crew 5, and any
 * other Unit 10. The movement penalty is each started 10 points above 34. For example, a count of
 * 45 gives ceil(11/10) = 2. Simulation adds to a separate count that `ResetSimulation` copies from
 * the real one.
 */
using System.Collections.Generic;
using UnityEngine;

public class StackingLimit {

    public float mfPenalty;
    public float count;
    private float simulatedCount;

    public StackingLimit(ViewManager vM_)
    {
        mfPenalty = 0f;
        count = 0f;
    }

    public void ResetSimulation() {
        simulatedCount = count;
    }

    /// <summary>
    /// Non-unit counters add nothing and return 0. The penalty is taken from the running simulated
    /// count, so successive calls add up until `ResetSimulation`.
    /// </summary>
    public float SimulateAddCounter(Counter c)
    {
        float localPenalty = 0f;
        if (c.Is(typeof(Unit))) {
            simulatedCount += DetermineStackingLimitUnitSize((Unit)c);
            localPenalty = Mathf.Ceil(Mathf.Max(simulatedCount - 34f, 0f) / 10f);
        }
        return localPenalty;
    }

    public bool WouldBeOverstackedWhenAdded(List<Unit> units) {
        float localCount = this.count;
        foreach(Unit u in units) {
            localCount += DetermineStackingLimitUnitSize(u);
        }
        // Strictly greater than 34, so a load of exactly 34 is not overstacked.
        return localCount > 34f;
    }

    public void AddCounter(Unit u)
    {
        count += DetermineStackingLimitUnitSize(u);
        mfPenalty = Mathf.Ceil(Mathf.Max(count - 34f, 0f) / 10f);
    }

    public void RemoveCounter(Unit u)
    {
        count -= DetermineStackingLimitUnitSize(u);
        mfPenalty = Mathf.Ceil(Mathf.Max(count - 34f, 0f) / 10f);
    }

    public static float DetermineStackingLimitUnitSize(Unit u)
    {
        float stackingLimitUnitSize = 10f;
        // HalfSquad and Crew are checked before Leader; anything else counts as a full 10.
        if (u.Is(typeof(HalfSquad)) || u.Is(typeof(Crew))) {
            stackingLimitUnitSize = 5f;
        }
        else if (u.Is(typeof(Leader))) {
            stackingLimitUnitSize = 1f;
        }
        return stackingLimitUnitSize;
    }

}
