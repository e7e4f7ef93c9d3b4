/*
 * Builds the firing group for one fire attack. Each MMC, leader, support weapon and gun added is
 * checked against the attack type, the phase and every target location. Its firepower is kept as a
 * FireGroupFP carrying whole-entry and per-location firepower modifiers, while group-level
 * dice-roll modifiers collect in drm. The Add methods report refusal through a shared ref canDo
 * and tooltip pair, and nothing here sets canDo back to true, so one failure blocks firepower for
 * later participants. The ID lists are the serialized form that SetupFromIDs turns back into
 * objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

public class FireGroup {
	// Public properties
	public string phaseName;
	public bool isDirectedByLeader;
	public bool isFireGroup;
	public bool isMultiLocationFireGroup;
    public bool containsFlamethrower;
    public bool containsDemolitionCharge;
    public bool containsMMGOrHMG;
    public bool containsUnitsInCrestPosition;

    // Serializable
    public List<int> unitIDs;
	public List<int> swIDs;
	public List<int> gunIDs;
	public List<int> leaderIDs;
    public string side;
    public DRM drm;

    // XMLIgnores
    [XmlIgnore]
	public List<FireGroupFP> fireGroupFPs;
	[XmlIgnore]
	public bool isNewFireGroup;
	[XmlIgnore]
	public FPM fpm;
	[XmlIgnore]
	public List<MMC> mmcs;
	[XmlIgnore]
	public List<SupportWeapon> sws;
	[XmlIgnore]
	public List<Gun> guns;
	[XmlIgnore]
	public List<Leader> leaders;
	[XmlIgnore]
	public List<Location> locations;
    /// <summary>
    /// Infantry that gives up its inherent firepower by using support weapons in this group; filled
    /// by CheckSupportWeaponUsageLimits and read by AddUnit.
    /// </summary>
    [XmlIgnore]
    public List<Infantry> infantryLosingInherentFirepower;
    [XmlIgnore]
	public int hasLOS;
	/// <summary>
	/// States of hasLOS as combined by SetLOSFlag; LOS_PARTIAL means some calls had LOS and some
	/// did not.
	/// </summary>
	public static int LOS_NONE = 0;
	public static int LOS_ALL = 1;
	public static int LOS_NOBODY = 2;
	public static int LOS_PARTIAL = 3;
    [XmlIgnore]
    public float wallHedgeTEM;
    [XmlIgnore]
    public float hindranceDRM;

    // Private properties
    private Dictionary<int,int> supportWeaponUsageCount;
	/// <summary>
	/// True until the first good-order, unpinned leader sets the leadership DRM; later leaders go
	/// through Mathf.Max.
	/// </summary>
	private bool leadershipDRMIsDefault;
	private WW2T ww2t;

	// Constructors
	public FireGroup() {
		// Parameterless constructor, as XmlSerializer requires; it creates only these four lists,
		// so ww2t and the XmlIgnore collections such as locations, fpm and fireGroupFPs stay null
		// here.
		mmcs = new List<MMC>();
		sws = new List<SupportWeapon>();
		guns = new List<Gun>();
		leaders = new List<Leader>();
        wallHedgeTEM = 0f;
	}
	/// <summary>
	/// Runtime constructor: every collection starts empty, no leadership DRM is set yet and LOS
	/// starts at LOS_NONE.
	/// </summary>
	public FireGroup(WW2T ww2t_, string phaseName_) {
		ww2t = ww2t_;
		phaseName = phaseName_;
        drm = new DRM();
        unitIDs = new List<int>();
		swIDs = new List<int>();
		gunIDs = new List<int>();
		leaderIDs = new List<int>();
		mmcs = new List<MMC>();
		sws = new List<SupportWeapon>();
		guns = new List<Gun>();
		leaders = new List<Leader>();
		locations = new List<Location>();
        infantryLosingInherentFirepower = new List<Infantry>();
        supportWeaponUsageCount = new Dictionary<int,int>();
		fpm = new FPM();
		fireGroupFPs = new List<FireGroupFP>();
		leadershipDRMIsDefault = true;
        containsFlamethrower = false;
        containsDemolitionCharge = false;
        hasLOS = LOS_NONE;
        wallHedgeTEM = 0f;
        hindranceDRM = 0f;
	}

	/// <summary>
	/// Rebuilds the object lists from the ID lists; validation results stay in the local canDo and
	/// tooltip and are dropped.
	/// </summary>
	public void SetupFromIDs(FireAttack fireAttack) {
		bool canDo = true;
		string tooltip = string.Empty;
		// The IDs are copied and the lists cleared because each Add method appends the ID again;
		// otherwise every ID would appear twice. Support weapons are re-added after units, so what
		// they put into infantryLosingInherentFirepower comes after AddUnit has checked that list.
		int[] savedUnitIDs = unitIDs.ToArray();
		int[] savedLeaderIDs = leaderIDs.ToArray();
		int[] savedSWIDs = swIDs.ToArray();
		int[] savedGunIDs = gunIDs.ToArray();
		unitIDs.Clear();
		leaderIDs.Clear();
		swIDs.Clear();
		gunIDs.Clear();
		foreach (int id in savedUnitIDs) {
			AddUnit(ww2t.scenario.GetUnitKIAOrNotByID(id), ref canDo, ref tooltip, fireAttack);
		}
		foreach (int id in savedLeaderIDs) {
			AddUnit(ww2t.scenario.GetUnitKIAOrNotByID(id), ref canDo, ref tooltip, fireAttack);
		}
		foreach (int id in savedSWIDs) {
			AddSupportWeapon((SupportWeapon)ww2t.scenario.GetCounterByID(id), ref canDo, ref tooltip, fireAttack);
		}
		foreach (int id in savedGunIDs) {
			AddGun((Gun)ww2t.scenario.GetCounterByID(id), ref canDo, ref tooltip, fireAttack);
		}
	}

	/// <summary>
	/// Leaders only affect the leadership DRM and locations, while MMCs get a FireGroupFP checked
	/// against every target location; CX, crest and side apply to any unit. An MMC refused for
	/// spraying fire is not recorded, but one refused later stays in mmcs and unitIDs.
	/// </summary>
	public void AddUnit(Unit u, ref bool canDo, ref string tooltip, FireAttack fireAttack) {
		if (u.Is(typeof(Leader))) {
			Leader leader = (Leader)u;
			leaders.Add (leader);
			leaderIDs.Add (leader.id);
			if (leader.IsInGoodOrder() && !leader.isPinned) {
				// Leadership DRM is not a modifier, and can either be positive or negative
				if (leadershipDRMIsDefault) {
					// Example: eligible leaders with DRMs -1 then -2 give -1 after the first and
					// Max(-1, -2) = -1 after the second, so the larger value is kept.
					leadershipDRMIsDefault = false;
					drm.SetModifier(DRModifier.LEADERSHIP(leader.GetLeadershipDRM()));
				} else {
					drm.SetModifier(DRModifier.LEADERSHIP(Mathf.Max(drm.GetModifier(DRModifier.LEADERSHIP_NAME), leader.GetLeadershipDRM())));
				}
			}
			if (!locations.Contains(u.location)) {
				locations.Add(u.location);
			}
		} else if (u.Is(typeof(MMC))) {
			// Spraying fire cannot be mixed
			if (fireAttack.target.fireAttackTargetLocations.Count > 1 && !((MMC)u).sprayingFire){
                tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE;
                canDo = false;
            } else {
                MMC mmc = (MMC)u;
                mmcs.Add(mmc);
                unitIDs.Add(mmc.id);
                if (!locations.Contains(u.location))
                {
                    locations.Add(u.location);
                }
                // Firepower is built only while no earlier participant has failed.
                if (canDo) { 
					FireGroupFP fGFP = new FireGroupFP(mmc);
					// infantryLosingInherentFirepower only holds infantry from support weapons
					// already added to this group, so the result depends on adding order.
					if (infantryLosingInherentFirepower.Contains(mmc) || mmc.hasLostInherentFirepower) {
						fGFP.SetBaseValue(0);
                        tooltip = Tooltip.TOOLTIP_FIRE_UNIT_HS_WEAPON_USED;
                        canDo = false;
					} else {
						fGFP.SetBaseValue(mmc.fp);
						// Assault fire needs the Advancing Fire phase, an assault-fire MMC that is
						// not bounding fire, and no target beyond its normal range.
						if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCING_FIRE && mmc.assaultFire && !mmc.isBoundingFire && !fGFP.HasFPModifier(FPModifier.LONG_RANGE_FIRE_NAME) && !IsLongRangeFire(mmc, fireAttack)) {
							fGFP.SetToAssaultFire();
						}
					}
					if (canDo) {
						// MMC Firepower
						fireGroupFPs.Add(fGFP);
						// fGFP is already in fireGroupFPs, so it stays there even if a location
						// check below sets canDo false; each target location gets its own call.
						foreach (KeyValuePair<Location, FireAttackTargetLocation> kVP in fireAttack.target.fireAttackTargetLocations) {
							SetMMCFirepower(fGFP, ref canDo, ref tooltip, mmc, kVP.Value, fireAttack);
						}
					}
				}
			}
		}
        // Applies to every unit type, leaders included; side ends up as the owner of the last unit
        // added.
        if (u.isExhausted) {
            drm.SetModifier(DRModifier.CX());
        }
        if (u.hasCrestStatus && !containsUnitsInCrestPosition) {
            containsUnitsInCrestPosition = true;
        }
        side = u.owner;
	}

	/// <summary>
	/// Follows AddUnit's pattern for a support weapon, adding per-possessor usage limits and
	/// weapon-specific checks once firepower is accepted. Except for placed demolition charges, the
	/// weapon must have a possessing infantry unit, since the limit check reads it unconditionally.
	/// </summary>
	public void AddSupportWeapon(SupportWeapon sw, ref bool canDo, ref string tooltip, FireAttack fireAttack) {
        // Spraying fire cannot be mixed
        if (fireAttack.target.fireAttackTargetLocations.Count > 1 && !sw.sprayingFire) {
            tooltip = Tooltip.TOOLTIP_SPRAYING_FIRE_SW;
            canDo = false;
        } else {
            sws.Add(sw);
            swIDs.Add(sw.id);
			if (fireAttack.type != FireAttackType.PlacedDC) { 
				CheckSupportWeaponUsageLimits(ref canDo, ref tooltip, sw);
			}
			if (canDo) {
				FireGroupFP fGFP = new FireGroupFP(sw);
				fGFP.SetBaseValue(sw.GetFP());
                if (!locations.Contains(sw.location))
                {
                    locations.Add(sw.location);
                }
                if (canDo) {
				    // SW Firepower
					fireGroupFPs.Add(fGFP);
					foreach (KeyValuePair<Location, FireAttackTargetLocation> kVP in fireAttack.target.fireAttackTargetLocations) {
						SetSupportWeaponFirepower (fGFP, ref canDo, ref tooltip, sw, kVP.Value, fireAttack);
					}
				}
			}
			// Group-level effects are applied only if every check so far passed.
			if (canDo) {
				// SW DRM
				if (sw.Is(typeof(Flamethrower))) {
					containsFlamethrower = true;
                } else if (sw.Is(typeof(DemolitionCharge))) {
					DemolitionCharge dc = (DemolitionCharge)sw;
					containsDemolitionCharge = true;
					if (dc.ownerWasCX) {
						drm.SetModifier(DRModifier.CX());
					}
					// Thrown charges add THROWN_DC(2), plus THROWN_DC_AFPH when thrown in the
					// Advancing Fire phase without bounding fire.
					if (fireAttack.type == FireAttackType.ThrownDC || fireAttack.type == FireAttackType.ThrownDCResponse) {
						drm.SetModifier(DRModifier.THROWN_DC(2f));
						if (!dc.isBoundingFire && ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCING_FIRE) {
							drm.SetModifier(DRModifier.THROWN_DC_AFPH());
						}
					}
                } else if (sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun))) {
                    containsMMGOrHMG = true;
                    // MMG/HMG with locked covered arc can't fire outside that arc
                    if (sw.HasCoveredArc() && sw.coveredArc.isFixed) {
                        // A fixed covered arc must include every target location; the first
                        // location outside it refuses the weapon.
                        foreach (KeyValuePair<Location, FireAttackTargetLocation> kVP in fireAttack.target.fireAttackTargetLocations) {
                            if (!sw.coveredArc.CoversLocation(kVP.Key)) {
                                tooltip = Tooltip.TOOLTIP_FIRE_GROUP_CA;
                                canDo = false;
                                break;
                            }
                        }
                    }
                }
                // A weapon carried by exhausted infantry adds the same CX DRM as an exhausted
                // unit.
                if (sw.isPossessed && sw.isPossessedByInfantry.isExhausted) {
                    drm.SetModifier(DRModifier.CX());
                }
			}
            side = sw.owner;
		}
	}

	/// <summary>
	/// The gun is always recorded in guns and gunIDs; only its FireGroupFP is held back when a
	/// check fails.
	/// </summary>
	public void AddGun(Gun g, ref bool canDo, ref string tooltip, FireAttack fireAttack) {
		guns.Add(g);
		gunIDs.Add(g.id);
		// Flag if a gun has already fired
		if ((ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE && g.hasPrepFired) ||
            (ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE && g.hasFinalFired) ||
            (ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT && g.hasFirstFired) ||
            (ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCING_FIRE && (g.hasPrepFired && g.isBoundingFire))) {
            // Firing again in the same phase marks the attack as intensive fire instead of
            // refusing it; in Advancing Fire the gun counts only if it prep-fired and is bounding
            // fire.
            fireAttack.intensiveFireUsed = true;
        }
		FireGroupFP fGFP = new FireGroupFP(g);
        int aPFP = 0;
        // APHE against infantry passes -1 to the ordnance firepower lookup.
        if (g.wouldBeTargetType == Gun.TARGET_INFANTRY && g.wouldBeAmmo == Gun.AMMO_APHE) {
            aPFP = -1;
        }
        float FP = ww2t.infantryFireTable.GetOrdnanceFirepower(g.caliber, aPFP);
		// Area fire halves the ordnance firepower and maps the halved value through GetFirepower.
		if (g.wouldBeTargetType == Gun.TARGET_AREA) {
			FP = ww2t.infantryFireTable.GetFirepower(FP / 2f, 0);
		}
		fGFP.SetBaseValue(FP);
        if (!locations.Contains(g.location))
        {
            locations.Add(g.location);
        }
		foreach (KeyValuePair<Location, FireAttackTargetLocation> kVP in fireAttack.target.fireAttackTargetLocations) {
			float dist = g.hex.DistanceFrom(kVP.Key.hex);
			float elev = Mathf.Abs(g.location.GetLevelAboveOrBelowGround() - kVP.Key.GetLevelAboveOrBelowGround());
			// A target whose level difference exceeds its hex distance is refused; distance 1 with
			// levels 2 apart fails, distance 2 with levels 2 apart passes.
			if (dist < elev) {
				tooltip = Tooltip.TOOLTIP_FIRE_GROUP_GUN_ELEVATION;
				canDo = false;
				break;
			}
		}
		// canDo also reflects earlier participants' failures, so a gun that passed here can still
		// be left without firepower.
		if (canDo) {
			fireGroupFPs.Add(fGFP);
		}
        side = g.owner;
	}

	/// <summary>
	/// Counts the weapons one possessor uses. The count is the weapons already added from that
	/// possessor in this group plus its weaponsUsed entries, plus one for this weapon unless
	/// weaponsUsed already holds its id. SMC and half-squad allow 1 and squads allow 2; a
	/// half-squad or squad at its limit loses inherent firepower.
	/// </summary>
	void CheckSupportWeaponUsageLimits(ref bool canDo, ref string tooltip, SupportWeapon sw) {
		if (!supportWeaponUsageCount.ContainsKey(sw.isPossessedBy)) {
			supportWeaponUsageCount.Add(sw.isPossessedBy, 0);
		}

		// Example for a squad with empty weaponsUsed: the first weapon gives 0 + 0 + 1 = 1, the
		// second 1 + 0 + 1 = 2 and costs inherent firepower, and the third 2 + 0 + 1 = 3 is
		// refused.
		int count = supportWeaponUsageCount[sw.isPossessedBy] + sw.isPossessedByInfantry.weaponsUsed.Count;
		if (!sw.isPossessedByInfantry.weaponsUsed.Contains(sw.id)) {
			count += 1;
			supportWeaponUsageCount[sw.isPossessedBy] += 1;
		}

		// Types are tested in this order and the first match decides; other possessor types have
		// no limit.
		if (sw.isPossessedByInfantry.Is(typeof(SMC)) && count > 1) {
			tooltip = Tooltip.TOOLTIP_SMC_SW_USAGE_COUNT;
			canDo = false;
		} else if (sw.isPossessedByInfantry.Is(typeof(HalfSquad))) {
			if (count > 1) {
				tooltip = Tooltip.TOOLTIP_HALFSQUAD_SW_USAGE_COUNT;
				canDo = false;
			} else if (count == 1) {
				infantryLosingInherentFirepower.Add(sw.isPossessedByInfantry);
			}
		} else if (sw.isPossessedByInfantry.Is(typeof(Squad))) {
			if (count > 2) {
				tooltip = Tooltip.TOOLTIP_SQUAD_SW_USAGE_COUNT;
				canDo = false;
			} else if (count == 2) {
				infantryLosingInherentFirepower.Add(sw.isPossessedByInfantry);
			}
		}
	}

	/// <summary>
	/// Folds one LOS result into hasLOS: the first call gives LOS_ALL or LOS_NOBODY, a differing
	/// later result gives LOS_PARTIAL, and LOS_PARTIAL never changes. For example, LOS, LOS, none
	/// gives ALL, ALL, PARTIAL, and wallHedgeTEM keeps the largest value seen.
	/// </summary>
	public void SetLOSFlag(LineOfSight los) {
        wallHedgeTEM = Mathf.Max(wallHedgeTEM, los.wallHedgeTEM);

        if (los.hasLOS) {
			if (hasLOS == LOS_NONE) {
				hasLOS = LOS_ALL;
			} else if (hasLOS == LOS_NOBODY) {
				hasLOS = LOS_PARTIAL;
			}
		} else {
			if (hasLOS == LOS_ALL) {
				hasLOS = LOS_PARTIAL;
			} else if (hasLOS == LOS_NONE) {
				hasLOS = LOS_NOBODY;
			}
		}
	}

	/// <summary>
	/// Checks one target location for a support weapon and attaches modifiers. Those set without a
	/// location apply to the whole entry, those with fALocation only to that location. Beyond twice
	/// the range the weapon is refused, and between range and twice range it is long range.
	/// </summary>
	void SetSupportWeaponFirepower(FireGroupFP fireGroupFP, ref bool canDo, ref string tooltip, SupportWeapon sw, FireAttackTargetLocation fALocation, FireAttack fireAttack) {
		float dist = fALocation.location.hex.DistanceFrom(sw.hex);
		if (dist <= sw.GetRange()*2) {
            // Final Protective Fire by a weapon that already first-fired needs an adjacent hex
            // within normal range.
            if (fireAttack.type == FireAttackType.FinalFire && sw.hasFirstFired) {
                if (!fALocation.location.hex.IsAdjacent(sw.location.hex) || dist > sw.GetRange())
                {
                    tooltip = Tooltip.TOOLTIP_FINAL_FIRE_RANGE;
                    canDo = false;
                }
                else
                {
                    fireGroupFP.SetFPModifier(FPModifier.FP_FIRE());
                }
            }
            else if ((fireAttack.type == FireAttackType.AdvancingFire || fireAttack.type == FireAttackType.PlacedDC))
            {
                // Bounding fire, demolition charges and flamethrowers skip the advancing-fire
                // modifier, and placed charges go through this branch too.
                if (!sw.isBoundingFire && !sw.Is(typeof(DemolitionCharge)) && !sw.Is(typeof(Flamethrower))) {
                    fireGroupFP.SetFPModifier(FPModifier.ADVANCING_FIRE());
                }
            }
            else if (fireAttack.type == FireAttackType.FirstFire && sw.hasFinalFired) {
                // Tested before the hasFirstFired branch, so a weapon with both flags follows this
                // rule; adjacency here is by location, not by hex.
                if (!fALocation.location.IsADJACENT(sw.location) || dist > sw.GetRange())
                {
                    tooltip = Tooltip.TOOLTIP_FINAL_PROTECTIVE_FIRE_RANGE;
                    canDo = false;
                }
                else
                {
                    fireGroupFP.SetFPModifier(FPModifier.FP_FIRE());
                }
            }else if (fireAttack.type == FireAttackType.FirstFire && sw.hasFirstFired) {
                // Subsequent First Fire is refused beyond normal range, when a known enemy is
                // nearer than the target (searched to the truncated target distance), or beyond
                // one hex for a weapon with a fire lane.
                if (dist > sw.GetRange()) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_RANGE;
                    canDo = false;
                } else if (DistanceToClosestKnownEnemyUnit(sw.isPossessedByInfantry, (int)dist, ww2t.scenario.GetOtherSide(sw.owner)) < dist) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_KNOWN_ENEMY;
                    canDo = false;
                } else if (sw.hasFireLane && dist > 1f) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_FIRE_LANE;
                    canDo = false;
                } else {
                    fireGroupFP.SetFPModifier(FPModifier.SUBSEQUENT_FIRST_FIRE());
                }
            }
            // Snap shot applies to First Fire aimed at a hexside, on top of any modifier set
            // above.
            if (canDo && (fireAttack.type == FireAttackType.FirstFire && fireAttack.target.isAimedAtHexSide)) {
                fireGroupFP.SetFPModifier(FPModifier.SNAP_SHOT_FIRE());
            }
			if (canDo) {
				if (dist <= sw.GetRange()) {
                    if (!sw.Is(typeof(Flamethrower)) && !sw.Is(typeof(DemolitionCharge))) {
						// Point Blank
						if (fALocation.location == sw.location) {
							// The same location gives TPB_FIRE; an adjacent location, or an
							// adjacent hex where the weapon is higher or exactly one level away,
							// gives PB_FIRE. Flamethrowers and charges get neither.
							fireGroupFP.SetFPModifier(fALocation, FPModifier.TPB_FIRE());
						} else if (fALocation.location.IsADJACENT(sw.location)
                            || (fALocation.location.hex.IsAdjacent(sw.location.hex) && (sw.location.level > fALocation.location.level || Mathf.Abs(sw.location.level - fALocation.location.level) == 1))) {
							fireGroupFP.SetFPModifier(fALocation, FPModifier.PB_FIRE());
						}
					}
				} else {
					// Long Range
					fireGroupFP.SetFPModifier(fALocation, FPModifier.LONG_RANGE_FIRE());
					// In heavy winds a long-range flamethrower may only fire downwind, judged by
					// the direction from its hex to the target hex.
					if (sw.Is(typeof(Flamethrower)) && ww2t.scenario.ecConditions.windForce == WindForce.HeavyWinds) {
						Direction dir = Map.GetDirectionFromHexToHex(sw.hex, fALocation.location.hex);
						if (!ww2t.scenario.ecConditions.IsDownwindDirection(dir)) {
							tooltip = Tooltip.TOOLTIP_SHOOT_FT_WIND_DIRECTION;
							canDo = false;
						}
					}
				}
				if (canDo) {
					// Dash
					if (fireAttack.type == FireAttackType.FirstFire && fireAttack.target.movingStack.HasDashedDuringLastMove()) {
						// dashLocations is read at indices 0 and 2, so it needs at least three
						// entries; DASH applies only if neither location is both open ground and
						// in LOS.
						Location dashLocation1 = ww2t.map.GetLocationByID(fireAttack.target.movingStack.dashLocations[0]);
						Location dashLocation2 = ww2t.map.GetLocationByID(fireAttack.target.movingStack.dashLocations[2]);
						LineOfSight dashLOS1 = new LineOfSight(ww2t, sw.location, dashLocation1, null, false, true, false);
						LineOfSight dashLOS2 = new LineOfSight(ww2t, sw.location, dashLocation2, null, false, true, false);
						if (!dashLocation1.hex.IsOpenGroundForMovement() || !dashLOS1.hasLOS) {
							if (!dashLocation2.hex.IsOpenGroundForMovement() || !dashLOS2.hasLOS) {
                                fireGroupFP.SetFPModifier(fALocation, FPModifier.DASH());
							}
						}
					}
					// SMC
					if (sw.isPossessed) {
						// An SMC carrier and a pinned carrier each add a firepower modifier.
						if (sw.isPossessedByInfantry.Is(typeof(SMC))) {
							fireGroupFP.SetFPModifier(FPModifier.SMC_FIRE());
						}
						if (sw.isPossessedByInfantry.isPinned) {
							fireGroupFP.SetFPModifier(FPModifier.PINNED_FIRE());
						}
					}
					// Flamethrower
					if (sw.Is(typeof(Flamethrower))) {
						// Flamethrowers are refused more than two levels away and get FT_HEIGHT at
						// exactly two.
						float elev = Mathf.Abs(sw.location.level - fALocation.location.level);
						if (elev > 2) {
							tooltip = Tooltip.TOOLTIP_FLAMETHROWER_LEVELS;
							canDo = false;
						} else if (elev == 2) {
							fireGroupFP.SetFPModifier(fALocation, FPModifier.FT_HEIGHT());
						}
					}
				}
			}
		} else {
			tooltip = Tooltip.TOOLTIP_RANGE_OUT_OF_REACH;
			canDo = false;
		}
	}

	/// <summary>
	/// Counterpart of SetSupportWeaponFirepower for an MMC using mmc.range, with the same range
	/// bands, fire-phase rules, point blank and dash. It adds spraying-fire limits, has no
	/// fire-lane, flamethrower or possessor checks, and takes pinned status from the MMC itself.
	/// </summary>
	void SetMMCFirepower(FireGroupFP fireGroupFP, ref bool canDo, ref string tooltip, MMC mmc, FireAttackTargetLocation fALocation, FireAttack fireAttack) {
		float dist = fALocation.location.hex.DistanceFrom(mmc.hex);
		if (dist <= mmc.range*2) {
			if (fireAttack.type == FireAttackType.FinalFire && mmc.hasFirstFired) {
				// Final Protective Fire
				if (!fALocation.location.hex.IsAdjacent(mmc.location.hex) || dist > mmc.range) {
					tooltip = Tooltip.TOOLTIP_FINAL_FIRE_RANGE;
					canDo = false;
				} else {
					fireGroupFP.SetFPModifier(FPModifier.FP_FIRE());
				}
			} else if (fireAttack.type == FireAttackType.AdvancingFire) {
				if (!mmc.isBoundingFire) {
					fireGroupFP.SetFPModifier(FPModifier.ADVANCING_FIRE());
				}
			} else if (fireAttack.type == FireAttackType.FirstFire && mmc.hasFinalFired) {
                // Final Protective Fire Phase during other Player's First Fire Phase
                if (!fALocation.location.IsADJACENT(mmc.location) || dist > mmc.range)
                {
                    tooltip = Tooltip.TOOLTIP_FINAL_FIRE_RANGE;
                    canDo = false;
                }
                else
                {
                    fireGroupFP.SetFPModifier(FPModifier.FP_FIRE());
                }
            } else if (fireAttack.type == FireAttackType.FirstFire && mmc.hasFirstFired) {
                // Second or later First Fire
                if (dist > mmc.range) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_RANGE;
                    canDo = false;
                } else if (DistanceToClosestKnownEnemyUnit(mmc, (int)dist, ww2t.scenario.GetOtherSide(mmc.owner)) < dist) {
                    tooltip = Tooltip.TOOLTIP_SUBSEQUENT_FIRST_FIRE_KNOWN_ENEMY;
                    canDo = false;
                } else {
                    fireGroupFP.SetFPModifier(FPModifier.SUBSEQUENT_FIRST_FIRE());
                }
			}
			// Spraying fire reaches at most 3 hexes, and a target location without units gets its
			// own modifier.
			if (canDo && fireAttack.sprayingFireUsed) {
				if (dist > 3) {
                    tooltip = Tooltip.TOOLTIP_SPRAYING_DISTANCE_MMC;
                    canDo = false;
				} else if (fALocation.units.Count == 0) {
					fireGroupFP.SetFPModifier(fALocation, FPModifier.SPRAYING_FIRE_AGAINST_EMPTY_LOCATION());
				}
			}
            if (canDo && (fireAttack.type == FireAttackType.FirstFire && fireAttack.target.isAimedAtHexSide)) {
                fireGroupFP.SetFPModifier(FPModifier.SNAP_SHOT_FIRE());
            }
            if (canDo) {
				// Point Blank
				if (dist <= mmc.range) {
					if (fALocation.location == mmc.location) {
						fireGroupFP.SetFPModifier(fALocation, FPModifier.TPB_FIRE());
					} else if (fALocation.location.IsADJACENT(mmc.location)
                        || (fALocation.location.hex.IsAdjacent(mmc.location.hex) && (mmc.location.level > fALocation.location.level || Mathf.Abs(mmc.location.level - fALocation.location.level) == 1))) {
						fireGroupFP.SetFPModifier(fALocation, FPModifier.PB_FIRE());
					}
				} else {
					// Long Range
					fireGroupFP.SetFPModifier(fALocation, FPModifier.LONG_RANGE_FIRE());
				}
				// Pinned
				if (mmc.isPinned) {
					fireGroupFP.SetFPModifier(FPModifier.PINNED_FIRE());
				}
				// Dash
				if (fireAttack.type == FireAttackType.FirstFire && fireAttack.target.movingStack.HasDashedDuringLastMove()) {
					Location dashLocation1 = ww2t.map.GetLocationByID(fireAttack.target.movingStack.dashLocations[0]);
					Location dashLocation2 = ww2t.map.GetLocationByID(fireAttack.target.movingStack.dashLocations[2]);
					LineOfSight dashLOS1 = new LineOfSight(ww2t, mmc.location, dashLocation1, mmc, false, true, false);
					LineOfSight dashLOS2 = new LineOfSight(ww2t, mmc.location, dashLocation2, mmc, false, true, false);
					if (!dashLocation1.hex.IsOpenGroundForMovement() || !dashLOS1.hasLOS) {
						if (!dashLocation2.hex.IsOpenGroundForMovement() || !dashLOS2.hasLOS) {
							fireGroupFP.SetFPModifier(fALocation, FPModifier.DASH());
						}
					}
				}
			}
		} else {
			tooltip = Tooltip.TOOLTIP_RANGE_OUT_OF_REACH;
			canDo = false;
		}
	}

	/// <summary>
	/// True if any target location lies beyond normal range; AddUnit uses it to deny assault fire.
	/// </summary>
	private bool IsLongRangeFire(MMC mmc, FireAttack fireAttack) {
		foreach (KeyValuePair<Location, FireAttackTargetLocation> kVP in fireAttack.target.fireAttackTargetLocations) {
			if (kVP.Value.location.hex.DistanceFrom(mmc.hex) > mmc.range) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Scans hex rings outward from u, from radius 1 to maxRadius, and returns the radius of the
	/// first ring with an enemy unit that IsKnownEnemy accepts, skipping off-map and offboard
	/// hexes. If none is found it returns maxRadius, so callers fail only on a strictly nearer
	/// known enemy; with the target 4 hexes away, a known enemy at 2 gives 2 &lt; 4. u's own hex is
	/// never checked.
	/// </summary>
	float DistanceToClosestKnownEnemyUnit(Unit u, int maxRadius, string enemy) {
		int firstEnemyUnitRadius = maxRadius;
		bool breakOut = false;
		for (int i=1; i<=maxRadius; i++) {
			List<HexCubeCoord> ring = HexCubeCoord.RING(u.hex.cubeCoord, i);
			foreach (HexCubeCoord coord in ring) {
				Hex hex = ww2t.map.GetHexByCubeCoord(coord);
				// Not on map?
				if (hex == null || hex.IsOffboard()) {
					continue;
				}
				// No enemies?
				if (hex.GetUnits(enemy).Count == 0) {
					continue;
				}
				// Any known enemy unit in the hex?
				foreach (Unit tU in hex.GetUnits(enemy)) {
					if (tU.IsKnownEnemy(u)) {
						firstEnemyUnitRadius = i;
						breakOut = true;
						break;
					}
				}
				if (breakOut) {
					// Pushing i past maxRadius ends the outer loop after the inner break.
					i = maxRadius + 1;
					break;
				}
			}
		}
		return firstEnemyUnitRadius;
	}
}

/// <summary>
/// Firepower of one counter in a fire group: a base value, modifiers for the whole entry, and
/// per-target-location FP and DR modifiers created on first use.
/// </summary>
public class FireGroupFP {
    public PlayerCounter playerCounter;
    public int playerCounterID;
	public FPM fpm;
	/// <summary>
	/// Result of the last GetFP call, overwritten each time.
	/// </summary>
	public float finalFP;
	public SupportWeapon sw;
	public Gun gun;
	public Unit unit;
	float fp;
	Dictionary<FireAttackTargetLocation,FPM> locationFPMs;
    Dictionary<FireAttackTargetLocation, DRM> locationDRMs;
    bool isUsingAssaultFire;

	/// <summary>
	/// For a support weapon or gun, unit is the possessing infantry; any other counter must be a
	/// Unit or the cast throws.
	/// </summary>
	public FireGroupFP(PlayerCounter playerCounter_) {
        playerCounter = playerCounter_;
        playerCounterID = playerCounter.id;
		if (playerCounter.Is (typeof(SupportWeapon))) {
			sw = (SupportWeapon)playerCounter;
			unit = sw.isPossessedByInfantry;
		} else if (playerCounter.Is (typeof(Gun))) {
			gun = (Gun)playerCounter;
			unit = gun.isPossessedByInfantry;
		} else {
			unit = (Unit)playerCounter;
		}
		fpm = new FPM ();
		locationFPMs = new Dictionary<FireAttackTargetLocation,FPM> ();
		locationDRMs = new Dictionary<FireAttackTargetLocation,DRM> ();
	}
	public void SetBaseValue(float fp_) {
		fp = fp_;
	}
	public void SetFPModifier(FPModifier fpModifier) {
		fpm.SetModifier (fpModifier);
	}
	public void AddFPModifier(FPModifier fpModifier) {
		fpm.AddModifier (fpModifier);
	}
	/// <summary>
	/// The FPM for a location is created the first time a modifier is set for it.
	/// </summary>
	public void SetFPModifier(FireAttackTargetLocation l, FPModifier fpModifier) {
		if (!locationFPMs.ContainsKey (l)) {
			locationFPMs.Add (l, new FPM ());
		}
		locationFPMs [l].SetModifier (fpModifier);
	}
	public void SetDRModifier(FireAttackTargetLocation l, DRModifier drModifier) {
		if (!locationDRMs.ContainsKey (l)) {
			locationDRMs.Add (l, new DRM ());
		}
		locationDRMs [l].SetModifier (drModifier);
	}
	public void AddDRModifier(FireAttackTargetLocation l, DRModifier drModifier) {
		if (!locationDRMs.ContainsKey (l)) {
			locationDRMs.Add (l, new DRM ());
		}
		locationDRMs [l].AddModifier (drModifier);
	}
	public bool HasFPModifier(string name) {
		return fpm.HasModifier (name);
	}
	public void SetToAssaultFire() {
		isUsingAssaultFire = true;
	}

	/// <summary>
	/// The entry's modifier result times the location's, or the entry's alone when the location has
	/// none.
	/// </summary>
	public float GetFPMResult(FireAttackTargetLocation l) {
		float result = fpm.result;
		if (locationFPMs.ContainsKey(l)) {
			result *= locationFPMs [l].result;
		}

		return result;
	}

    /// <summary>
    /// Only per-location DR modifiers count; a location without any gives 0.
    /// </summary>
    public float GetDRMResult(FireAttackTargetLocation l)
    {
        float result = 0f;
        if (locationDRMs.ContainsKey(l))
        {
            result += locationDRMs[l].result;
        }

        return result;
    }

    /// <summary>
    /// Returns null when nothing was set for the location.
    /// </summary>
    public FPM GetLocationFPM(FireAttackTargetLocation l) {
		FPM result = null;
		if (locationFPMs.ContainsKey(l)) {
			result = locationFPMs [l];
		}

		return result;
	}

	public DRM GetLocationDRM(FireAttackTargetLocation l) {
		DRM result = null;
		if (locationDRMs.ContainsKey(l)) {
			result = locationDRMs [l];
		}

		return result;
	}

	/// <summary>
	/// Final firepower is base × entry modifiers × location modifiers × fireGroupFPM ×
	/// targetGroupFPM, and assault fire then adds 1 and rounds up. Example: base 3 with a 0.5
	/// modifier and both multipliers at 1 gives 1.5, or 2.5 rounded up to 3 with assault fire.
	/// </summary>
	public float GetFP(float fireGroupFPM, float targetGroupFPM, FireAttackTargetLocation l, bool ignoreLOS = false) {
		float result = 0;
        result = fp;

        result *= fpm.result;
		if (locationFPMs.ContainsKey(l)) {
			bool hasNoLOSModifier = false;
			// With ignoreLOS, NO_LOS is removed only for this product and added back with
			// AddModifier, so the stored FPM still holds it.
			if (ignoreLOS && locationFPMs[l].HasModifier(FPModifier.NO_LOS_NAME)) {
				hasNoLOSModifier = true;
				locationFPMs [l].RemoveModifier (FPModifier.NO_LOS_NAME);
			}

			result *= locationFPMs [l].result;

			if (hasNoLOSModifier) {
				locationFPMs [l].AddModifier (FPModifier.NO_LOS());
			}
		}
		result *= fireGroupFPM;
		result *= targetGroupFPM;

		// Assault fire adds 1, rounded up
		if (isUsingAssaultFire) {
			result += 1;
			result = Mathf.Ceil (result);
		}

		finalFP = result;
		return result;
	}
}
