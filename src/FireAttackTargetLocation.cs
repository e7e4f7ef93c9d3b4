/*
 * Groups the target units found in one location. drm collects modifiers added by FireAttackTarget,
 * while tooltipDRM gathers FFMO, TEM and FFNAM entries for display. Each added unit is wrapped in
 * a FireAttackTargetUnit, and the crest flag records whether any added unit has crest status.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireAttackTargetLocation {

    public Location location;
    public List<FireAttackTargetUnit> units;
    public DRM drm;
    public DRM tooltipDRM;
    public bool containsUnitsInCrestPosition;
    private FireAttackTarget fireAttackTarget;

    public FireAttackTargetLocation(Location location_, FireAttackTarget fireAttackTarget_) {
        fireAttackTarget = fireAttackTarget_;
        location = location_;
        drm = new DRM();
        units = new List<FireAttackTargetUnit>();

        // Tooltip
        // # FFMO
        tooltipDRM = new DRM(); // Tooltip
        // Reads ww2t through the owning target's fireAttack, which must therefore be set before
        // the first location is created.
        if (fireAttackTarget.fireAttack.ww2t.terrainChart.GetFFMO(location) < 0) {
            tooltipDRM.SetModifier(DRModifier.FFMO());
        }
        tooltipDRM.SetModifier(DRModifier.TEM(location.GetTEM()));
    }

    public void AddUnit(Unit u) {

        // ## Status of containing units
        if (u.hasCrestStatus && !containsUnitsInCrestPosition) {
            containsUnitsInCrestPosition = true;
        }

        FireAttackTargetUnit fATU = new FireAttackTargetUnit(fireAttackTarget, u, location);
        units.Add(fATU);

        // Tooltip
        // ## FFNAM
        float fFNAM_DRM = fATU.drm.GetModifier(DRModifier.FFNAM_NAME);
        // FFNAM is shown once any single unit carries a negative FFNAM modifier.
        if (fFNAM_DRM < 0) {
            tooltipDRM.SetModifier(DRModifier.FFNAM());
        }
    }
}
