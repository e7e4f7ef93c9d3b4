/*
 * Derives a gun's to-hit numbers and DRMs against a fire attack target. Only the fire group's
 * first gun and the first target location are used; that location becomes primaryTargetLocation,
 * and its hex distance from the gun, truncated to int, feeds the basic to-hit and then the
 * modified to-hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireAttackToHit {

    public int basicToHit;
    public int modifiedToHit;

    public DRM firerBasedDRM;
    public float bestTargetBasedDRM;

    WW2T ww2t;
    FireAttack fireAttack;
    FireGroup fireGroup;
    Gun gun;
    public Location primaryTargetLocation;

    public FireAttackToHit(FireAttack fireAttack_, FireGroup fireGroup_, WW2T ww2t_) {

        fireAttack = fireAttack_;
        fireGroup = fireGroup_;
        ww2t = ww2t_;
        gun = fireGroup.guns[0];

        // Find distance
        float distanceFromTargetLocationToGun = 0;
        foreach (KeyValuePair<Location, FireAttackTargetLocation> kvp in fireAttack.target.fireAttackTargetLocations) {
            // The break makes this run once, so Max against 0 just takes that distance; dictionary
            // enumeration order decides which location comes first.
            distanceFromTargetLocationToGun = Mathf.Max(distanceFromTargetLocationToGun, gun.hex.DistanceFrom(kvp.Key.hex));
            primaryTargetLocation = kvp.Key;
            break;
        }

        // To Hit
        basicToHit = ToHitTable.GetBasicToHit(gun.nationality, (int)distanceFromTargetLocationToGun, gun);
        modifiedToHit = ToHitTable.GetModifiedToHit(basicToHit, (int)distanceFromTargetLocationToGun, gun);

        // DRM

        firerBasedDRM = ToHitTable.GetFirerBasedDRM(fireAttack, fireGroup, ww2t, primaryTargetLocation);
        bestTargetBasedDRM = ToHitTable.GetTargetBasedDRM(fireAttack, fireGroup, ww2t);
    }
}
