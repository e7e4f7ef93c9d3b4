/*
 * Checks and carries out the attacker's placement of a demolition charge, carried by the selected
 * infantry, into an adjacent location, treating the placement as a movement expenditure. Test
 * validates the selection, the charge's possession state, the carrier's movement state and MF, and
 * the moving-stack limits. Along the way it caches location, dc, placingInfantry, mfCost,
 * movingUnits and movingStackQuery. Command_PlaceDC runs Test again and uses those cached fields
 * to spend MF in place, place and flag the charge, run concealment checks, queue
 * residual-firepower and MF-expenditure events, and refresh the phase UI.
 */
using System.Collections.Generic;

public class PlaceDCRule : AbstractPhaseRule {

 /// <summary>
 /// During Test this holds the carrier's would-be MF cost shown in the tooltip; after the command
 /// it holds the highest cost spent by any unit in the stack.
 /// </summary>
 public float mfCost;
 private Location location;
 private Infantry placingInfantry;
 private List<Unit> movingUnits;
 private DemolitionCharge dc;
 private MovingStackQuery movingStackQuery;

 public PlaceDCRule(Phase phase_) : base(phase_) {
  this.priority = 150;
 }

 public override void IsInitialized() {
  base.IsInitialized();
 }

 public override bool Test_UI(string actor) {
  var togo = Test(actor);
  if (togo) {
   vM.Display("EnableButton", "Place\nDemolition Charge");
   tooltip = "Place DC for MF " + mfCost;
  }
  else {
   vM.Display("DisableButton", "Place\nDemolition Charge");
  }
  return togo;
 }

