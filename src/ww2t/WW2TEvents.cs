/*
 * Defines three game events and a small reflection helper: a sniper event raised by a dice probe,
 * a To Hit event that resolves one ordnance shot, and an ambush withdrawal decision. The sniper
 * and ambush events share a life cycle. Block adds their rules to the current phase once and hands
 * control to a side, and Free removes those rules, unblocks the event, restores previousActor and
 * refreshes the phase. The To Hit event's Display rolls two dice and passes the sum to
 * WW2TSniperEvent.Probe. It groups targets by final DRM, decides hits, and for a non-smoke hit
 * queues a WW2TFireAttackEvent ahead of other events, then updates the guns' fire flags and
 * acquisition. FactDispatcher invokes a stored MethodInfo on a Fact and reads the result as a
 * bool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

//
// **********************************************************   WW2TSniperEvent
public class WW2TSniperEvent : WW2TEvent
{
    /// <summary>
    /// Single die result from Probe, 1 to 6; Probe makes the event blocking only for 1 or 2, and
    /// Display picks its effect text by whether it is 1.
    /// </summary>
    public int dr;
    /// <summary>
    /// Only the id is stored; Display resolves it again through ww2t.map.GetLocationByID.
    /// </summary>
    public int locationID;
    public string againstSide;
    /// <summary>
    /// Not set by the constructor; IsInitialized derives it as the side opposite againstSide.
    /// </summary>
    public string bySide;

    /// <summary>
    /// Created lazily by AddRules on the first blocking Block call and removed again in Free.
    /// </summary>
    private ForfeitAndPlaceSniperRule forfeitAndPlaceSniperRule;
    private TargetSniperRule targetSniperRule;
    /// <summary>
    /// Keeps AddRules from adding a second pair of rules to the phase if Block runs again for the
    /// same event.
    /// </summary>
    private bool haveRulesBeenAdded;

    // **********************************************************   Constructors

    public WW2TSniperEvent() 
    {
    }

    public WW2TSniperEvent(bool isBlocking_, int dr_, Location location_, string againstSide_, string previousActor_) :
        base(isBlocking_, previousActor_)
    {
        dr = dr_;
        locationID = location_.id;
        againstSide = againstSide_;

        haveRulesBeenAdded = false;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        // bySide is derived from the scenario here, so it is only valid once IsInitialized has
        // run.
        bySide = ww2t.scenario.GetOtherSide(againstSide);
        hasBeenDisplayed = false;
    }

    public override void Block()
    {
        // A non-blocking sniper event adds no rules and does not change the actor; it only shows
        // its report through Display.
        if (isBlocking)
        {
            if (!haveRulesBeenAdded)
            {
                AddRules();
            }

            // Control passes to the sniper's owner; Free puts previousActor back.
            ww2t.scenario.actor = bySide;

            // The menu is enabled only when the local GUI player is the sniper's side, so the
            // other player waits.
            vM.Display("EnableEventSniperMenu", new object[] { bySide == ww2t.guiActor });

            vM.Display("ShowActivePlayerColor", null);
        }

    }

    private void AddRules()
    {

        // Both rules receive the current phase and this event.
        forfeitAndPlaceSniperRule = new ForfeitAndPlaceSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(forfeitAndPlaceSniperRule);

        targetSniperRule = new TargetSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(targetSniperRule);

        haveRulesBeenAdded = true;

    }

    /// <summary>
    /// Removes the rules before unblocking and restoring the actor; the phase is refreshed last, so
    /// it sees the restored actor and the reduced rule set.
    /// </summary>
    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(forfeitAndPlaceSniperRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(targetSniperRule);            
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display() {
        if (isBlocking)
        {
                
            // Blocking case, reached only for dr 1 or 2, shown with the red event colour.
            ViewEvent ev = new ViewEvent(ww2t.map.GetLocationByID(locationID));
            ev.AddLine();
            ev.AddValue("Effective Sniper Attack", Color.white);
            ev.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
            ev.AddLine();
            // dr 1 gives the stronger effect text; dr 2 gives the weaker one.
            if (dr == 1)
            {
                ev.AddValue("Kills SMC, Sniper; breaks MMC; inflicts DM", Color.yellow);
            }
            else
            {
                ev.AddValue("Wounds SMC; pins MMC, Sniper; inflicts DM", Color.yellow);
            }
            ev.AddLine();
            ev.AddValue("Sniper Attack dr " + dr, Color.white);
            ww2t.game.vM.Display("ShowEventColored", new object[] { ev, Game.EVENT_RED });
        }
        else
        {

            // Non-blocking case, dr 3 to 6: the report is informational only and no rules are
            // added.
            ViewEvent ev = new ViewEvent(ww2t.map.GetLocationByID(locationID));
            ev.AddLine();
            ev.AddValue("Ineffective Sniper Attack", Color.red);
            ev.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.blue);
            ev.AddLine();
            ev.AddLine();
            ev.AddValue("Sniper Attack dr " + dr);
            ww2t.game.vM.Display("ShowEvent", new object[] { ev });
        }
        hasBeenDisplayed = true;

    }

    //
    // **********************************************************   Probe static method
    public static void Probe(WW2T ww2t, string againstSide, int originalDR, Location location)
    {
        // Sniper checks run only in these four phases; in any other phase the roll cannot trigger
        // a sniper.
        if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || 
            ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT || 
            ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE ||
            ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCING_FIRE)
        {

            bool isSniperProbeTriggered = false;

            // The sniper that may act belongs to the side opposite againstSide.
            string bySide = ww2t.scenario.GetOtherSide(againstSide);
            Sniper sniper = ww2t.scenario.GetSniper(bySide);

            // The trigger compares the original DR with the number of the side opposite
            // againstSide. Example: againstSide is the defender, sanAttacker is 4 and the DR is 4,
            // so the attacker's sniper triggers. A value below 2 never triggers.
            if (againstSide == Scenario.SCENARIO_DEFENDER && 
            originalDR == ww2t.scenario.sanAttacker &&
            ww2t.scenario.sanAttacker >= 2)
            {
                isSniperProbeTriggered = true;
            }
            else if (againstSide == Scenario.SCENARIO_ATTACKER && 
                originalDR == ww2t.scenario.sanDefender &&
                ww2t.scenario.sanDefender >= 2)
            {
                isSniperProbeTriggered = true;
            }

            if(isSniperProbeTriggered)
            {
                // A pinned sniper only logs the match; no die is rolled and no event is queued.
                if (sniper.isPinned)
                {
                    ww2t.game.vM.Log("DR equal SAN number but Sniper is pinned");
                }
                else
                {
                    // One six-sided die; its sum is the sniper dr stored in the event.
                    int dr = ww2t.dice.Roll(1,1,6).sum;
                    // 1 or 2 queue a blocking event that needs a player decision; 3 to 6 queue a
                    // non-blocking report.
                    if (dr <= 2)
                    {
                        // QueueEventFirst puts the sniper event ahead of other queued events, with
                        // the current actor saved as previousActor for Free to restore.
                        ww2t.scenario.QueueEventFirst(
                        new WW2TSniperEvent(WW2TEvent.BLOCKING, dr, location, againstSide, ww2t.scenario.actor)
                        );              
                    }
                    else
                    {
                        ww2t.scenario.QueueEventFirst(
                        new WW2TSniperEvent(WW2TEvent.NON_BLOCKING, dr, location, againstSide, ww2t.scenario.actor)
                        );                   
                    }
                }
            }
        }
    }

}

//
// **********************************************************   WW2TToHitEvent
public class WW2TToHitEvent : WW2TFireAttackEvent
{
    /// <summary>
    /// Set true in Display when at least one location is hit; Display never sets it false.
    /// </summary>
    public bool isHit;
    /// <summary>
    /// Kept on the event because the FinishOrdnance methods read its sum and first die after
    /// Display has rolled it.
    /// </summary>
    public DiceRoll originalDiceRoll;

    // **********************************************************   Constructors

    public WW2TToHitEvent() 
    {
    }

    public WW2TToHitEvent(bool isBlocking_, string previousActor_, FireAttack fireAttack_, FireGroup fireGroup_, string phaseName_) :
        base(isBlocking_, previousActor_, fireAttack_, fireGroup_, phaseName_)
    {        
    }

    // **********************************************************   Methods

    //
    // **********************************************************   IsInitialized
    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    //
    // **********************************************************   Display
    public override void Display()
    {
        // Only the first gun supplies ammo, target type, the report and the acquisition result,
        // while the FinishOrdnance methods loop over every gun in the group.
        Gun gun = fireGroup.guns[0];
        // Commits the chosen ammo and target type at the moment of resolution.
        gun.UseAmmo(gun.wouldBeAmmo);
        gun.targetType = gun.wouldBeTargetType;

        ViewEvent info = new ViewEvent(fireAttack.toHit.primaryTargetLocation);

        info.AddLine();
        info.AddValue("To Hit attempt", Color.red);
        info.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        info.AddLine();
        info.AddValue("Basic/Modified To Hit # " + fireAttack.toHit.basicToHit + "/" + fireAttack.toHit.modifiedToHit + " Gun #" + gun.id);

        Location primaryLocation = null;
        // Maps each target location to its final DRMs and the units sharing each DRM, so the hit
        // test and the report run once per distinct DRM rather than once per unit.
        Dictionary<FireAttackTargetLocation, Dictionary<float, List<FireAttackTargetUnit>>> locationDRMs = new Dictionary<FireAttackTargetLocation, Dictionary<float, List<FireAttackTargetUnit>>>();
        foreach (KeyValuePair<Location, FireAttackTargetLocation> kvp in fireAttack.target.fireAttackTargetLocations)
        {
            if (!locationDRMs.ContainsKey(kvp.Value))
            {
                locationDRMs.Add(kvp.Value, new Dictionary<float, List<FireAttackTargetUnit>>());
            }

            vM.Log("DRM Debug Firer/Loc: " + kvp.Value.drm.GetDebug() + "; " + fireAttack.toHit.firerBasedDRM.GetDebug());

            // A location with no units still gets one entry, keyed by location DRM plus firer DRM
            // with the empty list, so a location-only shot is still tested.
            if (kvp.Value.units.Count == 0)
            {
                locationDRMs[kvp.Value].Add(kvp.Value.drm.result + fireAttack.toHit.firerBasedDRM.result, kvp.Value.units);
            }
            else
            {
                foreach (FireAttackTargetUnit u in kvp.Value.units)
                {
                    vM.Log("DRM Debug Unit: " + u.drm.GetDebug());
                    // Example: location +1, unit -2 and firer +1 give a final DRM of 0; units with
                    // equal totals share one list.
                    float finalDRM = kvp.Value.drm.result + u.drm.result + fireAttack.toHit.firerBasedDRM.result;

                    if (!locationDRMs[kvp.Value].ContainsKey(finalDRM))
                    {
                        locationDRMs[kvp.Value].Add(finalDRM, new List<FireAttackTargetUnit>());
                    }

                    locationDRMs[kvp.Value][finalDRM].Add(u);
                }
            }

            // The first location enumerated becomes primaryLocation, which later decides
            // acquisition.
            if (primaryLocation == null)
            {
                primaryLocation = kvp.Key;
            }
        }

        // Two six-sided dice, sum 2 to 12; result[0] is the first die, used later for concealment
        // and rate-of-fire checks.
        originalDiceRoll = ww2t.dice.Roll(2, 1, 6);
        int originalDR = originalDiceRoll.sum;

        // Passes the firing side as againstSide, so a matching DR can queue a sniper event against
        // the firer before the hit results are handled.
        WW2TSniperEvent.Probe(ww2t, fireGroup.side, originalDR, fireGroup.locations[0]);

        info.AddLine();
        info.AddValue("Original DR " + originalDR + " (" + originalDiceRoll.result[0] + "," + originalDiceRoll.result[1] + ")");

        List<FireAttackTargetLocation> hitLocations = new List<FireAttackTargetLocation>();
        foreach (KeyValuePair<FireAttackTargetLocation, Dictionary<float, List<FireAttackTargetUnit>>> kvp in locationDRMs)
        {
            // Each target's unit list is cleared and refilled only with units whose DRM group
            // hits, so missed units drop out of the target.
            kvp.Key.units = new List<FireAttackTargetUnit>();
            info.AddLine();
            info.AddValue("Loc #" + kvp.Key.location.id);

            foreach (KeyValuePair<float, List<FireAttackTargetUnit>> kvp2 in kvp.Value)
            {
                info.AddLine();
                // The float DRM is truncated toward zero, so -1.5 counts as -1. Example: original
                // DR 7 with DRM -1 gives final DR 6, a hit if the modified To Hit number is 6 or
                // more.
                int finalDR = originalDR + (int)kvp2.Key;
                info.AddValue("DRM " + (kvp2.Key < 0 ? string.Empty : "+") + kvp2.Key + " =  Final DR " + finalDR);

                FPM noLOSFPM = fireGroup.fireGroupFPs[0].GetLocationFPM(kvp.Key);
                // A location marked as having no LOS is reported in blue but adds no units and is
                // not counted as hit.
                if (noLOSFPM != null && noLOSFPM.HasModifier(FPModifier.NO_LOS_NAME))
                {
                    info.AddValue("No LOS, Hit vs", Color.blue);
                }
                else if (finalDR <= fireAttack.toHit.modifiedToHit)
                {
                    info.AddValue("Hit vs", Color.red);
                    kvp.Key.units.AddRange(kvp2.Value);

                    // Several DRM groups at one location can hit, so Contains keeps the location
                    // from being listed twice.
                    if (!hitLocations.Contains(kvp.Key))
                    {
                        hitLocations.Add(kvp.Key);
                    }
                }
                else if (originalDR == 2)
                {
                    int improbDR = ww2t.dice.Roll(1, 1, 6).sum;
                    if (improbDR < 4)
                    {
                        if (improbDR == 1)
                        {
                            info.AddValue("Improb & CH Hit vs", Color.red);
                        }
                        else
                        {
                            info.AddValue("Improb Hit vs", Color.red);
                        }
                        kvp.Key.units.AddRange(kvp2.Value);

                        if (!hitLocations.Contains(kvp.Key))
                        {
                            hitLocations.Add(kvp.Key);
                        }
                    }
                    else
                    {
                        info.AddValue("No Hit vs", Color.blue);
                    }                            
                }
                else
                {
                    info.AddValue("No Hit vs", Color.blue);
                }

                info.AddLine();
                if (kvp2.Value.Count == 0)
                {
                    info.AddValue("No Units - location only");
                }
                else
                {
                    string x = "Unit(s)";
                    foreach (FireAttackTargetUnit u in kvp2.Value)
                    {
                        x += " #" + u.unit.id;
                    }
                    info.AddValue(x);
                }

            }
        }

        ww2t.game.vM.Display("ShowEvent", new object[] { info });

        // The crew's inherent firepower is lost whether or not the shot hits.
        gun.isPossessedByInfantry.LoseInherentFirepower();
        if (gun.isPossessedByInfantry.IsConcealed() || gun.isPossessedByInfantry.IsHidden())
        {
            // A concealed or hidden crew is checked for loss of concealment when the gun is not
            // emplaced, or when the first die is 5 or 6.
            if (!gun.IsEmplaced() || originalDiceRoll.result[0] >= 5)
            {
                List<Unit> unitsToCheck = new List<Unit>();
                unitsToCheck.Add(gun.isPossessedByInfantry);

                ConcealmentCheck cc = new ConcealmentCheck(ww2t);
                cc.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(unitsToCheck, true, false, false);
                cc.RequestRevealEvent(unitsToCheck, ww2t.scenario.actor, ww2t.scenario.GetOtherSide(ww2t.scenario.actor));
            }
        }

        if (hitLocations.Count > 0)
        {
            isHit = true;
            if (gun.ammo == Gun.AMMO_SMOKE)
            {
                // Smoke uses only the first hit location's hex and that hex's GetLocation result.
                Hex h = hitLocations[0].location.hex;
                Location l;
                if (h.IsInteriorBuildingHex())
                {
                    l = h.GetLocation();
                }
                else
                {
                    l = h.GetLocation();
                }

                // Smoke fired in Prep Fire is placed as the original type; in every other phase it
                // is placed as the dispersed type.
                int t = ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE ? SmokeShell.TYPE_ORIGINAL : SmokeShell.TYPE_DISPERSED;
                SmokeShell s = new SmokeShell(l.id, t, actor);
                ww2t.scenario.AddCounter(s);
                
                info = new ViewEvent(l);
                info.AddLine();
                info.AddValue("Smoke shell", Color.black);
                info.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
                info.AddLine();
                info.AddValue("shot into Loc #" + l.id + " by Gun #" + gun.id);
                info.AddLine();

                ww2t.game.vM.Display("ShowEvent", new object[] { info });
            }
            else
            {
                // The DRMs and FPMs gathered for the To Hit are reset, so the queued fire attack
                // starts from cleared modifiers on the same objects.
                fireGroup.drm.Reset();
                List<Unit> attackedUnits = new List<Unit>();
                Dictionary<Location, FireAttackTargetLocation> newTargets = new Dictionary<Location, FireAttackTargetLocation>();
                foreach (FireAttackTargetLocation fatl in hitLocations)
                {
                    fatl.drm.Reset();
                    if (fatl.units.Count == 0) { }
                    else
                    {
                        foreach (FireAttackTargetUnit fatu in fatl.units)
                        {
                            fatu.fpm.Reset();
                            fatu.drm.Reset();

                            attackedUnits.Add(fatu.unit);

                            // A broken unit that is hit is put into desperation morale once and
                            // redrawn; units already in that state are left as they are.
                            if (fatu.unit.isBroken && !fatu.unit.isDesperationMorale)
                            {
                                fatu.unit.isDesperationMorale = true;
                                fatu.unit.Refresh();
                            }
                        }
                    }
                    // The target map is replaced so that it holds only the hit locations.
                    newTargets.Add(fatl.location, fatl);
                }

                fireAttack.target.attackedUnits = attackedUnits;
                fireAttack.target.fireAttackTargetLocations = newTargets;

                // The follow-up attack reuses the same fireAttack and fireGroup and is queued
                // first, ahead of any other queued event.
                ww2t.scenario.QueueEventFirst(
                new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName)
                );
            }
        }

        // Chooses the fire-flag update for the attack type; any other type leaves the guns' flags
        // unchanged.
        if (fireAttackType == FireAttackType.PrepFire)
        {
            FinishOrdnancePrepFire();
        }
        else if (fireAttackType == FireAttackType.FinalFire)
        {
            FinishOrdnanceFinalFire();
        }
        else if (fireAttackType == FireAttackType.AdvancingFire)
        {
            FinishOrdnanceAdvancingFire();
        }
        else if (fireAttackType == FireAttackType.FirstFire)
        {
            FinishOrdnanceFirstFire();
        }

        // Runs after the FinishOrdnance methods, which call CheckForMalfunctionedGun for each gun.
        fireAttack.RandomSelectMalfunctionedWeapons();

        if (gun.HasAcquired())
        {
            Acquired acquired = gun.GetAcquired();            
            // An existing acquisition is dropped for smoke, for an area acquisition in another
            // hex, for a normal acquisition in another location, or for any breakdown.
            if (gun.ammo == Gun.AMMO_SMOKE || 
                (acquired.type == AcquiredType.Area && acquired.location.hex != primaryLocation.hex) ||
                (acquired.type == AcquiredType.Normal && acquired.location != primaryLocation) ||
                fireAttack.breakdownWeapons.Count > 0)
            {
                gun.RemoveAcquisition();
            }
        }

        // A new or increased acquisition needs no breakdown, caliber 20 or more and non-smoke
        // ammo; area fire acquires by hex and other fire by exact location.
        if (fireAttack.breakdownWeapons.Count == 0) 
        {
            if (gun.caliber >= 20)
            {
                if (gun.targetType == Gun.TARGET_AREA)
                {
                    if (gun.ammo != Gun.AMMO_SMOKE)
                    {
                        if (gun.HasHexAcquired(primaryLocation.hex))
                        {
                            gun.acquired.IncreaseDRM();
                            gun.acquired.Refresh();
                            gun.Report(new object[] { ReportEvent.TARGET_ACQUIRED_INCREASED_ID });
                        }
                        else
                        {
                            Acquired acquired = new Acquired(primaryLocation, AcquiredType.Area, gun);
                            ww2t.scenario.AddCounter(acquired);
                            acquired.location.Refresh();
                            gun.Report(new object[] { ReportEvent.TARGET_ACQUIRED_ID });
                        }
                    }
                }
                else
                {
                    if (gun.HasLocationAcquired(primaryLocation))
                    {
                        gun.acquired.IncreaseDRM();
                        gun.acquired.Refresh();
                        gun.Report(new object[] { ReportEvent.TARGET_ACQUIRED_INCREASED_ID });
                    }
                    else
                    {
                        Acquired acquired = new Acquired(primaryLocation, AcquiredType.Normal, gun);
                        ww2t.scenario.AddCounter(acquired);
                        acquired.location.Refresh();
                        gun.Report(new object[] { ReportEvent.TARGET_ACQUIRED_ID });
                    }
                }
            }
        }

        // Cleared after the acquisition check has used it, so the breakdown list starts empty next
        // time.
        fireAttack.breakdownWeapons.Clear();

        // Removes the drawn LOS lines and draws again every location-to-location LOS stored on the
        // fire attack.
        ww2t.game.vM.Display("ClearLineOfSights", null);
        foreach (KeyValuePair<Location, Dictionary<Location, LineOfSight>> k1 in fireAttack.l2lLOS)
        {
            foreach (KeyValuePair<Location, LineOfSight> k2 in k1.Value)
            {
                ww2t.game.vM.Display("ShowLOS", new object[] { k2.Value });
            }
        }

        hasBeenDisplayed = true;
    }

    /// <summary>
    /// Flags escalate in order. A gun already intensive-fired is unchanged, and a gun that has Prep
    /// Fired becomes intensive-fired. Otherwise, if it has not malfunctioned, it is marked as Prep
    /// Fired when the first die is above its rate of fire or it fired at an area. Example: rate of
    /// fire 2 with first die 1 keeps multiple rate of fire, while a first die of 3 marks it as Prep
    /// Fired.
    /// </summary>
    private void FinishOrdnancePrepFire()
    {
        foreach (Gun gun in fireGroup.guns)
        {
            bool hasMalfunctioned = fireAttack.CheckForMalfunctionedGun(gun, originalDiceRoll.sum);
            if (gun.hasIntensiveFired) { }
            else if (gun.hasPrepFired)
            {
                gun.hasIntensiveFired = true;
            }
            else if (!hasMalfunctioned)
            {
                if (originalDiceRoll.result[0] > gun.rateOfFire || gun.wouldBeTargetType == Gun.TARGET_AREA)
                {
                    gun.hasPrepFired = true;
                }
                else
                {
                    vM.Log("Gun #" + gun.id + " retains multiple rate of fire");
                }
            }
                
            gun.Refresh();
        }
    }

    /// <summary>
    /// Same scheme as Prep Fire, except that any earlier First Fire or Final Fire makes the shot
    /// intensive.
    /// </summary>
    private void FinishOrdnanceFinalFire()
    {
        foreach (Gun gun in fireGroup.guns)
        {
            bool hasMalfunctioned = fireAttack.CheckForMalfunctionedGun(gun, originalDiceRoll.sum);
            if (gun.hasIntensiveFired) { }
            else if (gun.hasFirstFired || gun.hasFinalFired)
            {
                gun.hasIntensiveFired = true;
            }
            else if (!hasMalfunctioned)
            {
                if (originalDiceRoll.result[0] > gun.rateOfFire || gun.wouldBeTargetType == Gun.TARGET_AREA)
                {
                    gun.hasFinalFired = true;
                }
                else
                {
                    vM.Log("Gun #" + gun.id + " retains multiple rate of fire");
                }
            }
            gun.Refresh();
        }
    }

    /// <summary>
    /// Same scheme as Prep Fire, except that a bounding-fire gun not yet marked as Prep Fired
    /// becomes intensive-fired; a rate-of-fire loss sets hasPrepFired.
    /// </summary>
    private void FinishOrdnanceAdvancingFire()
    {        
        foreach (Gun gun in fireGroup.guns)
        {
            bool hasMalfunctioned = fireAttack.CheckForMalfunctionedGun(gun, originalDiceRoll.sum);
            if (gun.hasIntensiveFired) { }
            else if (gun.isBoundingFire && !gun.hasPrepFired)
            {
                gun.hasIntensiveFired = true;
            }
            else if (!hasMalfunctioned)
            {                
                if (originalDiceRoll.result[0] > gun.rateOfFire || gun.wouldBeTargetType == Gun.TARGET_AREA)
                {
                    gun.hasPrepFired = true;
                }
                else
                {
                    vM.Log("Gun #" + gun.id + " retains multiple rate of fire");
                }
            }
            gun.Refresh();
        }
    }

    /// <summary>
    /// Same scheme for First Fire, and each gun is first recorded on the moving target stack as
    /// having fired on it.
    /// </summary>
    private void FinishOrdnanceFirstFire()
    {
        foreach (Gun gun in fireGroup.guns)
        {
            fireAttack.target.movingStack.FiredUponBy(gun);
            bool hasMalfunctioned = fireAttack.CheckForMalfunctionedGun(gun, originalDiceRoll.sum);
            if (gun.hasIntensiveFired) { }
            else if (gun.hasFirstFired)
            {
                gun.hasIntensiveFired = true;
            }
            else if (!hasMalfunctioned)
            {
                if (originalDiceRoll.result[0] > gun.rateOfFire || gun.wouldBeTargetType == Gun.TARGET_AREA)
                {
                    gun.hasFirstFired = true;
                }
                else
                {
                    vM.Log("Gun #" + gun.id + " retains multiple rate of fire");
                }
            }
            gun.Refresh();
        }
    }



}

//
// **********************************************************   WW2TWithdrawFromAmbushEvent
public class WW2TWithdrawFromAmbushEvent : WW2TEvent
{
    /// <summary>
    /// Only the id is stored; Display resolves the location again through the map.
    /// </summary>
    public int locationID;
    /// <summary>
    /// The side that must decide; Block gives control to it and Free restores previousActor.
    /// </summary>
    public string actor;

    private WithdrawFromAmbushRule withdrawFromAmbushRule;
    private DontWithdrawFromAmbushRule dontWithdrawFromAmbushRule;
    /// <summary>
    /// Keeps AddRules from adding the withdraw and stay rules to the phase more than once.
    /// </summary>
    private bool haveRulesBeenAdded;

    // **********************************************************   Constructors

    public WW2TWithdrawFromAmbushEvent() 
    {
    }

    public WW2TWithdrawFromAmbushEvent(bool isBlocking_, string previousActor_,  string actor_, Location location_) :
        base(isBlocking_, previousActor_)
    {
        haveRulesBeenAdded = false;
        actor = actor_;
        locationID = location_.id;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        hasBeenDisplayed = false;
    }

    public override void Block()
    {
        // A non-blocking instance adds no rules and does not change the actor.
        if (isBlocking)
        {
            if (!haveRulesBeenAdded)
            {
                AddRules();
            }

            ww2t.scenario.actor = actor;

            // The withdraw menu is enabled only when the local GUI player is the deciding side.
            vM.Display("EnableEventWithdrawFromAmbush", new object[] { ww2t.scenario.actor == ww2t.guiActor });

            vM.Display("ShowActivePlayerColor", null);
        }

    }

    private void AddRules()
    {

        // Both decision rules receive the current phase and this event.
        withdrawFromAmbushRule = new WithdrawFromAmbushRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(withdrawFromAmbushRule);

        dontWithdrawFromAmbushRule = new DontWithdrawFromAmbushRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontWithdrawFromAmbushRule);

        haveRulesBeenAdded = true;

    }

    /// <summary>
    /// Same release order as the sniper event: rules out, unblock, restore the actor, then refresh
    /// the phase.
    /// </summary>
    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(withdrawFromAmbushRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontWithdrawFromAmbushRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display() {
        // Only a blocking instance shows anything, but hasBeenDisplayed is set in both cases, so a
        // non-blocking one counts as displayed without a view.
        if (isBlocking)
        {            
            ViewEvent ev = new ViewEvent(ww2t.map.GetLocationByID(locationID));
            ev.AddLine();
            ev.AddValue("Ambush", Color.white);
            ev.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
            ev.AddLine();
            ev.AddValue("Decide whether to withdraw from Ambush in Loc #" + locationID, Color.yellow);
            ww2t.game.vM.Display("ShowEventColored", new object[] { ev, Game.EVENT_RED });
        }
        hasBeenDisplayed = true;
    }

}

//
// **********************************************************   FactDispatcher
public class FactDispatcher
{

    /// <summary>
    /// Target object for the reflected call; GetFactInterface returns it.
    /// </summary>
    private Fact factInterface;
    private MethodInfo methodInfo;


    public FactDispatcher(Fact fI, MethodInfo mI)
    {
        factInterface = fI;
        methodInfo = mI;
    }

    public Fact GetFactInterface()
    {
        return factInterface;
    }

    public MethodInfo GetMethodInfo()
    {
        return methodInfo;
    }

    /// <summary>
    /// Invokes the method on the stored Fact with paras as arguments. A null result, as from a void
    /// method, counts as true; any other result must be a bool, or the cast throws
    /// InvalidCastException.
    /// </summary>
    public bool Call(object[] paras)
    {
        object returnBool = methodInfo.Invoke(factInterface, paras);
        if (returnBool == null)
        {
            return true;
        }

        return (bool) returnBool;
    }

}
