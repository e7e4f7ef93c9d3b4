/*
 * Base class for support weapons. It adds firepower, range and penetration values, dismantling,
 * and fire lanes held as a list of residual-firepower counters. The list is not serialized and is
 * created empty in IsInitialized, which must run before AddFireLane or RemoveFireLane. Both
 * Malfunction and DropFromInfantry remove any fire lane counters from the scenario.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

[XmlInclude(typeof(HeavyMachineGun))]
[XmlInclude(typeof(MediumMachineGun))]
[XmlInclude(typeof(LightMachineGun))]
[XmlInclude(typeof(Flamethrower))]
[XmlInclude(typeof(DemolitionCharge))]

public class SupportWeapon : Weapon
{
    public float fp;
    public float range;
    public float pp;

    public bool hasDeclaredFireLane;
    public bool hasFireLane;

    public bool isDismantled;
    public bool hasMoved;

    public bool sprayingFire;

    [XmlIgnore] public List<FireLaneResidualFirepower>
        fireLanes;

    public SupportWeapon()
    {
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        fireLanes = new List<FireLaneResidualFirepower>();
    }

    /// <summary>
    /// Subclasses that can fire override this; the base answer is false.
    /// </summary>
    public virtual bool HasFirepower()
    {
        return false;
    }

    public void AddFireLane(FireLaneResidualFirepower rF)
    {
        fireLanes.Add(rF);
        hasFireLane = true;
    }

    public override void Malfunction()
    {
        // A declared but not yet placed fire lane is cancelled as well as an existing one.
        if (hasDeclaredFireLane)
        {
            hasDeclaredFireLane = false;
        }

        if (hasFireLane)
        {
            RemoveFireLane();
        }

        base.Malfunction();
    }

    /// <summary>
    /// Removes each counter from the scenario before clearing the list, then resets hasFireLane.
    /// </summary>
    public void RemoveFireLane()
    {
        foreach (FireLaneResidualFirepower rF in fireLanes)
        {
            ww2t.scenario.RemoveCounter(rF);
        }
        fireLanes.Clear();
        hasFireLane = false;
    }

    public virtual float GetFP()
    {
        return fp;
    }

    public virtual float GetRange()
    {
        return range;
    }

    public virtual float GetPP()
    {
        // A dismantled weapon uses half its PP rounded up: a pp of 3 gives Ceil(1.5) = 2.
        if (isDismantled)
            return Mathf.Ceil(pp / 2);

        return pp;
    }

    public override void DropFromInfantry()
    {
        base.DropFromInfantry();
        // Losing its holder cancels any fire lane, removing its counters and refreshing the
        // weapon.
        if (hasFireLane)
        {
            vM.Log("Fire Lane cancelled, SW no longer in possession of operator # " + id);
            RemoveFireLane();
            Refresh();
        }
    }

    public void UnfixCoveredArc()
    {
        coveredArc.isFixed = false;
    }

    public void DebugPrint()
    {
    }

    public Location GetLOSLocation()
    {
        // A holder with crest status draws LOS from the hex's first non-center location instead of
        // the weapon's own location.
        if (isPossessed && isPossessedByInfantry.hasCrestStatus)
            return hex.GetFirstNonCenterLocation();

        return location;
    }
}
