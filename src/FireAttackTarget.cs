/*
 * Collects the units and locations a fire attack hits, keyed by location, for a normal attack on
 * chosen locations, a simplified snapshot of one location, or a snapshot of a moving stack that
 * may be bypassing or aimed at a hex vertex or side. Every unit goes through AddUnit, which files
 * it under its LOS location and creates the FireAttackTargetLocation on demand; that object builds
 * a FireAttackTargetUnit per unit. fireAttack and the bypass and aim flags must be set before the
 * first unit is added, because those objects read them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents all locations being fired upon and their units
/// </summary>
public class FireAttackTarget {

    public List<Unit> attackedUnits;
    /// <summary>
    /// One entry per location, including empty chosen locations and LOS locations that need not be
    /// among the chosen ones.
    /// </summary>
    public Dictionary<Location, FireAttackTargetLocation> fireAttackTargetLocations;
    public VertexDirection hexVertexAimedAt;
    public Direction snapShotHexSide;
    public bool isAimedAtHexVertex;
    public bool isAimedAtHexSide;
    public bool attackedUnitsBypassing;
    public bool attackedUnitsBypassingRowhouse;
    public List<int> bypassedHexSides;
    public MovingStack movingStack; // If targets are moving stack
    public FireAttack fireAttack;

    /// <summary>
    /// Default case
    /// </summary>
    public FireAttackTarget(FireAttack fireAttack_, string actor, List<Location> locations, ref bool canDo, ref string tooltip) {
        fireAttack = fireAttack_;
        attackedUnits = new List<Unit>();
        fireAttackTargetLocations = new Dictionary<Location, FireAttackTargetLocation>();

        // Nothing is collected if canDo is false on entry. An own unit sets the tooltip, clears
        // canDo and ends both loops, while units added before it stay.
        if (canDo) {

            foreach (Location l in locations) {
                List<Unit> units = l.GetUnits();
                if (units.Count == 0) {
                    AddLocation(l);
                } else {
                    foreach (Unit u in units) {
                        if (!attackedUnits.Contains(u)) {
                            if (u.owner == actor) {
                                tooltip = Tooltip.TOOLTIP_OWN_UNITS;
                                canDo = false;
                                break;
                            } else {
                                AddUnit(u);
                            }
                        }
                    }
                }
                if (!canDo)
                    break;
            }
        }
    }

    /// <summary>
    /// Snapshot AoF from moving stack simplified version
    /// </summary>
    public FireAttackTarget(FireAttack fireAttack_, string actor, ref bool canDo, ref string tooltip, MovingStack movingStack_, Location location) {

        // Takes every unit of the one location with no owner check and with canDo and tooltip
        // untouched; as no flags are set, GetLOSLocation receives false.
        fireAttack = fireAttack_;
        attackedUnits = new List<Unit>();
        movingStack = movingStack_;
        fireAttackTargetLocations = new Dictionary<Location, FireAttackTargetLocation>();

        List<Unit> units = location.GetUnits();
        foreach (Unit u in units) {
            if (!attackedUnits.Contains(u)) {
                AddUnit(u);
            }
        }
    }

    /// <summary>
    ///  Snapshot AoF from moving stack
    /// </summary>
    public FireAttackTarget(FireAttack fireAttack_, string actor, MovingStack movingStack_, List<Location> locations, bool isAimedAtHexVertex_, VertexDirection hexVertexAimedAt_, bool isAimedAtHexSide_, Direction hexSideAimedAt_) {

        fireAttack = fireAttack_;

        attackedUnits = new List<Unit>();
        movingStack = movingStack_;
        fireAttackTargetLocations = new Dictionary<Location, FireAttackTargetLocation>();

        // Flags are picked in priority: a bypass in the last move, then a row house bypass when
        // aiming at a vertex, then aiming at a hex side. They are set before the units, since
        // AddUnit passes them to GetLOSLocation.
        if (movingStack.HasBypassedDuringLastMove()) {
            attackedUnitsBypassing = true;
            bypassedHexSides = movingStack.GetBypassedHexSidesOfLastMove();

            if (isAimedAtHexVertex_) {
                isAimedAtHexVertex = true;
                hexVertexAimedAt = hexVertexAimedAt_;
            }
        } else if (movingStack.HasBypassedRowHouseDuringLastMove() && isAimedAtHexVertex_) {
            attackedUnitsBypassingRowhouse = true;
            isAimedAtHexVertex = true;
            hexVertexAimedAt = hexVertexAimedAt_;
        } else if (isAimedAtHexSide_) {
            isAimedAtHexSide = true;
            snapShotHexSide = hexSideAimedAt_;
        }

        foreach (Unit u in movingStack.GetUnits()) {
            AddUnit(u);
        }

        // The check is needed because Dictionary.Add throws on a key a unit has already created.
        foreach (Location l in locations) {
            if (!fireAttackTargetLocations.ContainsKey(l)) {
                AddLocation(l);
            }
        }
    }

    private void AddLocation(Location l) {
        fireAttackTargetLocations.Add(l, new FireAttackTargetLocation(l, this));
    }

    /// <summary>
    /// Spotting for bypassing Stack
    /// </summary>
    private void AddUnit(Unit u) {

        attackedUnits.Add(u);

        // The three flags are combined with a non-short-circuit OR into the single argument, and
        // the returned location is the key the unit is filed under.
        Location bypassingLocation = u.GetLOSLocation(attackedUnitsBypassingRowhouse | attackedUnitsBypassing | isAimedAtHexSide); // Target from GetLOSLocation

        if (!fireAttackTargetLocations.ContainsKey(bypassingLocation)) // Target from GetLOSLocation
        {
            AddLocation(bypassingLocation);
        }

        fireAttackTargetLocations[bypassingLocation].AddUnit(u); // Target from GetLOSLocation

        // FT operator attacked
        int ftOrientedWithUnit = FireAttack.IsFTOperatorAttacked(u);
        // A positive count is negated into an FT_VULNERABILITY modifier on the location's drm, so
        // 1 becomes -1.
        if (ftOrientedWithUnit > 0) {
            fireAttackTargetLocations[bypassingLocation].drm.AddModifier(DRModifier.FT_VULNERABILITY(-ftOrientedWithUnit)); // Target from GetLOSLocation
        }
    }
}