 public override bool Test(string actor) {
  canDo = base.Test(actor);
  if (canDo && actor != ww2t.scenario.attacker) {
   tooltip = Tooltip.TOOLTIP_PLACE_DC;
   canDo = false;
  }
  // A support weapon, a unit and a location must all be selected; only the first of each is used
  // below.
  if (canDo && (ww2t.selection.GetSupportWeapons(actor, actor).Count == 0 || ww2t.selection.GetUnits(actor, actor).Count == 0) || ww2t.selection.GetLocations(actor).Count == 0) {
   tooltip = Tooltip.TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION;
   canDo = false;
  }
  if (canDo) {
   location = ww2t.selection.GetLocations(actor)[0];
   if (!location.CanUnitMoveInto()) {
    tooltip = Tooltip.TOOLTIP_MOVEMENT_NON_ENTERABLE_LOC;
    canDo = false;
   }
  }
  if (canDo) {
   mfCost = 0;
   dc = null;
   SupportWeapon supportWeapon = ww2t.selection.GetSupportWeapons(actor, actor)[0];
   // An offboard weapon can be used only during its setup turn.
   if (supportWeapon.IsOffboard() && !supportWeapon.IsSetupTurn()) {
    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
    canDo = false;
   }
   else if (supportWeapon.Is(typeof(DemolitionCharge))) {
    dc = (DemolitionCharge)supportWeapon;
    if (!dc.isPossessed) {
     tooltip = Tooltip.TOOLTIP_PLACE_DC_UNPOSSESSED;
     canDo = false;
    }
    else if (dc.isIntendedToPlace) {
     tooltip = Tooltip.TOOLTIP_PLACE_DC_ALREADY;
     canDo = false;
    }
   }
   else {
    tooltip = Tooltip.TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION;
    canDo = false;
   }
  }
  if (canDo) {
   placingInfantry = null;
   Unit unit = ww2t.selection.GetUnits(actor, actor)[0];
   // The first selected unit must be the infantry that possesses the charge.
   if (unit != dc.isPossessedByInfantry) {
    tooltip = Tooltip.TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION;
    canDo = false;
   }
   else {
    placingInfantry = dc.isPossessedByInfantry;
    // The target must be adjacent to the carrier's current location, not the carrier's own
    // location.
    if (!placingInfantry.location.IsADJACENT(location)) {
     tooltip = Tooltip.TOOLTIP_PLACE_DC_ADJACENT;
     canDo = false;
    }
    else if (placingInfantry.hasMoveEnded) {
     tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
     canDo = false;
    }
    else if (placingInfantry.isPinned) {
     tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
     canDo = false;
    }
    else if (placingInfantry.isTemporarilyImmobilized) {
     tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
     canDo = false;
    }
    else if (placingInfantry.hasPrepFired) {
     tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
     canDo = false;
    }
    else if (placingInfantry.isBoundingFire) {
     tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
     canDo = false;
    }
    else if (!placingInfantry.IsInGoodOrder()) {
     tooltip = Tooltip.TOOLTIP_PLACE_DC_UNIT_GOOD_ORDER;
     canDo = false;
    }
    else if (placingInfantry.HasUsedWeapon()) {
     tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
     canDo = false;
    }
    if (canDo) {
     // Cost comes from the carrier's would-be movement cost and must not exceed its MF including
     // would-be bonuses.
     mfCost = placingInfantry.mfCostWouldBe;
     if (placingInfantry.GetMFWithWouldBeBonuses() < mfCost) {
      tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: " + mfCost;
      canDo = false;
     }
     else if (placingInfantry.isAssaulting) {
      // An assaulting carrier must keep some MF after placing and must not have passed through
      // another location already.
      if (placingInfantry.GetMFWithWouldBeBonuses() - mfCost == 0) {
       tooltip = Tooltip.TOOLTIP_ASSAULT_MF_REMAINING;
       canDo = false;
      }
      else if (placingInfantry.differentLocationsPassed.Count >= 1) {
       tooltip = Tooltip.TOOLTIP_ASSAULT_ONE_LOCATION;
       canDo = false;
      }
     }
    }
   }
  }
  if (canDo) {
   if (dc == null || placingInfantry == null) {
    tooltip = Tooltip.TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION;
    canDo = false;
   }
  }
  if (canDo) {
   movingUnits = new List<Unit>();
   movingUnits.Add(placingInfantry);
   movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
   // A stack mixing new and old units is rejected unless only non-movement MF has been spent; an
   // unfinished bypass or dash stack also blocks placement.
   if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly) {
    tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
    canDo = false;
   }
   else {
    MovingStack bypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
    if (bypassStack != null) {
     tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
     canDo = false;
    }
    else {
     MovingStack dashStack = ww2t.scenario.GetLastUnfinishedDashStack();
     if (dashStack != null) {
      tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
      canDo = false;
     }
    }
   }
  }
  return canDo;
 }

 public bool Command_PlaceDC(string actor) {
  var togo = Test(actor);
  if (togo) {
   mfCost = 0;
   float newMfCost;
   // The stack is formed at the carrier's own location, so each Move below spends MF without
   // changing location.
   MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, placingInfantry.location);
   foreach (Unit unit in movingStack.GetUnits()) {
    newMfCost = unit.mfCostWouldBe;
    unit.Move(newMfCost, placingInfantry.location);
    unit.Refresh();
    // mfCost ends as the largest single unit cost; with unit costs 1 and 2 the stack records 2.
    mfCost = UnityEngine.Mathf.Max(newMfCost, mfCost);
   }
   //Move finalized -----
   dc.Place(location);
   // These flags record the carrier's state at placement time: exhausted (CX), elite MMC class,
   // and a nationality different from the charge's, which marks the charge as captured.
   if (placingInfantry.isExhausted) {
    dc.ownerWasCX = true;
   }
   if (dc.isPossessedByInfantry.Is(typeof(MMC))) {
    MMC mmc = (MMC)dc.isPossessedByInfantry;
    if (mmc.clazz == MMC.CLAZZ_ELITE) {
     dc.ownerWasElite = true;
    }
   }
   if (dc.isPossessedByInfantry.nationality != dc.nationality) {
    dc.dcWasCaptured = true;
   }
   dc.Refresh();
   // The stack records the placement from the carrier's location to the target together with the
   // MF spent.
   movingStack.PlaceDC(placingInfantry.location, location, mfCost);
   ww2t.inspection.Refresh();
   ww2t.selection.DeselectAllLocations(actor);
   //Concealment Check
   ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
   concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits());
   concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
   //Residual
   ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, location));
   ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, location));
   ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Place DC (MF spent)", placingInfantry.location, placingInfantry.location, mfCost));
   // The phase's UI tests are rerun for the GUI actor so the buttons reflect the new state.
   phase.Test_UI(ww2t.guiActor); //Move
  }
  else {
   Log();
  }
  return togo;
 }

 public bool Command_AskCanPlaceDC(string actor, string item) {
  // Shows the current tooltip for the item and always returns true.
  ShowTooltip(actor, item);
  return true;
 }
}
