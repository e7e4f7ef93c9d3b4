/*
 * Residual firepower left in a location attacks the last moving stack in its hex. Resolve builds
 * the dice roll modifier from terrain, flamethrower operators and non-assaulting units, then rolls
 * two dice. It reads the infantry fire table, applies the result to the stack's units and shows
 * the outcome as an event. The counter registers with its location on initialization and detaches
 * before the base removal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class ResidualFirepower : MapCounter
{

    public float fp;

    public ResidualFirepower() : base()
    {

    }

    public ResidualFirepower(float fp_, int locationID_) : base()
    {
        fp = fp_;
        locationID = locationID_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();

        location.AddResidualFirepower(this);

        Refresh();
    }

    public void SetNewFP(float fp_)
    {
        fp = fp_;
    }

    public void Resolve()
    {

        // A moving stack must exist at this hex; the attack uses the location the stack last
        // entered, not this counter's own location.
        MovingStack ms = ww2t.scenario.GetLastMovingStackAtHex(location.hex);
        Location l = ms.GetLastLocation();

        float fpValue = fp;

        DRM drm = new DRM();

        // apply FFMO if true
        float ffmo = ww2t.terrainChart.GetFFMO(l);
        // The FFMO modifier is set only when the terrain chart returns a nonzero value for that
        // location.
        if (ffmo != 0)
        {
            drm.SetModifier(DRModifier.FFMO());
        }

        // add the DRM of the Terrain Effects Chart
        drm.SetModifier(DRModifier.TEM(l.GetTEM()));

        // add a DRM when a stack member is/are a FT operator
        foreach(Unit u in ms.GetUnits())
        {
            int ftOperatorLevel = FireAttack.IsFTOperatorAttacked(u);
            if (ftOperatorLevel != 0)
            {
                drm.AddModifier(DRModifier.FT_VULNERABILITY(-ftOperatorLevel));
            }

            // add DRM when a unit didn't move but attacked
            if (!u.isAssaulting)
                drm.SetModifier(DRModifier.FFNAM());
        }

        // The fire table gets the raw dice sum and the modifier separately; for example, dice 3
        // and 4 with a -1 modifier give dr0 7 and result 6.
        DiceRoll dr = ww2t.dice.Roll(2, 1, 6);
        int dr0 = dr.sum;
        float result = dr0 + drm.result;

        InfantryFireTableResult ifResult = ww2t.infantryFireTable.GetResult(fpValue, dr0, drm.result);
        ww2t.game.vM.Log("DRM Debug "+drm.GetDebug());

        // The units are copied into a new list; the resolution works on that list, and the stack
        // is then synced from the same list.
        List<Unit> unitsToAttack = new List<Unit>(ms.GetUnits());
        FireAttackResolution resolution = new FireAttackResolution(ww2t, ifResult, unitsToAttack);
        ms.SyncUnits(unitsToAttack);

        ViewEvent ve = new ViewEvent();
        ve.AddLocation(l);

        // AddLine returns the index of the new line, and each AddValue call uses it to place its
        // text on that line.
        int k = ve.AddLine();
        ve.AddValue(k, "Residual FP", Color.red);
        ve.AddValue(k, ifResult.result.ToUpper() + "/" + ifResult.number.ToString(), Color.blue);

        k = ve.AddLine();
        ve.AddValue(k, fpValue.ToString() + " FP", Color.red);
        // The sign is written out before the absolute value, so the example above reads "DR (3,4),
        // 7 -1 DRM = " followed by 6.
        ve.AddValue(k, "DR (" + dr.result[0] + "," + dr.result[1] + "), " + dr0 + (drm.result < 0 ? " -" : " +") + Mathf.Abs(drm.result) + " DRM = ", Color.black);
        ve.AddValue(k, result.ToString(), Color.black);

        k = ve.AddLine();
        ve.AddValue(k, "KIA " + resolution.unitsEliminated.ToString(), Color.red);
        ve.AddValue(k, "CR " + resolution.unitsReduced.ToString(), Color.red);
        ve.AddValue(k, "Broken " + resolution.unitsBroken.ToString(), Color.red);
        ve.AddValue(k, "Pinned " + resolution.unitsPinned.ToString(), Color.red);

        ww2t.game.vM.Display("ShowEvent", ve);
    }

    public override void Remove()
    {
        location.RemoveResidualFirepower();
        base.Remove();
    }

}
