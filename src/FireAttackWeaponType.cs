// what fires (FireAttack.weaponType): infantry and support weapons on the IFT, or a gun's ordnance with a To Hit
public enum FireAttackWeaponType
{
    /// <summary>
    /// First member, so an unset weaponType reads as SmallArms.
    /// </summary>
    SmallArms,
    Ordnance
}
