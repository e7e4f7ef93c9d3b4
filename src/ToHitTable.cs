/// <summary>
/// Computes to-hit numbers and dice-roll modifiers for gun fire. GetRangeIndex turns a range into a
/// band of six: 20 gives 3, and anything past 54 gives 9. The basic and modified to-hit both read
/// that band's column of their tables. Firer modifiers are collected into a new DRM from the fire
/// group's first gun. Target modifiers are written onto each target location or its units, with
/// line of sight cached per location pair in a freshly cleared l2lLOS. The lowest combined result
/// is returned, or 0 when no target set one.
/// </summary>
public class ToHitTable
{
    // --- constructor ---

    public ToHitTable()
    {
    }

    static int[] TARGET_TYPE_INFANTRY_RED = new int[] {  8,  6,  5,  4,  3,  2,  1,  0, -1, -2 };
    static int[] TARGET_TYPE_AREA         = new int[] {  7,  7,  8,  8,  7,  7,  6,  6,  5,  5 };

    static int[] MOD_BARREL_LENGTH_SHORT  = new int[] {  0,  0, -1, -1, -1, -1, -1, -1, -1, -1 };
    static int[] MOD_AMMO_SMOKE           = new int[] {  2,  2,  0,  0,  0,  0,  0,  0,  0,  0 };

    static int[] CA_CHANGE_NT             = new int[] {  3,  4,  5 };
    
    public static int GetBasicToHit(string nationality, int range, Gun gun)
    {
        int toHit = 0;
        if (nationality == Scenario.NATIONALITY_RUSSIAN)
        {
            if (gun.wouldBeTargetType == Gun.TARGET_INFANTRY)
            {
                toHit = ToHitTable.TARGET_TYPE_INFANTRY_RED[ToHitTable.GetRangeIndex(range)];
            }
            else if (gun.wouldBeTargetType == Gun.TARGET_AREA)
            {
                toHit = ToHitTable.TARGET_TYPE_AREA[ToHitTable.GetRangeIndex(range)];
            }
        }

        return toHit;
    }

    public static int GetModifiedToHit(int basicToHit, int range, Gun gun)
    {
        int toHit = basicToHit;
        if (gun.barrelLength == Gun.BARREL_LENGTH_SHORT)
        {
            toHit = toHit + ToHitTable.MOD_BARREL_LENGTH_SHORT[ToHitTable.GetRangeIndex(range)];
        }
        if(gun.wouldBeAmmo == Gun.AMMO_SMOKE)
        {
            toHit = toHit + ToHitTable.MOD_AMMO_SMOKE[ToHitTable.GetRangeIndex(range)];
        }

        return toHit;
    }

