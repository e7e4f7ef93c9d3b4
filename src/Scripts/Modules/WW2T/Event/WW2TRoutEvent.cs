/*
 * Carries out one rout or low crawl of a group of units from one hex, then, for a rout, resolves
 * interdiction of broken units that end in open ground or pass a row-house vertex. The event keeps
 * both live objects and their ids, and IsInitialized rebuilds whichever objects are missing from
 * the ids, so Display works right after construction and after a reload. Display moves the units
 * and their moving stack, settles entrenchment, runs a morale check for each interdicted broken
 * unit, folds replacement units back into the stack and recomputes must/can rout flags. Free hands
 * control back to previousActor and refreshes the current phase.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class WW2TRoutEvent : WW2TEvent {

  public int							originLocationID;
  public int							locationID;
  public string							actor;
  public List<int>						routingUnitIDs;
  public float							mfCost;
  public bool	                        isLowCrawl;
  /// <summary>
  /// MovingStack.NO_VERTEX when the move uses no row-house bypass; otherwise the vertex direction
  /// cast to int, resolved again against the destination hex in IsInitialized.
  /// </summary>
  public int                            rowHouseBypassVertexIndex;

  private Location						originLocation;
  private Location						location;
  private HexVertex                     rowHouseBypassVertex;
  /// <summary>
  /// Kept in step with routingUnitIDs; the list can grow in Display when a morale check produces
  /// replacement units.
  /// </summary>
  private List<Unit>					routingUnits;		// they must be in the same hex

  

  public WW2TRoutEvent() {
  }

  /// <summary>
  /// Keeps the passed objects and records their ids too, so the event can be rebuilt by
  /// IsInitialized without the objects.
  /// </summary>
  public WW2TRoutEvent(bool isBlocking_, string previousActor_, Location originLocation_, Location location_, List<Unit> routingUnits_, float mfCost_, bool isLowCrawl_, HexVertex rowHouseBypassVertex_) : base(isBlocking_, previousActor_) {
	originLocationID = originLocation_.id;
	locationID = location_.id;
	actor = previousActor_;
    routingUnits = routingUnits_;
    isLowCrawl = isLowCrawl_;
    mfCost = mfCost_;
	routingUnitIDs = new List<int>();
	foreach (Unit u in routingUnits) {
	  routingUnitIDs.Add(u.id);
	}
    // A null vertex is stored as NO_VERTEX, which is the value IsInitialized tests before looking
    // a vertex up.
    if (rowHouseBypassVertex_ == null) {
      rowHouseBypassVertexIndex = MovingStack.NO_VERTEX;
    } else {
      rowHouseBypassVertex = rowHouseBypassVertex_;
      rowHouseBypassVertexIndex = (int)rowHouseBypassVertex.direction;
    }
  }

  public override void IsInitialized() {
	base.IsInitialized();
	originLocation = ww2t.map.GetLocationByID(originLocationID);
	location = ww2t.map.GetLocationByID(locationID);
    // Only rebuilt when absent, so a list handed to the constructor is kept as is rather than
    // replaced from ids.
    if (routingUnits == null) {
      routingUnits = new List<Unit>();
      foreach (int id in routingUnitIDs) {
	    routingUnits.Add((Unit)ww2t.scenario.GetCounterByID(id));
      }
    }
    if (rowHouseBypassVertexIndex != MovingStack.NO_VERTEX && rowHouseBypassVertex == null) {
      // The vertex is looked up on the destination hex, not the origin hex.
      rowHouseBypassVertex = location.hex.GetHexVertexByIndex(rowHouseBypassVertexIndex);
    }
  }

  public override void Free() {
	ww2t.scenario.actor = previousActor;
	ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
  }

  public override void Display() {
	hasBeenDisplayed = true;
    // The stack is found for the routing units at the origin location, before any unit has moved.
    MovingStackQuery stackQuery = ww2t.scenario.QueryMovingStack(routingUnits);
    MovingStack ms = ww2t.scenario.GetMovingStack(stackQuery, routingUnits, originLocation);
    // didTrenchMove stays true only if every unit is entrenched; didTrenchUnEntrenchIfNotMoved
    // turns true if any unit is.
    bool didTrenchMove = true;
    bool didTrenchUnEntrenchIfNotMoved = false;
    foreach (Unit unit in ms.GetUnits()) {
      if (isLowCrawl) {
        unit.LowCrawl(mfCost, location);
	  } else {
		unit.Rout(mfCost, location);
      }
      if (unit.isEntrenched) {
        didTrenchUnEntrenchIfNotMoved = true;
      } else {
        didTrenchMove = false;
      }
    }
    if (isLowCrawl) {
      ms.LowCrawl(location, mfCost);
    } else {
      ms.Rout(location, rowHouseBypassVertex, mfCost);
    }
    // The trench counts as moved only if the stack reports it and all units were entrenched; e.g.
    // one entrenched and one open unit gives false, and since one was entrenched, every unit in
    // the stack un-entrenches.
    bool trenchHasMoved = ms.HasTrenchMovedDuringLastMove() && didTrenchMove;
    if (!trenchHasMoved && didTrenchUnEntrenchIfNotMoved) {
      foreach (Unit unit in ms.GetUnits()) {
        unit.UnEntrench();
      }
    }
    if (!isLowCrawl) {
      // The defending side is whichever of attacker and defender is not the acting side.
      string defender = actor == ww2t.scenario.attacker ? ww2t.scenario.defender : ww2t.scenario.attacker;
      string defenderNationality = ww2t.scenario.GetNationalityBySide(defender);
      // check for interdiction in Open Ground
      if (ms.GetLastLocation().hex.IsOpenGroundForMovement() || rowHouseBypassVertex != null) {
        // The first unbroken leader found in the stack lends its leadership DRM to every
        // interdiction morale check; with none the DRM is 0.
        Leader leaderForNMC = null;
        foreach (Unit unit in ms.GetUnits()) {
          if (unit.Is(typeof(Leader))) {
            Leader leader = (Leader)unit;
            if (!unit.isBroken) {
              leaderForNMC = leader;
              break;
            }
          }
        }
        foreach (Unit unit in ms.GetUnits()) {
          // Interdiction only applies to broken units; a rolled result equal to brokenMorale
          // passes but pins the unit, a lower one passes cleanly.
          if (unit.isBroken && !trenchHasMoved	// Trench may not be interdicted - it's being set up
            && IsInterdicted(unit, ww2t)) {

	        ViewEvent v = new ViewEvent(unit.location);
	        v.AddLine();
	        v.AddValue("Interdiction by");
	        v.AddValue(defenderNationality, Color.blue);
	        v.AddLine();
            vM.Log("Infantry is interdicted in Open Ground, must pass NMC");
            int drm = leaderForNMC == null ? 0 : leaderForNMC.GetLeadershipDRM();
            MoraleCheckResult pr = unit.MoraleCheck(drm);
		    v.AddValue("MC original/final DR " + pr.originalDR + "/" + pr.finalDR);
		    v.AddLine();
            if (pr.finalDR <= unit.brokenMorale) {
			  if (pr.finalDR == unit.brokenMorale) {
			    unit.isPinned = true;
				v.AddValue("Unit #" + unit.id + " is Pinned");
			  }
            } else {
              // A failed check with resulting units means casualty reduction; any unit other than
              // the original is added to routingUnits and, if it may or must rout, the current
              // blocking must-or-can-rout event is released and a new one for that unit is put
              // first in the queue.
              if (pr.resultingUnits.Count > 0) {
                if (pr.result == MoraleCheckResult.CR_BROKEN) {
			      v.AddValue("Unit #" + unit.id + " suffers Casualty Reduction");
                } else if (pr.result == MoraleCheckResult.CR_BROKEN_ELR) {
			      v.AddValue("Unit #" + unit.id + " suffers Casualty Reduction and is substituted by lower quality");
                }
                foreach (Unit cru in pr.resultingUnits) {
                  if (cru != unit) {
                    routingUnits.Add(cru);
                    bool localMustRout = false;
                    bool localCanRout = false;
                    ((RoutPhase)ww2t.scenarioPlayer.GetCurrentPhase()).SetupUnitCanOrMustRout(cru, ref localMustRout, ref localCanRout);
                    if (localMustRout || localCanRout) {
                      ((WW2TMustOrCanRoutEvent)ww2t.scenarioPlayer.GetBlockingEvent()).FreeDueToLostUnit();
                      ww2t.scenario.QueueEventFirst(new WW2TMustOrCanRoutEvent(BLOCKING, cru.owner, cru, localMustRout));
                    }
                  }
                }
	          } else {
                if (!unit.IsInPlay()) {
			      v.AddValue("Unit #" + unit.id + " KIA");
                }
              }
            }
	        ww2t.game.vM.Display("ShowEvent", new object[] { v });
	      }
	    }
      }
    }   // if (!isLowCrawl)
    // Brings the stack in line with routingUnits, which now includes any replacement units, before
    // flags are recomputed.
    ms.SyncUnits(routingUnits);
    foreach (Unit unit in ms.GetUnits()) {
      // Only broken units get their must/can rout flags recomputed against the current rout phase.
      if (unit.isBroken) {
        bool localMustRout = false;
        bool localCanRout = false;
        ((RoutPhase)ww2t.scenarioPlayer.GetCurrentPhase()).SetupUnitCanOrMustRout(unit, ref localMustRout, ref localCanRout);
        unit.mustRout = localMustRout;
        unit.canRout = localCanRout;
        unit.Refresh();
      }
    }
    // Lets the other side test for acquiring the moved stack as a target.
    WW2TAcquireMovingTargetEvent.TestAndRaiseEvent(ww2t, ms, ww2t.scenario.GetOtherSide(actor), previousActor, true);
    ww2t.inspection.Refresh();
    ww2t.selection.DeselectAllLocations(actor);
  }

  // test if any enemy unit has LOS to the routed unit and is infantry, and whether it can interdict with small arms fire:
  private bool IsInterdicted(Unit unit, WW2T ww2t) {
    // Returns true at the first enemy unit that qualifies; later units are not examined.
    bool result = false;
    foreach (LOSUnit losUnit in ww2t.scenario.GetListOfUnitsInLOSOf(unit)) {
      // Broken, exhausted or in-melee enemy units cannot interdict.
      if (!losUnit.unit.isBroken && !losUnit.unit.isExhausted && !losUnit.unit.isInMelee) {
        LineOfSight los = null;
        // With a bypass vertex the line of sight is traced through that vertex direction.
        if (rowHouseBypassVertex != null) {
          los = new LineOfSight(ww2t, losUnit.unit.location, unit.location, rowHouseBypassVertex.direction, losUnit.unit, false);
        } else {
          los = new LineOfSight(ww2t, losUnit.unit.location, unit.location, losUnit.unit, false, true, false);
        }
        if (los.hasLOS) {
          // Any hindrance at all along the line rules the unit out; only non-infantry skip the
          // range test entirely.
          if (los.hindranceDRM == 0) {
            if (losUnit.unit.Is(typeof(Infantry))) {
              Infantry infantry = (Infantry)losUnit.unit;
              // Range starts at 0, so infantry that is neither an MMC nor has a weapon only
              // interdicts at distance 0.
              float maxRange = 0;
              if (infantry.Is(typeof(MMC))) {
                MMC mmc = (MMC)infantry;
                maxRange = mmc.range;
              }
              // A support weapon raises the range only if it reaches farther, e.g. MMC range 6
              // with an SW range 8 gives 8.
              foreach (SupportWeapon sw in infantry.GetFunctioningSupportWeapons()) {
                if (sw.GetRange() > maxRange) {
  				  maxRange = sw.GetRange();
                }
              }
              foreach (Gun gun in infantry.GetFunctioningGuns()) {
                // A functioning gun whose covered arc includes the target location sets the range
                // to its rangeMax, replacing whatever value was there.
                if (gun.coveredArc.CoversLocation(unit.location)) {
				  maxRange = gun.rangeMax;
                }
              }
              // Range is capped at 16 hexes; e.g. a computed range of 20 at distance 17 does not
              // interdict, at 16 it does.
              if (losUnit.unit.hex.DistanceFrom(unit.hex) <= Mathf.Min(maxRange, 16f)) {
                result = true;
                break;
              }
            }
          }
        }
      }
    }
    return result;
  }

}
