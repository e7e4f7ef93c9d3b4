using UnityEngine;

/// <summary>
/// Representes the line of sight from any number of firers to any number of targets.
/// </summary>
public class FireAttackLineOfSight {

    public LineOfSight los;

    /// <summary>
    /// Only keeps the given LineOfSight. Nothing is computed here.
    /// </summary>
    public FireAttackLineOfSight(LineOfSight los_) {
        los = los_;
    }
}