    public static DRM GetFirerBasedDRM(FireAttack fireAttack, FireGroup fireGroup, WW2T ww2t, Location targetLocation)
    {
        DRM drm = new DRM();
                
        Gun gun = fireGroup.guns[0];
        int changeInFacing = gun.coveredArc.GetFacingChange(targetLocation);
        if (changeInFacing > 0 && gun.isNT)
        {
            float caChangeValue = CA_CHANGE_NT[changeInFacing - 1];
            if (gun.hex.IsBuilding() || gun.hex.IsWood())
            {
                caChangeValue *= 2;
            }
            drm.AddModifier(DRModifier.TO_HIT_CA_CHANGE(caChangeValue));
        }

        if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCING_FIRE && !fireGroup.guns[0].isBoundingFire)
        {
            float normalAfValue = 2;
            if (gun.hex.IsBuilding() || gun.hex.IsWood())
            {
                normalAfValue = 3;
            }
            drm.AddModifier(DRModifier.TO_HIT_AFPH_NORMAL(normalAfValue));
        }
        if (gun.isPossessedByInfantry.isPinned) 
        {
            drm.AddModifier(DRModifier.PINNED(2));
        }
        if (gun.hex == targetLocation.hex) 
        {
            float fireWithinHexValue = 2;
            if (gun.hex.IsBuilding() || gun.hex.IsWood())
            {
                fireWithinHexValue = 4;
            }
            drm.AddModifier(DRModifier.TO_HIT_FIRE_WITHIN_HEX(fireWithinHexValue));
        }
        if (fireAttack.intensiveFireUsed) 
        {
            drm.AddModifier(DRModifier.TO_HIT_INTENSIVE_FIRE());
        }
        bool isCapturedUse = false;
        if (gun.isPossessedByInfantry.nationality != gun.nationality)
        {
            isCapturedUse = true;
        }
        bool isQualifiedUse = true;
        if (!gun.isPossessedByInfantry.Is(typeof(Crew)))
        {
            isQualifiedUse = false;
        }
        if (isCapturedUse)
        {
            drm.AddModifier(DRModifier.TO_HIT_CAPTURED_USE(DRModifier.TO_HIT_CAPTURED_USE_VALUE));
        }
        if (!isQualifiedUse)
        {
            drm.AddModifier(DRModifier.TO_HIT_NON_QUALIFIED_USE(DRModifier.TO_HIT_NON_QUALIFIED_USE_VALUE));
        }
        if (gun.isPossessedByInfantry.isExhausted)
        {
            drm.AddModifier(DRModifier.CX());
        }

