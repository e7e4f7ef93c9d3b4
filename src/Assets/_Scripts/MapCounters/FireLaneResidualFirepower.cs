using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Residual firepower left in one location by a support weapon's fire lane. The weapon is stored by
/// id so the link survives an XML round trip.
/// </summary>
public class FireLaneResidualFirepower : MapCounter
{
    public float fp;
    public int supportWeaponID;

    /// <summary>
    /// Not serialized; IsInitialized restores it from supportWeaponID after loading.
    /// </summary>
    [XmlIgnore]
    private SupportWeapon supportWeapon;

    public FireLaneResidualFirepower() : base()
    {

    }

    public FireLaneResidualFirepower(float fp_, int locationID_, SupportWeapon supportWeapon_) : base()
    {
        fp = fp_;
        locationID = locationID_;
        supportWeaponID = supportWeapon_.id;
        supportWeapon = supportWeapon_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();

        location.AddFireLaneResidualFirepower(this);

        // Counters read from XML carry only the id, so the weapon is looked up and re-linked here.
        supportWeapon = (SupportWeapon)ww2t.GetCounterByID(supportWeaponID);
        supportWeapon.AddFireLane(this);

        Refresh();
    }

    public static void Create(WW2T ww2t, SupportWeapon supportWeapon_, Location targetLocation_)
    {

        // determine target location of the flre lane
        // so far targetLocation_ is only used to identify the target hex for the Fire Lane
        // continue in a direct line from supportWeapoan_ to the targetLocation_ until the maximum range of the support weapon is reached
        float distance = supportWeapon_.hex.DistanceFrom(targetLocation_.hex);
        HexCubeCoord n = targetLocation_.hex.cubeCoord;
        // Each step adds the current weapon-to-n offset to n, so the offset doubles. Example:
        // target 3 hexes away, range 8: offsets 3, 6, then 12, where the loop stops.
        while (distance < supportWeapon_.GetRange())
        {
            // determine next hex n in the line of sight
            HexCubeCoord axisDistance = HexCubeCoord.SUBTRACT(n, supportWeapon_.hex.cubeCoord);
            n = HexCubeCoord.ADD(n, axisDistance);
            distance = HexCubeCoord.DISTANCE(supportWeapon_.hex.cubeCoord, n);
        }

        // if the target location was changed, we need another line of sight, because now we don't know the location in n yet!
        KeyPair xyCoords = HexCubeCoord.GetXYCoords(n);
        Vector2 targetPos = MapEditor.GetWorldPos(xyCoords.x, xyCoords.y) * Map.SCALE;

        // The LOS is aimed at the extended point. If it reports an obstacle location, that
        // replaces the target.
        LineOfSight losToTarget = new LineOfSight(ww2t, supportWeapon_.location, targetLocation_, targetPos, null, false, true);

        if (losToTarget.obstacleLocation != null)
        {
            targetLocation_ = losToTarget.obstacleLocation;
        }

        // count the number of targets per range hex
        int[] targetsPerRangeHex = new int[(int)supportWeapon_.GetRange() + 1];

        // store all visible hex, as well as the Fire Lane Residual Firepower location to the target location
        List<Hex> visibleHexesToTarget = new List<Hex>();

        foreach (Hex hexCrossed in losToTarget.hexesCrossed)
        {

            int range = (int)hexCrossed.DistanceFrom(supportWeapon_.hex);

            // Scanning stops at the first crossed hex beyond the weapon's range.
            if (range > (targetsPerRangeHex.Length - 1))
            {
                break;
            }

            // Each crossed hex gets its own LOS check. Only hexes with clear LOS are counted and
            // can receive residual FP.
            LineOfSight los = new LineOfSight(ww2t, supportWeapon_.location, hexCrossed.GetLocation(), null, false, true, false);

            if (los.hasLOS)
            {
                // LOS is clear, increase number of LOS hits for this range and add hex to the list of visible hexes to the target
                targetsPerRangeHex[range]++;
                visibleHexesToTarget.Add(hexCrossed);
            }
        }

        foreach (Hex hex in visibleHexesToTarget)
        {

            Location l = hex.GetLocation();
            int range = (int)hex.DistanceFrom(supportWeapon_.hex);

            // get FP of support weapon
            float newFP = ww2t.infantryFireTable.GetFirepower(supportWeapon_.GetFP(), -1);

            // double FP if SW is at an adjacent hex
            if (l.IsADJACENT(supportWeapon_.location))
            {
                newFP = newFP * 2;
            }

            // make FP smaller if multiple targets
            if (targetsPerRangeHex[range] > 1)
            {
                newFP = newFP / targetsPerRangeHex[range];
            }

            // ignore the hex where the support weapon is at
            if (hex != supportWeapon_.hex)
            {
                if (range <= supportWeapon_.GetRange())
                {

                    // Values below 1 FP create no counter.
                    if (newFP >= 1)
                    {
                        FireLaneResidualFirepower firelaneResidualFirepower = new FireLaneResidualFirepower(newFP, l.id, supportWeapon_);
                        ww2t.scenario.AddCounter(firelaneResidualFirepower);
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Attacks the last moving stack in this hex with the stored fp. If the weapon malfunctions on
    /// the roll, the fire lane is removed instead and no attack is made.
    /// </summary>
    public void Resolve()
    {

        MovingStack ms = ww2t.scenario.GetLastMovingStackAtHex(location.hex);
        Location l = ms.GetLastLocation();

        float fpValue = fp;

        DRM drm = new DRM();

        // apply FFMO if true
        float ffmo = ww2t.terrainChart.GetFFMO(l);
        if (ffmo != 0)
        {
            drm.SetModifier(DRModifier.FFMO());
        }

        // add the DRM of the Terrain Effects Chart
        drm.SetModifier(DRModifier.TEM(l.GetTEM()));

        // add a DRM when a stack member is/are a FT operator
        foreach (Unit u in ms.GetUnits())
        {
            // Each flamethrower operator adds its own negated level, so several operators stack.
            int ftOperatorLevel = FireAttack.IsFTOperatorAttacked(u);
            if (ftOperatorLevel != 0)
            {
                drm.AddModifier(DRModifier.FT_VULNERABILITY(-ftOperatorLevel));
            }

            // add DRM when a unit didn't move but attacked
            if (!u.isAssaulting)
                drm.SetModifier(DRModifier.FFNAM());
        }

        // Hindrance is measured from the weapon's current location to the stack's location.
        LineOfSight los = new LineOfSight(ww2t, supportWeapon.location, l, null, false, true, true);
        int hindranceDRM = los.hindranceDRM;
        drm.SetModifier(DRModifier.HINDRANCE(hindranceDRM));

        DiceRoll dr = ww2t.dice.Roll(2, 1, 6);
        int dr0 = dr.sum;
        float result = dr0 + drm.result;

        ViewEvent ve = new ViewEvent();
        ve.AddLocation(l);
        ve.AddLine();
        ve.AddValue("Fire Lane Residual FP", Color.red);

        // Malfunction is judged on the unmodified roll, not on the roll plus DRM.
        if (SWMalfunctions(dr0))
        {
            supportWeapon.Malfunction();

            ve.AddLine();
            ve.AddValue("0 FP", Color.red);
            ve.AddValue("DR (" + dr.result[0] + "," + dr.result[1] + "), " + dr0 + (drm.result < 0 ? " -" : " +") + Mathf.Abs(drm.result) + " DRM = ", Color.black);
            ve.AddValue(result.ToString(), Color.black);
            ve.AddLine();
            ve.AddValue("MG malfunctions - Fire Lane removed");

            supportWeapon.RemoveFireLane();
            supportWeapon.Refresh();
        }
        else
        {
            InfantryFireTableResult ifResult = ww2t.infantryFireTable.GetResult(fpValue, dr0, drm.result);

            List<Unit> unitsToAttack = new List<Unit>(ms.GetUnits());
            FireAttackResolution resolution = new FireAttackResolution(ww2t, ifResult, unitsToAttack);
            ms.SyncUnits(resolution.resultingUnits);

            ve.AddValue(ifResult.result.ToUpper() + "/" + ifResult.number.ToString(), Color.blue);
            ve.AddLine();
            ve.AddValue(fpValue.ToString() + " FP", Color.red);
            ve.AddValue("DR (" + dr.result[0] + "," + dr.result[1] + "), " + dr0 + (drm.result < 0 ? " -" : " +") + Mathf.Abs(drm.result) + " DRM = ", Color.black);
            ve.AddValue(result.ToString(), Color.black);
            ve.AddLine();
            ve.AddValue("KIA " + resolution.unitsEliminated.ToString(), Color.red);
            ve.AddValue("CR " + resolution.unitsReduced.ToString(), Color.red);
            ve.AddValue("Broken " + resolution.unitsBroken.ToString(), Color.red);
            ve.AddValue("Pinned " + resolution.unitsPinned.ToString(), Color.red);
        }

        ww2t.game.vM.Display("ShowEvent", ve);
    }

    public override void Remove()
    {
        location.RemoveFireLaneResidualFirepower(this);
        base.Remove();
    }

    /// <summary>
    /// True when the raw roll reaches breakdownNumber. The threshold drops by 2 when infantry of
    /// another nationality holds the weapon. Example: breakdown 12, held by another nationality: a
    /// roll of 10 or more malfunctions.
    /// </summary>
    private bool SWMalfunctions(int originalDR)
    {
        bool malfunction = false;

        int dr4Malfunction = 0;

        if (supportWeapon.isPossessed &&
            supportWeapon.isPossessedByInfantry.nationality != supportWeapon.nationality)
        {
            dr4Malfunction = -2;
        }

        if (originalDR >= supportWeapon.breakdownNumber + dr4Malfunction)
        {
            malfunction = true;
        }

        return malfunction;
    }



}
