// kind of a fire attack (FireAttack.type); a Prep Fire attack is the standard (or weapon overrun) attack
public enum FireAttackType
{
    PrepFire,
    /// <summary>
    /// Same value as PrepFire, so the two names cannot be told apart at runtime.
    /// </summary>
    StandardOrWeaponOverrun = PrepFire,
    FirstFire,
    FinalFire,
    AdvancingFire,
    ThrownDC,
    ThrownDCResponse,
    PlacedDC
}