        return drm;
    }

    public static float GetTargetBasedDRM(FireAttack fireAttack, FireGroup fireGroup, WW2T ww2t)
    {
        Gun gun = fireGroup.guns[0];
        FireGroupFP firePower = fireGroup.fireGroupFPs[0];
        float minDRM = 1000;

        fireAttack.l2lLOS = new System.Collections.Generic.Dictionary<Location, System.Collections.Generic.Dictionary<Location, LineOfSight>>();

        foreach (System.Collections.Generic.KeyValuePair<Location, FireAttackTargetLocation> pair in fireAttack.target.fireAttackTargetLocations) 
        {
            if (gun.wouldBeTargetType != Gun.TARGET_AREA) 
            {
                float range = gun.hex.DistanceFrom(pair.Key.hex);

                if (range == 1) 
                {
                    pair.Value.drm.AddModifier(DRModifier.TO_HIT_POINT_BLANK_FIRE(-2));
                }
                else if (range == 2)
                {
                    pair.Value.drm.AddModifier(DRModifier.TO_HIT_POINT_BLANK_FIRE(-1));
                }
            }
            
            LineOfSight los;
            if (fireAttack.l2lLOS.ContainsKey(gun.location))
            {
                if (fireAttack.l2lLOS[gun.location].ContainsKey(pair.Key))
                {
                    los = fireAttack.l2lLOS[gun.location][pair.Key];
                }
                else 
                {
                    los = fireAttack.DetermineLOS(gun.location, fireAttack, pair.Value, gun.isPossessedByInfantry);
                    fireAttack.l2lLOS[gun.location].Add(pair.Key, los);
                }
            }
            else
            {
                fireAttack.l2lLOS.Add(gun.location, new System.Collections.Generic.Dictionary<Location, LineOfSight>());
                los = fireAttack.DetermineLOS(gun.location, fireAttack, pair.Value, gun.isPossessedByInfantry);
                fireAttack.l2lLOS[gun.location].Add(pair.Key, los);
            }
            fireGroup.SetLOSFlag(los);

            if (!los.hasLOS)
            {
                firePower.SetFPModifier(pair.Value, FPModifier.NO_LOS());
            }

            if (pair.Value.units.Count == 0)
            {
                float tem = pair.Value.tooltipDRM.GetModifier(DRModifier.TEM_NAME);

                if (gun.isPossessedByInfantry.location.terrain.Is(typeof(FactoryBuilding))) 
                {
                    FactoryBuilding factoryBuilding = (FactoryBuilding)gun.isPossessedByInfantry.location.terrain;
                    if (pair.Key.terrain == factoryBuilding)
                    {
                        tem = pair.Key.GetTEM(true);
                    }
                }

                pair.Value.drm.SetModifier(DRModifier.TEM(tem));
                minDRM = UnityEngine.Mathf.Min(pair.Value.drm.result, minDRM);
            }
            else
            {
                foreach (FireAttackTargetUnit pair2 in pair.Value.units)
                {
                    if (los.hindranceDRM != 0)
                    {
                        pair2.drm.SetModifier(DRModifier.HINDRANCE(los.hindranceDRM));
                        fireGroup.hindranceDRM = UnityEngine.Mathf.Max(fireGroup.hindranceDRM, los.hindranceDRM);
                    }
                    pair2.drm.SetModifier(DRModifier.TEM(0));
                    float losDependentTEM = pair2.losDependentDRM.GetModifier(DRModifier.TEM_NAME);

                    if (gun.isPossessedByInfantry.location.terrain.Is(typeof(FactoryBuilding))) 
                    {
                        FactoryBuilding factoryBuilding = (FactoryBuilding)gun.isPossessedByInfantry.location.terrain;
                        if (pair2.unit.location.terrain == factoryBuilding)
                        {
                            losDependentTEM = pair2.losDependentDRM.GetModifier(DRModifier.TEM_FACTORY_NAME);
                        }
                    }

                    if (pair2.losDependentDRM.GetModifier(DRModifier.TEM_WA_NAME) != 0 && los.wallHedgeTEM != 0)
                    {
                        losDependentTEM = pair2.losDependentDRM.GetModifier(DRModifier.TEM_WA_NAME);
                    }
                    else if (pair2.losDependentDRM.GetModifier(DRModifier.TEM_ENTRENCHED_NAME) != 0)
                    {
                        losDependentTEM = 2;
                    }

                    if (pair.Value.tooltipDRM.GetModifier(DRModifier.FFMO_NAME) < 0 && los.hindranceDRM == 0 && losDependentTEM == 0 && ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT)
                    {
                        pair2.drm.SetModifier(DRModifier.FFMO());
                    }
                    
                    pair2.drm.SetModifier(DRModifier.TEM(losDependentTEM));
                    
                    if (pair2.unit.location.HasAcquired()) 
                    {
                        foreach (Acquired acquired in pair2.unit.location.GetAcquireds())
                        {
                            if (acquired.gun == gun) 
                            {
                                if (acquired.type == AcquiredType.Area || pair2.unit.IsKnownEnemy(gun.isPossessedByInfantry)) 
                                {
                                    pair2.drm.AddModifier(DRModifier.TARGET_ACQUIRED(acquired.drm));
                                    break;
                                }
                            }
                        }
                    }
                    if (pair2.fpm.HasModifier(FPModifier.CONCEALED_NAME))
                    {
                        pair2.drm.AddModifier(DRModifier.TO_HIT_CONCEALED());
                    }
                    minDRM = UnityEngine.Mathf.Min(pair2.drm.result + pair.Value.drm.result, minDRM);
                }
            }
        }

        if (minDRM == 1000)
        {
            minDRM = 0;
        }

        return minDRM;
    }
    
    static int GetRangeIndex(int range)
    {
        int index = 9;
        if (range <= 6)
        {
            index = 0;   
        }
        else if (range <= 12)
        {
            index = 1;   
        }
        else if (range <= 18)
        {
            index = 2;   
        }
        else if (range <= 24)
        {
            index = 3;   
        }
        else if (range <= 30)
        {
            index = 4;   
        }
        else if (range <= 36)
        {
            index = 5;   
        }
        else if (range <= 42)
        {
            index = 6;   
        }
        else if (range <= 48)
        {
            index = 7;   
        }
        else if (range <= 54)
        {
            index = 8;   
        }
        return index;
    }
}
