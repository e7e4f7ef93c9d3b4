/*
 * Entrenchment counter that registers itself with its location when initialized and detaches on
 * removal. It also sums the stacking size of the owner's entrenched units in its hex, so callers
 * can compare occupancy with the capacity a subclass sets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[XmlInclude(typeof(Foxhole))]
[XmlInclude(typeof(Trench))]
public class Entrenchment : MapCounter
{
    public float capacity;

    public Entrenchment() : base()
    {
        
    }

    public Entrenchment(int locationID_) : base()
    {
        locationID = locationID_;

    }

    /// <summary>
    /// Capacity presets in stacking-size units; subclasses choose one, and Foxhole steps through
    /// them in this order.
    /// </summary>
    public static float CAPACITY_1S = 14;
    public static float CAPACITY_2S = 24;
    public static float CAPACITY_3S = 34;

    public override void IsInitialized()
    {
        base.IsInitialized();

        location.AddEntrenchment(this);
    }

    public override void Remove()
    {
        base.Remove();

        location.RemoveEntrenchment();
    }

    public float GetOccupancy(string owner)
    {
        float occupancy = 0;
        foreach (Unit u in hex.GetEntrenchedUnits(owner))
        {
            occupancy += StackingLimit.DetermineStackingLimitUnitSize(u);
        }
        return occupancy;
    }
}
