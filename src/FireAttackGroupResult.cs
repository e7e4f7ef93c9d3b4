/*
 * Holds the outcome of one fire group's attack on one target location: the fire table result, the
 * targeted location and units, the firer and target modifiers, and the resulting fire power.
 * FireAttackResolution reads result, fireAttackTargetLocation and targetUnits to choose between
 * rubbling the location and applying the result to its units.
 */
using System.Collections.Generic;

public class FireAttackGroupResult {

    public List<FireAttackTargetUnit> targetUnits;
    public List<FireGroupFP> fireGroupFPs;
    public InfantryFireTableResult result;
    public FireAttackTargetLocation fireAttackTargetLocation;

    public FPM firerGroupFPM = null;
    public FPM firerGroupLocationFPM = null;
    public DRM firerGroupDRM = null;
    public FPM targetGroupFPM = null;
    public DRM targetGroupDRM = null;
    public float fp;

    public FireAttackGroupResult(List<FireAttackTargetUnit> targetUnits_, InfantryFireTableResult result_, FireAttackTargetLocation fireAttackTargetLocation_, FPM firerGroupFPM_, FPM firerGroupLocationFPM_, DRM firerGroupDRM_, FPM targetGroupFPM_, DRM targetGroupDRM_, List<FireGroupFP> fireGroupFPs_, float fp_) {
        targetUnits = targetUnits_;
        result = result_;
        fireAttackTargetLocation = fireAttackTargetLocation_;
        firerGroupFPM = firerGroupFPM_;
        firerGroupLocationFPM = firerGroupLocationFPM_;
        firerGroupDRM = firerGroupDRM_;
        targetGroupFPM = targetGroupFPM_;
        targetGroupDRM = targetGroupDRM_;
        fireGroupFPs = fireGroupFPs_;
        fp = fp_;
    }
}
