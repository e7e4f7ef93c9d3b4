/*
 * Resolves one fire attack: it rolls the dice, works out the results for each target location and
 * grouping of firers and targets, and reports, stores and follows up on them. The setup methods
 * build the target and decide spraying fire, then TestValidity checks the fire group and picks
 * small arms or ordnance. After that, one of the Execute methods rolls, probes snipers and calls
 * ComputeIFTResult. ComputeIFTResult fills groupResults and the LOS cache and builds the
 * resolution, and ShowEvent and LeaveResidualFirepower both read these. Weapons that fail their
 * breakdown check are gathered in breakdownWeapons, and RandomSelectMalfunctionedWeapons later
 * decides which of them actually malfunction.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Holds both the setup state (target, weapon type, the flags for declared options) and the outcome
/// state (the dice roll, the per-group results, the resolution) of a single attack, so one instance
/// should serve one attack.
/// </summary>
public class FireAttack
{
    public WW2T ww2t;
    public FireAttackTarget target;
    public FireAttackType type;
    public FireAttackWeaponType weaponType;
    public FireAttackResolution resolution;
    public FireAttackToHit toHit;
    
    /// <summary>
    /// The latest two-dice roll made by an Execute method; ShowEvent prints its two individual
    /// results.
    /// </summary>
    public DiceRoll diceRoll;
    [XmlIgnore]
    public Dictionary<Location, Dictionary<Location, LineOfSight>> l2lLOS; //from location to location
    /// <summary>
    /// Weapons whose breakdown check failed. Adding one here does not malfunction it;
    /// RandomSelectMalfunctionedWeapons does that.
    /// </summary>
    public List<Weapon> breakdownWeapons;
    /// <summary>
    /// The unmodified dice sum. The breakdown checks compare against it, and ShowEvent adds each
    /// group's DRM to it to show the final DR.
    /// </summary>
    public int originalDR;
    public bool isThrowingDCAttackerAttackedAsWell;
    public bool isFireLaneDeclared;
    public bool isCowering; //for directed by infantry
    public bool subsequentFirstFireUsed;
    public bool finalProtectiveFireUsed;
    public bool intensiveFireUsed;
    public bool sprayingFireUsed;

    /// <summary>
    /// Filled only when an undirected group rolls doubles;
    /// IsUnitToBeMarkedWithFireCounterDueToCowering answers from this list.
    /// </summary>
    private List<Unit> unitsToBeMarkedWithFireCounterDueToCowering;

    /// <summary>
    /// One entry per pairing of firer DRM group with target FP/DRM group for each target location.
    /// It stays null until ComputeIFTResult runs, so ShowEvent and LeaveResidualFirepower must come
    /// after an Execute method.
    /// </summary>
    private List<FireAttackGroupResult> groupResults;

    public FireAttack(WW2T ww2t_, FireAttackType fireAttackType_)
    {
        ww2t = ww2t_;
        type = fireAttackType_;
        breakdownWeapons = new List<Weapon>();
        unitsToBeMarkedWithFireCounterDueToCowering = new List<Unit>();
        isCowering = false;
    }

    /// <summary>
    /// Resolves a small-arms attack. Concealment is probed first for every firing MMC and leader
    /// and for the holder of each support weapon. Then the dice are rolled, the sniper probe runs,
    /// cowering is checked, the IFT results are computed and each cached LOS is drawn.
    /// </summary>
    public void Execute(FireGroup fireGroup)
    {
        List<Unit> unitsToBeProbed = new List<Unit>(fireGroup.mmcs.ToArray());
        unitsToBeProbed.AddRange(fireGroup.leaders.ToArray());
        // A support weapon's holder may already be in the list as an MMC or leader, so the
        // Contains check keeps it from being added twice.
        foreach (SupportWeapon sw in fireGroup.sws)
        {
            if (unitsToBeProbed.Contains(sw.isPossessedByInfantry) == false)
            {
                unitsToBeProbed.Add(sw.isPossessedByInfantry);
            }
        }
        ConcealmentCheck cc = new ConcealmentCheck(ww2t);
        cc.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(unitsToBeProbed, true, false, false);
        cc.RequestRevealEvent(unitsToBeProbed, ww2t.scenario.actor, ww2t.scenario.GetOtherSide(ww2t.scenario.actor));

        // A new roll replaces diceRoll and originalDR. Anything that reads them, such as the
        // support-weapon breakdown check, must run after this.
        diceRoll = ww2t.dice.Roll(2, 1, 6); 
        originalDR = diceRoll.sum;

        // The sniper probe uses the unmodified sum and the first fire-group location, so
        // fireGroup.locations must not be empty.
        WW2TSniperEvent.Probe(ww2t, fireGroup.side, originalDR, fireGroup.locations[0]);

        // Cowering only applies to groups not directed by a leader, and only on doubles. It then
        // shifts the IFT lookup one column (-1) and randomly picks MMCs to mark with fire
        // counters.
        if (fireGroup.isDirectedByLeader == false)
        {
            if (diceRoll.isDoubles)
            {
                isCowering = true;
                unitsToBeMarkedWithFireCounterDueToCowering = ww2t.dice.RandomSelectUnits(fireGroup.mmcs);
            }
        }
        ComputeIFTResult(fireGroup, originalDR, isCowering == false ? 0 : -1);
        
        // Clears the previously drawn LOS lines, then draws one for every
        // firing-location/target-location pair cached during this attack.
        ww2t.game.vM.Display("ClearLineOfSights", null);
        foreach (KeyValuePair<Location, Dictionary<Location, LineOfSight>> KVP1 in l2lLOS)
        {
            foreach (KeyValuePair<Location, LineOfSight> KVP2 in KVP1.Value)
            {
                ww2t.game.vM.Display("ShowLOS", new object[1] { KVP2.Value });
            }
        }
    }

    /// <summary>
    /// Resolves a gun attack: no concealment check, no cowering shift and no LOS drawing. A LOS is
    /// only built for small arms, so l2lLOS stays empty here.
    /// </summary>
    public void ExecuteOrdnance(FireGroup fireGroup)
    {
        diceRoll = ww2t.dice.Roll(2, 1, 6); 
        originalDR = diceRoll.sum;

        WW2TSniperEvent.Probe(ww2t, fireGroup.side, originalDR, fireGroup.locations[0]);
      
        ComputeIFTResult(fireGroup, originalDR, 0);
    }

    /// <summary>
    /// Resolves a demolition-charge detonation. Only a thrown DC reveals concealed firers. The
    /// first support weapon in the group gets its breakdown check against this roll before the
    /// results are computed.
    /// </summary>
    public void ExecuteDC(FireGroup fireGroup)
    {
        if ((type == FireAttackType.ThrownDC))
        {
            List<Unit> unitsToBeProbed = new List<Unit>(fireGroup.mmcs.ToArray());
            unitsToBeProbed.AddRange(fireGroup.leaders.ToArray());
            foreach (SupportWeapon sw in fireGroup.sws)
            {
                if (unitsToBeProbed.Contains(sw.isPossessedByInfantry) == false)
                {
                    unitsToBeProbed.Add(sw.isPossessedByInfantry);
                }
            }
            ConcealmentCheck cc = new ConcealmentCheck(ww2t);
            cc.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(unitsToBeProbed, true, false, false);
            cc.RequestRevealEvent(unitsToBeProbed, ww2t.scenario.actor, ww2t.scenario.GetOtherSide(ww2t.scenario.actor));
        }

        diceRoll = ww2t.dice.Roll(2, 1, 6); 
        originalDR = diceRoll.sum;

        WW2TSniperEvent.Probe(ww2t, fireGroup.side, originalDR, fireGroup.locations[0]);
        // Assumes sws has at least one entry, the charge itself. The check adds it to
        // breakdownWeapons when it fails but does not malfunction it here.
        CheckForMalfunctionedSupportWeapon(fireGroup.sws[0]);
        ComputeIFTResult(fireGroup, originalDR, 0);

        ww2t.game.vM.Display("ClearLineOfSights", null);
    }

    /// <summary>
    /// Builds groupResults. For each target location it groups firers by their fixed DRM and target
    /// units by their FP and DRM modifiers, and does one IFT lookup for every pairing. For example,
    /// firers with DRM 0 and +1 against units all at FP 1 and DRM +2 give two results, each using
    /// the summed FP of one firer group.
    /// </summary>
    private void ComputeIFTResult(FireGroup fireGroup, float originalDR, int shiftColumn)
    {
        // Both collections are rebuilt on every call, so results and LOS from a previous
        // computation never carry over.
        groupResults = new List<FireAttackGroupResult>();
        l2lLOS = new Dictionary<Location, Dictionary<Location, LineOfSight>>();
        foreach (KeyValuePair<Location, FireAttackTargetLocation> targetLocation in target.fireAttackTargetLocations)
        {
            // The animation only depends on weapon and attack type: ordnance and every DC type
            // show an explosion, anything else shows small-arms fire.
            if ((weaponType == FireAttackWeaponType.Ordnance) || (type == FireAttackType.ThrownDC) || (type == FireAttackType.ThrownDCResponse)
                || (type == FireAttackType.PlacedDC))
            {
                ShowExplosion(targetLocation.Key);
            } else
            {
                ShowSmallArms(targetLocation.Key);
            }
            // Key is a firer's DRM against this location; value is the firers sharing that DRM,
            // whose FP is summed for one lookup.
            Dictionary<float, List<FireGroupFP>> fixedDRMFireGroupFPs = new Dictionary<float, List<FireGroupFP>>();
            // Outer key is a target unit's FP modifier result, inner key its DRM result; units
            // sharing both are attacked by the same lookup.
            Dictionary<float, Dictionary<float, List<FireAttackTargetUnit>>> unitFPsAndDRMs = 
                new Dictionary<float, Dictionary<float, List<FireAttackTargetUnit>>>();
            foreach (FireGroupFP fireGroupFP in fireGroup.fireGroupFPs)
            {
                LineOfSight los = null;
                // Holds the LOS hindrance. Later on it also acts as the no-hindrance condition for
                // FFMO.
                float toolAndMordantDRM = 0;
                if (weaponType == FireAttackWeaponType.SmallArms)
                {
                    // Firers that share a LOS location reuse one cached LineOfSight per target
                    // location instead of tracing it again.
                    Location fromLocation = fireGroupFP.playerCounter.GetLOSLocation(false);
                    if (l2lLOS.ContainsKey(fromLocation) == true)
                    {
                        if (l2lLOS[fromLocation].ContainsKey(targetLocation.Key) == true)
                        {
                            los = l2lLOS[fromLocation][targetLocation.Key];
                        }
                        else
                        {
                            los = DetermineLOS(fromLocation, this, targetLocation.Value, fireGroupFP.unit);
                            l2lLOS[fromLocation].Add(targetLocation.Key, los);
                        }
                    }
                    else
                    {
                        l2lLOS.Add(fromLocation, new Dictionary<Location, LineOfSight>());
                        los = DetermineLOS(fromLocation, this, targetLocation.Value, fireGroupFP.unit);
                        l2lLOS[fromLocation].Add(targetLocation.Key, los);
                    }
                    fireGroup.SetLOSFlag(los);
                    toolAndMordantDRM = los.hindranceDRM;
                    if (toolAndMordantDRM != 0)
                    {
                        fireGroupFP.SetDRModifier(targetLocation.Value, DRModifier.HINDRANCE(toolAndMordantDRM));
                        // The group keeps the largest hindrance seen from any firer.
                        // LeaveResidualFirepower later reads the hindrance modifier from the
                        // group's drm, not this field.
                        fireGroup.hindranceDRM = Mathf.Max(fireGroup.hindranceDRM, toolAndMordantDRM);
                    }
                    // A firer without LOS gets the NO_LOS FP modifier, except in placed DC and
                    // DC-response attacks. A thrown DC can still get it.
                    if ((los.hasLOS == false) 
                        && (type != FireAttackType.PlacedDC) && (type != FireAttackType.ThrownDCResponse))
                    {
                        fireGroupFP.SetFPModifier(targetLocation.Value, FPModifier.NO_LOS());
                    }
                }
                // An empty target location still needs one lookup, so a single group at unit FP 1
                // and DRM 0 with no units is added.
                if (targetLocation.Value.units.Count == 0)
                {
                    if (unitFPsAndDRMs.ContainsKey(1) == false)
                    {
                        //when there are no units attacked, like when attacking a Rubble for instance
                        unitFPsAndDRMs.Add(1, new Dictionary<float, List<FireAttackTargetUnit>>());
                        unitFPsAndDRMs[1].Add(0, new List<FireAttackTargetUnit>());
                    }
                }
                else
                {
                    // This runs once per firer, so each unit's TEM is recomputed against the
                    // current firer's LOS. The Contains check at the end only stops duplicates
                    // under the same FP/DRM pair.
                    foreach (FireAttackTargetUnit fatu in targetLocation.Value.units)
                    {
                        if (unitFPsAndDRMs.ContainsKey(fatu.fpm.result) == false)
                        {
                            unitFPsAndDRMs.Add(fatu.fpm.result, new Dictionary<float, List<FireAttackTargetUnit>>());
                        }
                        if (weaponType == FireAttackWeaponType.SmallArms)
                        {
                            // TEM is reset to 0 first so that a value set for an earlier firer
                            // does not count in this one's DRM result.
                            fatu.drm.SetModifier(DRModifier.TEM(0));
                            float temDRM = fatu.losDependentDRM.GetModifier(DRModifier.TEM_NAME);
                            // When firer and target are in the same factory building, the factory
                            // TEM value is used instead of the normal one.
                            if ((fireGroupFP.unit != null) && fireGroupFP.unit.location.terrain.Is(typeof(FactoryBuilding)))
                            {
                                FactoryBuilding f = (FactoryBuilding)fireGroupFP.unit.location.terrain;
                                if (fatu.unit.location.terrain == f)
                                {
                                    temDRM = fatu.losDependentDRM.GetModifier(DRModifier.TEM_FACTORY_NAME);
                                }
                            }
                            // The checks are tried in order and only the first that applies
                            // replaces temDRM. Wall/hedge TEM needs the LOS to cross a wall or
                            // hedge and no DC attack type. Otherwise crest TEM is 2 only if the
                            // LOS crosses one of the unit's crest hex sides. Otherwise entrenched
                            // TEM is 2.
                            if ((fatu.losDependentDRM.GetModifier(DRModifier.TEM_WA_NAME) != 0) && (los.wallHedgeTEM != 0)
                                && (type != FireAttackType.PlacedDC) && (type != FireAttackType.ThrownDC) && (type != FireAttackType.ThrownDCResponse))
                            {
                                temDRM = fatu.losDependentDRM.GetModifier(DRModifier.TEM_WA_NAME);
                            }
                            else if (fatu.losDependentDRM.GetModifier(DRModifier.TEM_CREST_NAME) != 0)
                            {
                                foreach (HexSide hs in fatu.unit.crestHexSides)
                                {
                                    if (los.toHexSidesCrossed.Contains(hs))
                                    {
                                        temDRM = 2;
                                        break;
                                    }
                                }
                            }
                            else if (fatu.losDependentDRM.GetModifier(DRModifier.TEM_ENTRENCHED_NAME) != 0)
                            {
                                temDRM = 2;
                            }

                            // FFMO only applies when the location's tooltip DRM has a negative
                            // FFMO entry, there is no hindrance and no TEM from the checks above,
                            // it is the movement phase, and the attack is not aimed at a hex side.
                            // It is tested before the gun shield and flamethrower adjustments
                            // below.
                            if ((targetLocation.Value.tooltipDRM.GetModifier(DRModifier.FFMO_NAME) < 0) && (toolAndMordantDRM == 0)
                                && (temDRM == 0) 
                                && (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT) && (target.isAimedAtHexSide == false))
                            {
                                fireGroupFP.SetDRModifier(targetLocation.Value, DRModifier.FFMO());
                            }
                            if (fireGroupFP.unit != null)
                            {
                                // Gun shield TEM replaces a TEM below 2 only when the target's
                                // first gun's covered arc covers the firer's location and the
                                // firer is not in the same hex. The cast assumes the target unit
                                // is Infantry with at least one gun.
                                if ((fatu.losDependentDRM.GetModifier(DRModifier.GUN_SHIELD_NAME) != 0) && (temDRM < 2)
                                && ((Infantry)fatu.unit).guns[0].coveredArc.CoversLocation(fireGroupFP.unit.location)
                                && (fireGroupFP.unit.location.hex.DistanceFrom(fatu.unit.location.hex) > 0))
                                {
                                    temDRM = fatu.losDependentDRM.GetModifier(DRModifier.GUN_SHIELD_NAME);
                                }
                            }
                            if (fireGroup.containsFlamethrower)
                            {
                                temDRM = 0; //flamethrower ignore TEM
                            }
                            // This is the final TEM used in the unit's DRM result, and so in its
                            // grouping key.
                            fatu.drm.SetModifier(DRModifier.TEM(temDRM));
                            // A firer in crest status whose LOS does not leave through one of its
                            // own crest hex sides gets an FP modifier.
                            if ((fireGroupFP.unit != null) && (fireGroupFP.unit.hasCrestStatus)
                                && (fireGroupFP.unit.crestHexSides.Contains(los.fromHexSideCrossed) == false))
                            {
                                fireGroupFP.SetFPModifier(targetLocation.Value, FPModifier.FIRE_NOT_ACROSS_CREST_HEX_SIDE());
                            }
                        }
                        if (unitFPsAndDRMs[fatu.fpm.result].ContainsKey(fatu.drm.result) == false)
                        {
                            unitFPsAndDRMs[fatu.fpm.result].Add(fatu.drm.result, new List<FireAttackTargetUnit>());
                        }
                        if (unitFPsAndDRMs[fatu.fpm.result][fatu.drm.result].Contains(fatu) == false)
                        {
                            unitFPsAndDRMs[fatu.fpm.result][fatu.drm.result].Add(fatu);
                        }
                    }
                }

                // Read after the LOS and FFMO modifiers were set, so the firer is grouped by its
                // complete DRM against this location.
                float fixedDRM = fireGroupFP.GetDRMResult(targetLocation.Value);
                if (fixedDRMFireGroupFPs.ContainsKey(fixedDRM) == false)
                {
                    fixedDRMFireGroupFPs.Add(fixedDRM, new List<FireGroupFP>());
                }
                fixedDRMFireGroupFPs[fixedDRM].Add(fireGroupFP);
            }

            foreach (KeyValuePair<float, List<FireGroupFP>> fixedDRM_FireGroupFPs in fixedDRMFireGroupFPs)
            {
                foreach (KeyValuePair<float, Dictionary<float, List<FireAttackTargetUnit>>> unitFP_DRM in unitFPsAndDRMs)
                {
                    foreach (KeyValuePair<float, List<FireAttackTargetUnit>> drm_FATU in unitFP_DRM.Value)
                    {
                        float fp = 0;
                        foreach (FireGroupFP fireGroupFP in fixedDRM_FireGroupFPs.Value)
                        {
                            // Each firer's FP is computed with the group's FP modifier and this
                            // target group's FP modifier key, then summed.
                            fp += fireGroupFP.GetFP(fireGroup.fpm.result, unitFP_DRM.Key, targetLocation.Value, false);
                        }
                        // Total DRM is the group DRM plus the location DRM plus the firer group's
                        // fixed DRM plus the target group's DRM. For example 0 + 1 + (-1) + 2 = 2.
                        float drm = fireGroup.drm.result;
                        drm += targetLocation.Value.drm.result;
                        drm += fixedDRM_FireGroupFPs.Key + drm_FATU.Key;
                        
                        InfantryFireTableResult infantryFireTableResult = ww2t.infantryFireTable.GetResult(fp, originalDR, drm, shiftColumn);
                        // Rubble is only rolled for HE ordnance from a gun of caliber 70 or more
                        // against a building, and only when the IFT result allows it. One die is
                        // rolled, and a stone building adds 1. For example, a roll of 3 in a stone
                        // building makes 4, which causes rubble if rubbleKIANumber is 4 or more.
                        if ((infantryFireTableResult.couldCauseRubble)
                            && (weaponType == FireAttackWeaponType.Ordnance)
                            && (fireGroup.guns[0].caliber >= 70) //for Flakvierling, KV2, StuxXG40
                            && (fireGroup.guns[0].ammo == Gun.AMMO_HE)
                            && (targetLocation.Key.terrain.Is(typeof(Building))))
                        {
                            DiceRoll diceRoll = ww2t.dice.Roll(1, 1, 6);
                            int rubbleBonus = (targetLocation.Key.terrain.Is(typeof(StoneBuilding))) ? 1 : 0;
                            if (diceRoll.sum + rubbleBonus <= infantryFireTableResult.rubbleKIANumber)
                            {
                                infantryFireTableResult.causesRubble = true;
                            }
                        }
                        // The first firer of the group stands in for the group's location
                        // modifiers. Null modifiers are replaced by empty ones before being passed
                        // on.
                        FPM locationFPM = fixedDRM_FireGroupFPs.Value[0].GetLocationFPM(targetLocation.Value);
                        DRM locationDRM = fixedDRM_FireGroupFPs.Value[0].GetLocationDRM(targetLocation.Value);
                        // An empty target group, from an empty location, gets fresh empty
                        // modifiers.
                        FPM targetFPM = drm_FATU.Value.Count > 0 ? drm_FATU.Value[0].fpm : new FPM();
                        DRM targetDRM = drm_FATU.Value.Count > 0 ? drm_FATU.Value[0].drm : new DRM();
                        FireAttackGroupResult fireGroupResult =
                            new FireAttackGroupResult(drm_FATU.Value,
                            infantryFireTableResult,
                            targetLocation.Value,
                            fixedDRM_FireGroupFPs.Value[0].fpm,//do not match LocationDRM: for Speced Pinned for instance
                            locationFPM == null ? new FPM() : locationFPM,
                            locationDRM == null ? new DRM() : locationDRM,
                            targetFPM,
                            targetDRM,
                            fixedDRM_FireGroupFPs.Value, fp);
                        groupResults.Add(fireGroupResult);
                    }
                }
            }
        }
        // The resolution is built once, from every result of every target location.
        resolution = new FireAttackResolution(ww2t, groupResults, this);
    }

    /// <summary>
    /// Builds the event panel. It shows the target locations, the attack type label and the
    /// nationality, plus LOS and cowering status for non-DC attacks. It then lists the firers, the
    /// roll, each group's DRM, final DR, IFT result, FP and units, and the resolution totals. Each
    /// group's DRM and FPM debug text goes to the log.
    /// </summary>
    public void ShowEvent(FireGroup fireGroup, string actorNationality)
    {
        ViewEvent ve = new ViewEvent();
        foreach (KeyValuePair<Location, FireAttackTargetLocation> targetLocation in target.fireAttackTargetLocations)
        {
            ve.AddLocation(targetLocation.Key);
        }
        ve.AddLine();
        // The attack type name is shown as is, except that advancing fire and the DC detonations
        // get their own labels.
        string typeDebug = type == FireAttackType.AdvancingFire ? "AdvFire" : type.ToString();
        if (type == FireAttackType.PlacedDC)
        {
            typeDebug = "Placed DC Detonation";
        }
        else if ((type == FireAttackType.ThrownDC) || (type == FireAttackType.ThrownDCResponse))
        {
            typeDebug = "Thrown DC Detonation";
        }
        ve.AddValue(typeDebug, Color.red);
        ve.AddValue(ww2t.scenario.GetNationalityBySide(actorNationality), Color.blue);

        if ((type != FireAttackType.PlacedDC) && (type != FireAttackType.ThrownDC) && (type != FireAttackType.ThrownDCResponse))
        {
            string losString = "No LOS";
            if (fireGroup.hasLOS == FireGroup.LOS_ALL)
            {
                losString = "LOS";
            }
            else if (fireGroup.hasLOS == FireGroup.LOS_PARTIAL)
            {
                losString = "Partial LOS";
            }
            ve.AddValue(losString, Color.magenta);

            if (isCowering)
            {
                ve.AddValue("COWERING", Color.red);
            }
        }
        ve.AddLine();
    
        string firingUnitsWeaponsID2Level = string.Empty; 
        foreach (FireGroupFP fireGroupFP in fireGroup.fireGroupFPs)
        {
            firingUnitsWeaponsID2Level += "#" + fireGroupFP.playerCounterID + " ";
        }
        ve.AddValue("Firing Units/Weapons: " + firingUnitsWeaponsID2Level);
        ve.AddLine();

        ve.AddValue("Original DR " + originalDR + " (" + diceRoll.result[0] + "," + diceRoll.result[1] + ")", Color.black);
        foreach (FireAttackGroupResult attackGroupResult in groupResults)
        {
            ve.AddLine();
            string locationDRMDebug = "--- DRM Debug Loc# " + attackGroupResult.fireAttackTargetLocation.location.id
                + " " + attackGroupResult.fireAttackTargetLocation.drm.GetDebug() + fireGroup.drm.GetDebug()
                + attackGroupResult.firerGroupDRM.GetDebug() + attackGroupResult.targetGroupDRM.GetDebug();

            string locationFPMDebug = "--- FPM Debug Loc# " + attackGroupResult.fireAttackTargetLocation.location.id
                    + " " + fireGroup.fpm.GetDebug()
                    + attackGroupResult.firerGroupFPM.GetDebug()
                    + attackGroupResult.firerGroupLocationFPM.GetDebug()
                    + attackGroupResult.targetGroupFPM.GetDebug();

            ve.AddValue("Loc #" + attackGroupResult.fireAttackTargetLocation.location.id + " DRM " + (attackGroupResult.result.drm < 0 ? "-" : "+")
                + Mathf.Abs(attackGroupResult.result.drm), Color.black);
            // The final DR shown is the unmodified sum plus the group's DRM, for example 7 + (-2)
            // = 5.
            ve.AddValue(" = Final DR " + (originalDR + attackGroupResult.result.drm), Color.black);
            ve.AddLine();
            ve.AddValue(attackGroupResult.result.result.ToUpper() + "/" + attackGroupResult.result.number, Color.blue);
            ve.AddValue(attackGroupResult.result.fpIFT + " FP", Color.red);

            string attackedUnits = string.Empty;
            foreach (FireAttackTargetUnit targetUnit in attackGroupResult.targetUnits)
            {
                attackedUnits += "#" + targetUnit.unit.id + " ";
            }
            ve.AddValue("Attacked Units " + attackedUnits);
            ww2t.game.vM.Log(locationDRMDebug + locationFPMDebug);
        }

        if ((subsequentFirstFireUsed) || (finalProtectiveFireUsed))
        {
            ve.AddLine();
            if (subsequentFirstFireUsed)
            {
                ve.AddValue("Some units using Subsequ. First Fire", Color.red);
            }
            if (finalProtectiveFireUsed)
            {
                ve.AddValue("Some units using Final Protect. Fire", Color.red);
            }
        }
        ve.AddLine();
        // Reads resolution, so it must run after an Execute method.
        ve.AddValue("KIA " + resolution.unitsEliminated, Color.red);
        ve.AddValue("CR " + resolution.unitsReduced, Color.red);
        ve.AddValue("Broken " + resolution.unitsBroken, Color.red);
        ve.AddValue("Pinned " + resolution.unitsPinned, Color.red);
        ww2t.game.vM.Display("ShowEvent", new object[1] { ve });
    }

    /// <summary>
    /// Leaves residual firepower in a location after an attack on it. The result for that target
    /// location with the highest IFT FP is used, with ties keeping the first found. The FP of
    /// weapons that should not count is taken out, then the value is mapped on the IFT, halved, and
    /// shifted for hindrance, CX and wall/hedge. The outcome only replaces a weaker existing
    /// counter or creates a new one.
    /// </summary>
    public void LeaveResidualFirepower(Location l, FireAttackTargetLocation targetLocation, FireGroup fireGroup)
    {
        FireAttackGroupResult groupResult = null;
        foreach (FireAttackGroupResult agr in groupResults)
        {
            if (agr.fireAttackTargetLocation == targetLocation)
            {
                if ((groupResult == null) || (agr.result.fpIFT > groupResult.result.fpIFT))
                {
                    groupResult = agr;
                }
            }
        }

        // Assumes groupResults holds a result for targetLocation; otherwise groupResult is still
        // null here.
        float baseFirepower = groupResult.fp;
        foreach (FireGroupFP fireGroupFP in groupResult.fireGroupFPs)
        {
            if (fireGroupFP.sw != null)
            {
                // A support weapon adds no residual FP if it is malfunctioned, has a fire lane, or
                // has not first fired. The continue means the gun check below is skipped for that
                // firer.
                if ((fireGroupFP.sw.isMalfunctioned) || (fireGroupFP.sw.hasFireLane) || (fireGroupFP.sw.hasFirstFired == false))
                {
                    baseFirepower -= fireGroupFP.finalFP;
                    continue;
                }
            }
            if (fireGroupFP.gun != null)
            {
                if ((fireGroupFP.gun.isMalfunctioned) || (fireGroupFP.gun.hasFirstFired == false))
                {
                    baseFirepower -= fireGroupFP.finalFP;
                }
            }
        }
        // The cowering column shift is applied first. The halved value is then mapped again so it
        // lands on an IFT FP value.
        baseFirepower = ww2t.infantryFireTable.GetFirepower(baseFirepower, isCowering == false ? 0 : -1);
        baseFirepower = ww2t.infantryFireTable.GetFirepower(baseFirepower / 2, 0);
        // Each point of hindrance, CX and wall/hedge TEM shifts the residual value one column
        // down. A total of 0 or below leaves it as it is.
        int leftOverHindrance = (int)fireGroup.drm.GetModifier(DRModifier.HINDRANCE_NAME)
                + (int)fireGroup.drm.GetModifier(DRModifier.CX_NAME)
                + (int)fireGroup.wallHedgeTEM;
        if (leftOverHindrance > 0)
        {
            baseFirepower = ww2t.infantryFireTable.GetFirepower(baseFirepower, -leftOverHindrance);
        }
        // Only one residual counter exists per location: a stronger value replaces the existing
        // one, a weaker one is dropped.
        if (l.HasResidualFirepower())
        {
            if (baseFirepower > l.GetResidualFirepower().fp)
            {
                l.GetResidualFirepower().SetNewFP(baseFirepower);
                l.GetResidualFirepower().Refresh();
            }
        }
        else
        {
            // Values below 1 leave no counter.
            if ((int)baseFirepower >= 1)
            {
                ResidualFirepower rFP = new ResidualFirepower(baseFirepower, l.id);
                ww2t.scenario.AddCounter(rFP);
            }
        }
    }

    /// <summary>
    /// Builds the target from the chosen locations. An empty target is refused, and spraying fire
    /// is judged only if the target is otherwise valid. This must come before TestValidity, which
    /// reads target and sprayingFireUsed.
    /// </summary>
    public void SetupAttackedUnitsAndLocations(string actor, List<Location> locations, ref bool canDo, ref string tooltip)
    {
        target = new FireAttackTarget(this, actor, locations, ref canDo, ref tooltip);
        if (canDo && (target.fireAttackTargetLocations.Count == 0))
        {
            tooltip = Tooltip.TOOLTIP_SELECT_ATTACKED_UNITS;
            canDo = false;
        }
        if (canDo)
        {
            DetermineSprayingFire(locations, ref canDo, ref tooltip);
        }
    }

    /// <summary>
    /// Builds the target from a moving stack in a DC location. The target constructor reports
    /// validity through canDo and tooltip.
    /// </summary>
    public void SetupAttackedUnitsInDCLocation(string actor, MovingStack mS, Location location, ref bool canDo, ref string tooltip)
    {
        target = new FireAttackTarget(this, actor, ref canDo, ref tooltip, mS, location);
    }

    /// <summary>
    /// Builds a target aimed at units in a moving stack, optionally at a hex vertex or hex side.
    /// Here the constructor does not get canDo, so only spraying fire can refuse the attack.
    /// </summary>
    public void SetupAttackedUnitsAndLocations(string actor, MovingStack mS, List<Location> locations, bool isAimedAtHexVertex, 
        VertexDirection hexVertexAimedAt,
        bool isAimedAtHexSide, 
        Direction hexSideAimedAt,
        ref bool canDo, ref string tooltip)
    {
        target = new FireAttackTarget(this, actor, mS, locations, 
            isAimedAtHexVertex, hexVertexAimedAt,
            isAimedAtHexSide, hexSideAimedAt);
        
        if (canDo)
        {
            DetermineSprayingFire(locations, ref canDo, ref tooltip);
        }
    }

    /// <summary>
    /// A single location is always accepted. Three or more are refused. Two are refused for a
    /// hex-side attack or a declared fire lane, so isFireLaneDeclared must be set before setup. Two
    /// adjacent locations are accepted and mark the attack as spraying fire.
    /// </summary>
    private void DetermineSprayingFire(List<Location> targetLocations, ref bool canDo, ref string tooltip)
    {
        if (targetLocations.Count > 1)
        {
            if (targetLocations.Count == 2)
            {
                if (target.isAimedAtHexSide)
                {
                    tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE_LANE;
                    canDo = false;
                }
                else if (isFireLaneDeclared)
                {
                    tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE_LANE;
                    canDo = false;
                }
                else if (targetLocations[0].IsADJACENT(targetLocations[1]))
                {
                    sprayingFireUsed = true;
                }
                else
                {
                    tooltip = Tooltip.TOOLTIP_SPRAYING_LOCATIONS_ADJACENT;
                    canDo = false;
                }
            }
            else
            {
                tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE_TOO_MANY_LOCATIONS;
                canDo = false;
            }
        }
    }

    /// <summary>
    /// Counts the Flamethrower support weapons held by an Infantry unit. Any other unit gives 0.
    /// </summary>
    public static int IsFTOperatorAttacked(Unit u)
    {
        int toReturnNumberOfFlamethrowerOperators = 0;
        if (u.Is(typeof(Infantry)))
        {
            Infantry inf = (Infantry)u;
            foreach (SupportWeapon w in inf.supportWeapons)
            {
                if (w.Is(typeof(Flamethrower)))
                {
                    toReturnNumberOfFlamethrowerOperators++;
                }
            }
        }
        return toReturnNumberOfFlamethrowerOperators;
    }

    /// <summary>
    /// Compares originalDR with the weapon's breakdown number lowered by its penalties. For
    /// example, breakdown number 12, -2 for sustained fire and -2 for a non-elite flamethrower
    /// operator give 8, so a roll of 8 or more fails. A failing weapon is only recorded in
    /// breakdownWeapons.
    /// </summary>
    public bool CheckForMalfunctionedSupportWeapon(SupportWeapon sw)
    {
        bool targetWeaponMalfunctioned = false;
        int hasFirstFiredMalus = 0;
        if (sw.hasFirstFired)
        {
            // The sustained-fire penalty applies to a weapon that has already first fired, and
            // only in a first fire or final fire attack.
            if (type == FireAttackType.FirstFire || type == FireAttackType.FinalFire)
            {
                hasFirstFiredMalus = -2;
                ww2t.game.vM.Log("Support Weapon #" + sw.id + " with -2 malus for Malfunction check due to using Sustained Fire");
            }
        }
        int DCMalus = 0;
        int nationalityMalus = 0;
        if (sw.Is(typeof(Flamethrower)) && sw.isPossessedByInfantry.Is(typeof(MMC)))
        {
            MMC operatorUnit = (MMC)sw.isPossessedByInfantry;
            if (operatorUnit.clazz != MMC.CLAZZ_ELITE)
            {
                DCMalus = -2;
            }
        }
        else if (sw.Is(typeof(DemolitionCharge)))
        {
            DemolitionCharge dc = (DemolitionCharge)sw;
            if (dc.ownerWasElite == false)
            {
                DCMalus = -2;
            }
            // A captured DC and a holder of another nationality both set nationalityMalus to -2,
            // so the two do not add up.
            if (dc.dcWasCaptured)
            {
                nationalityMalus = -2;
            }
        }
        if ((sw.isPossessed == true) && (sw.isPossessedByInfantry.nationality != sw.nationality))
        {
            nationalityMalus = -2;
        }
        if (originalDR >= sw.breakdownNumber + hasFirstFiredMalus + DCMalus + nationalityMalus)
        {
            breakdownWeapons.Add(sw);
            targetWeaponMalfunctioned = true;
        }
        return targetWeaponMalfunctioned;
    }

    /// <summary>
    /// Same check for a gun, against a DR the caller supplies rather than originalDR. Intensive
    /// fire and a holder of a different nationality each lower the breakdown number by 2. The
    /// cast-free access assumes the gun has a holder.
    /// </summary>
    public bool CheckForMalfunctionedGun(Gun g, int DR)
    {
        bool targetWeaponMalfunctioned = false;
        int intensiveFireMalus = 0;
        if (intensiveFireUsed)
        {
            intensiveFireMalus = -2;
        }
        int capturedMalus = 0;
        if (g.isPossessedByInfantry.nationality != g.nationality)
        {
            capturedMalus = -2;
        }
        if (DR >= g.breakdownNumber + intensiveFireMalus + capturedMalus)
        {
            breakdownWeapons.Add(g);
            targetWeaponMalfunctioned = true;
        }
        return targetWeaponMalfunctioned;
    }

    /// <summary>
    /// With one failed weapon, that weapon malfunctions. With several, the dice's RandomSelection
    /// decides which indices malfunction, walked in the SortedList's key order and compared against
    /// the previous key. The log counts every malfunction after the first as additional.
    /// </summary>
    public void RandomSelectMalfunctionedWeapons()
    {
        int numberOfAditionalMalfunctionedWeapons = 0;
        if (breakdownWeapons.Count > 0)
        {
            if (breakdownWeapons.Count > 1)
            {
                //Random Selection. See FireAttackResolution.cs for the explanation
                SortedList<int, int> numberOfWeaponsLevel2MalfunctionedKI = ww2t.dice.RandomSelection(breakdownWeapons.Count);
                int numberPreviousEntry = 0;
                foreach (KeyValuePair<int, int> KVP in numberOfWeaponsLevel2MalfunctionedKI)
                {
                    if ((numberOfAditionalMalfunctionedWeapons >= 1) && (KVP.Key < numberPreviousEntry))
                    {
                        break;
                    }
                    numberPreviousEntry = KVP.Key;
                    breakdownWeapons[KVP.Value].Malfunction();
                    numberOfAditionalMalfunctionedWeapons++;
                }
            }
            else
            {
                breakdownWeapons[0].Malfunction();
            }
        }
        if (numberOfAditionalMalfunctionedWeapons > 1)
        {
            ww2t.game.vM.Log("Random Selection resulted in " + (numberOfAditionalMalfunctionedWeapons - 1) + " additional malfunctioned Weapons");
        }
    }

    public bool IsUnitToBeMarkedWithFireCounterDueToCowering(Unit u)
    {
        return unitsToBeMarkedWithFireCounterDueToCowering.Contains(u);
    }

    /// <summary>
    /// Validates the fire group and sets weaponType, which ComputeIFTResult and
    /// GetFireAttackTooltip branch on. canDo is only ever set to false here, so the caller must
    /// pass it in as true. A gun fires alone, at most one gun per group, never at a hex side, and
    /// gets a FireAttackToHit when valid.
    /// </summary>
    public void TestValidity(ref bool canDo, ref string tooltip, FireGroup fireGroup)
    {
        toHit = null;
        int nonGunPlayerCounters = fireGroup.mmcs.Count + fireGroup.leaders.Count + fireGroup.sws.Count;
        if ((fireGroup.guns.Count > 0) && (nonGunPlayerCounters > 0))
        {
            tooltip = Tooltip.TOOLTIP_FIRE_GROUP_GUN;
            canDo = false;
        }
        else if (fireGroup.guns.Count > 0)
        {
            weaponType = FireAttackWeaponType.Ordnance;
            if (fireGroup.guns.Count > 1)
            {
                tooltip = Tooltip.TOOLTIP_FIRE_GROUP_GUN;
                canDo = false;
            }
            else if (target.isAimedAtHexSide)
            {
                tooltip = Tooltip.TOOLTIP_FIRE_GROUP_SNAPSHOT;
                canDo = false;
            }
            if (canDo)
            {
                toHit = new FireAttackToHit(this, fireGroup, ww2t);
            }
        }
        else //small arms
        {
            // Small arms: any group of two or more counters is a fire group. It may not contain a
            // flamethrower or DC, and it must satisfy the location and leader checks.
            weaponType = FireAttackWeaponType.SmallArms;
            if (nonGunPlayerCounters > 1)
            {
                if ((fireGroup.containsFlamethrower) || (fireGroup.containsDemolitionCharge))
                {
                    tooltip = Tooltip.TOOLTIP_FIRE_GROUP_FLAMETHROWER_OR_DC;
                    canDo = false;
                }
                else
                {
                    fireGroup.isFireGroup = true;
                    if (fireGroup.locations.Count > 1)
                    {
                        fireGroup.isMultiLocationFireGroup = true;
                        // Counts how many other group locations each location is adjacent to. Any
                        // isolated location fails. More than two locations with exactly one
                        // neighbour also fails. For example, A-B-C in a row gives 1,2,1 and
                        // passes, while two separate pairs A-B and C-D give 1,1,1,1 and fail.
                        Dictionary<Location, int> locationsLevel = new Dictionary<Location, int>();
                        foreach (Location l in fireGroup.locations)
                        {
                            int numberOfAdjacentLocations = 0;
                            foreach (Location l2 in fireGroup.locations)
                            {
                                if (l != l2)
                                {
                                    if (l.IsADJACENT(l2))
                                    {
                                        numberOfAdjacentLocations++;
                                    }
                                }
                            }
                            locationsLevel.Add(l, numberOfAdjacentLocations);
                        }
                        int countLevel1Locations = 0;
                        foreach (KeyValuePair<Location, int> KVP in locationsLevel)
                        {
                            if (KVP.Value == 0)
                            {
                                tooltip = Tooltip.TOOLTIP_FIRE_GROUP_LOCATIONS_ADJACENT;
                                canDo = false;
                                break;
                            }
                            else if (KVP.Value == 1)
                            {
                                countLevel1Locations++;
                            }
                        }
                        if (countLevel1Locations > 2)
                        {
                            tooltip = Tooltip.TOOLTIP_FIRE_GROUP_LOCATIONS_ADJACENT;
                            canDo = false;
                        }
                    }
                    // With a leader the group counts as leader-directed, which rules out cowering
                    // in Execute. A multi-location group then needs a leader in every one of its
                    // locations.
                    if (fireGroup.leaders.Count > 0)
                    {
                        fireGroup.isDirectedByLeader = true;
                        if (fireGroup.isMultiLocationFireGroup)
                        {
                            foreach (Location l in fireGroup.locations)
                            {
                                bool foundLocationMatchingLeaderLocation = false;
                                foreach (Leader ldr in fireGroup.leaders)
                                {
                                    if (ldr.location == l)
                                    {
                                        foundLocationMatchingLeaderLocation = true;
                                        break;
                                    }
                                }
                                if (foundLocationMatchingLeaderLocation == false)
                                {
                                    tooltip = Tooltip.TOOLTIP_FIRE_GROUP_LEADER_IN_EVERY_LOCATION;
                                    canDo = false;
                                    break;
                                }
                            }
                        }
                        if ((canDo) && (ww2t.scenario.IsLeaderDirectingSameOrNewFireGroup(fireGroup) == false))
                        {
                            tooltip = Tooltip.TOOLTIP_FIRE_GROUP_LEADER_DIRECTING_DIFFERENT_FG;
                            canDo = false;
                        }
                    }
                }
            }
            // A group with units in crest position may not include a medium or heavy MG. A DC may
            // not be used against a hex side.
            if ((canDo) && fireGroup.containsUnitsInCrestPosition && (fireGroup.containsMMGOrHMG))
            {
                tooltip = Tooltip.TOOLTIP_FIRE_GROUP_CREST_MG;
                canDo = false;
            }
            if ((canDo) && fireGroup.containsDemolitionCharge && target.isAimedAtHexSide)
            {
                tooltip = Tooltip.TOOLTIP_FIRE_GROUP_DC_SNAPSHOT;
                canDo = false;
            }
            // The spraying-fire FP modifier is added here because DetermineSprayingFire only sets
            // the flag during setup.
            if ((canDo) && sprayingFireUsed)
            {
                fireGroup.fpm.SetModifier(FPModifier.SPRAYING_FIRE());
            }
        }
    }

    /// <summary>
    /// Builds the pre-attack hint. Small arms get one line per target location, using FP against a
    /// unit modifier of 1 and the tooltip DRM. Ordnance gets one line from toHit, which
    /// TestValidity must have created.
    /// </summary>
    public string GetFireAttackTooltip(FireGroup fireGroup)
    {
        string tooltip = string.Empty;
        if (weaponType == FireAttackWeaponType.SmallArms)
        {
            foreach (KeyValuePair<Location, FireAttackTargetLocation> KVP in target.fireAttackTargetLocations)
            {
                tooltip += "Loc# " + KVP.Key.id + ": ";
                float fp = 0;
                foreach (FireGroupFP fireGroupFP in fireGroup.fireGroupFPs)
                {
                    fp += fireGroupFP.GetFP(fireGroup.fpm.result, 1, KVP.Value, true);
                }
                float drm = fireGroup.drm.result + KVP.Value.tooltipDRM.result + KVP.Value.drm.result;
                
                // With a zero or lower column there is no chance and 0% is shown.
                int fireColumn = ww2t.infantryFireTable.GetFirepowerColumn(fp, 0);
                float chance = 0;
                if (fireColumn > 0)//2:0=-2; 3:0=-1; 4:0=0
                {
                    // For example, column 3 needs 5 + 3 - 1 = 7. With a DRM of -1 the roll before
                    // modifiers may be up to 7 - (-1) = 8, which is passed to DiceRoll.GetChance.
                    int neededInitialDR = 5 + fireColumn - 1;
                    int initialModDRWithHit = neededInitialDR - (int)drm;
                    chance = DiceRoll.GetChance(initialModDRWithHit);
                }
                            
                tooltip += fp + " FP, DRM " + drm + ", " + chance + "% hit chance ";
            }
        } 
        else
        {
            // The chance uses the modified to-hit number minus the firer and best target DRM,
            // truncated to integers.
            int toHitDRM = (int)toHit.firerBasedDRM.result + (int)toHit.bestTargetBasedDRM;
            tooltip += "Basic/Modified To Hit #" + toHit.basicToHit + "/" + toHit.modifiedToHit
                + ", DRM " + (toHitDRM < 0 ? string.Empty : "+") + toHitDRM + "=" + DiceRoll.GetChance(toHit.modifiedToHit - (int)toHit.firerBasedDRM.result - (int)toHit.bestTargetBasedDRM) + "% hit chance";
        }
        return tooltip;
    }

    /// <summary>
    /// Picks the LineOfSight constructor for the target's aiming mode, checked in this order:
    /// bypassing units (with a hex vertex or just hex sides), units bypassing a rowhouse, a
    /// hex-side snapshot, and otherwise a plain location-to-location LOS. It reads the target from
    /// the fireAttack argument, not from this.
    /// </summary>
    public LineOfSight DetermineLOS(Location fromLocation, FireAttack fireAttack, FireAttackTargetLocation targetLocation, Unit firingUnit)
    {
        LineOfSight los;
        if (fireAttack.target.attackedUnitsBypassing)
        {
            if (fireAttack.target.isAimedAtHexVertex)
            {
                los = new LineOfSight(ww2t, fromLocation, targetLocation.location,
                        fireAttack.target.hexVertexAimedAt, fireAttack.target.bypassedHexSides, firingUnit, targetLocation.containsUnitsInCrestPosition);
            }
            else
            {
                los = new LineOfSight(ww2t, fromLocation, targetLocation.location,
                    fireAttack.target.bypassedHexSides, firingUnit, targetLocation.containsUnitsInCrestPosition);
            }
        }
        else if (fireAttack.target.attackedUnitsBypassingRowhouse)
        {
            los = new LineOfSight(ww2t, fromLocation, targetLocation.location
                , fireAttack.target.hexVertexAimedAt, firingUnit, targetLocation.containsUnitsInCrestPosition);
        }
        else if (fireAttack.target.isAimedAtHexSide)
        {
            los = new LineOfSight(ww2t, fromLocation, targetLocation.location, 
                fireAttack.target.snapShotHexSide, firingUnit, targetLocation.containsUnitsInCrestPosition);
        }
        else
        {
            los = new LineOfSight(ww2t, fromLocation, targetLocation.location, 
                firingUnit, targetLocation.containsUnitsInCrestPosition,
                true, false);
        }
        return los;
    }

    /// <summary>
    /// Plays an explosion animation at the location's hex. The first container blends in to 0.7,
    /// scales from 1 to 4.5, rotates and plays frames 0 to 15. The second container blends back
    /// from 0.7 to 0.
    /// </summary>
    private void ShowExplosion(Location l)
    {
        SpriteAnimationDirector sad = new SpriteAnimationDirector(ww2t, 1, 1.6f);
        sad.SetParticles(l.hex.worldPos, 0, SpriteManager.SPRITE_PARTICLE_ATLAS_EXPLOSION, MapView.INFANTRY_SCALE);
        SpriteAnimationContainer sac1 = new SpriteAnimationContainer(1.6f, 0.1f);
        sad.AddContainer(sac1);
        SpriteAnimation sa11 = new SpriteAnimation(SpriteAnimationType.Blend, 0f, 0.7f);
        SpriteAnimation sa12 = new SpriteAnimation(SpriteAnimationType.Scale, 1f, 4.5f);
        SpriteAnimation sa13 = new SpriteAnimation(SpriteAnimationType.Rotate);
        SpriteAnimation sa14 = new SpriteAnimation(SpriteAnimationType.Animate, 0, 15);
        sad.AddAnimation(sac1, sa11);
        sad.AddAnimation(sac1, sa12);
        sad.AddAnimation(sac1, sa13);
        sad.AddAnimation(sac1, sa14);

        SpriteAnimationContainer sac2 = new SpriteAnimationContainer(0.5f, 0.2f);
        sad.AddContainer(sac2);
        SpriteAnimation sa21 = new SpriteAnimation(SpriteAnimationType.Blend, 0.7f, 0f);
        sad.AddAnimation(sac2, sa21);

        sad.StartAnimation();
    }

    /// <summary>
    /// Plays a small-arms animation at double infantry scale. The random value is both the start
    /// and the end of the rotation, so each animation keeps one fixed angle.
    /// </summary>
    private void ShowSmallArms(Location l)
    {
        SpriteAnimationDirector sad = new SpriteAnimationDirector(ww2t, 1, 1.6f);
        sad.SetParticles(l.hex.worldPos, 0, SpriteManager.SPRITE_PARTICLE_ATLAS_SMALL_ARMS, MapView.INFANTRY_SCALE * 2);
        SpriteAnimationContainer sac1 = new SpriteAnimationContainer(1.6f, 0.1f);
        sad.AddContainer(sac1);
        float randomAngle = UnityEngine.Random.value;
        SpriteAnimation sa11 = new SpriteAnimation(SpriteAnimationType.Rotate, randomAngle, randomAngle);
        SpriteAnimation sa12 = new SpriteAnimation(SpriteAnimationType.Animate, 0, 15);
        sad.AddAnimation(sac1, sa11);
        sad.AddAnimation(sac1, sa12);

        sad.StartAnimation();
    }
}
