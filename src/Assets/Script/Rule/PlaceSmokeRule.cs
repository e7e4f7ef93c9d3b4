/*
 * Checks and resolves a smoke grenade thrown by the attacker's single selected MMC. The target may
 * be its own location, an adjacent location, or the location one level up in the same hex when the
 * thrower is in a building that is not an interior hex. Test checks the wind, the thrower's state,
 * the target and the MF left, and caches placingMMC, movingUnits, targetLocation, isSameLocation
 * and movingStackQuery. Command_PlaceSmoke runs Test again and spends 1 MF for the same location
 * or 2 otherwise. It then rolls one die against smokePlacementExponent, may roll the grenade back
 * down, adds the counter, runs concealment checks and queues residual and MF-expenditure events.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceSmokeRule : AbstractPhaseRule {
 private List<Unit> movingUnits;
 private MMC placingMMC;
 private MovingStackQuery movingStackQuery;
 private Location targetLocation;
 /// <summary>
 /// Set by Test and read by the command to choose between 1 and 2 MF.
 /// </summary>
 private bool isSameLocation;

 public PlaceSmokeRule(Phase phase_) : base(phase_) {
  priority = 180;
 }

 public override void IsInitialized() {
  base.IsInitialized();
 }

 public override bool Test_UI(string actor) {
  var togo = Test(actor);
  if (togo) {
   vM.Display("EnableButton", "Place Smoke");
   // smokePlacementExponent is the highest die result that succeeds.
   tooltip = "Attempt to place Smoke grenade on dr<=" + placingMMC.smokePlacementExponent;
  }
  else {
   vM.Display("DisableButton", "Place Smoke");
  }
  return togo;
 }

 public override bool Test(string actor) {
  canDo = base.Test(actor);

  if (canDo && actor != ww2t.scenario.attacker) {
   tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_ACTOR;
   canDo = false;
  }
  if (canDo && ww2t.scenario.ecConditions.windForce == WindForce.HeavyWinds) {
   tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_WIND_HEAVY;
   canDo = false;
  }
  // Exactly one unit must be selected; if it is not an MMC, placingMMC stays null and the
  // selection tooltip is shown below.
  if (canDo && ww2t.selection.GetUnits(actor, actor).Count != 1) {
   tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT;
   canDo = false;
  }
  if (canDo) {
   placingMMC = null;
   movingUnits = new List<Unit>();
   foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
    if (unit.Is(typeof(MMC))) {
     MMC mmc = (MMC)unit;
     // An exponent of zero means the unit cannot place smoke at all.
     if (mmc.smokePlacementExponent == 0) {
      tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_CAPABILITY;
      canDo = false;
      break;
     }
     if (unit.IsOffboard()) {
      tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_OFFBOARD;
      canDo = false;
      break;
     }
     if (unit.isPinned) {
      tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_PINNED;
      canDo = false;
      break;
     }
     if (!unit.IsInGoodOrder()) {
      tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_GOOD_ORDER;
      canDo = false;
      break;
     }
     if (unit.hasMoveEnded) {
      tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_MF;
      canDo = false;
      break;
     }
     if (unit.hasPrepFired || unit.isBoundingFire) {
      tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_FIRE;
      canDo = false;
      break;
     }
     // A nonzero smokePlacedMF means this MMC has already placed smoke.
     if (mmc.smokePlacedMF > 0) {
      tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_HAS_PLACED;
      canDo = false;
      break;
     }
     if (unit.HasUsedWeapon()) {
      tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_SW_USED;
      canDo = false;
      break;
     }
     placingMMC = mmc;
     movingUnits.Add(placingMMC);
    }
   }
   if (canDo && placingMMC == null) {
    tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT;
    canDo = false;
   }
  }
  if (canDo && ww2t.selection.GetLocations(actor).Count != 1) {
   tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT_LOC;
   canDo = false;
  }
  // mf is the cost checked against the thrower's MF further down.
  float mf = 0;
  if (canDo) {
   isSameLocation = false;
   // The target comes from GetAttackerLocation, after the selected location count was checked to
   // be exactly one.
   targetLocation = ww2t.selection.GetAttackerLocation();
   // Same location costs 1 MF; an adjacent enterable location costs 2; the location exactly one
   // level up in the same hex costs 2 if the thrower is in a building hex that is not an interior
   // hex; any other target is rejected.
   if (placingMMC.location == targetLocation) {
    isSameLocation = true;
    mf = 1;
   }
   else if (placingMMC.location.IsADJACENT(targetLocation)) {
    mf = 2;
    // In a mild breeze an adjacent throw must go downwind, judged by the direction from the
    // thrower's hex to the target hex.
    if (ww2t.scenario.ecConditions.windForce == WindForce.MildBreeze && !ww2t.scenario.ecConditions.IsDownwindDirection(Map.GetDirectionFromHexToHex(placingMMC.hex, targetLocation.hex))) {
     tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_WIND_DIRECTION;
     canDo = false;
    }
    if (canDo && !targetLocation.CanUnitMoveInto()) {
     tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_NON_ENTERABLE_LOC;
     canDo = false;
    }
   }
   else if (placingMMC.hex == targetLocation.hex && placingMMC.location.terrain.Is(typeof(Building)) && !placingMMC.location.hex.IsInteriorBuildingHex() && targetLocation.level - placingMMC.location.level == 1) {
    //2 Floor Up
    mf = 2;
   }
   else {
    tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_LOC;
    canDo = false;
   }
  }
  if (canDo) {
   // An assaulting MMC must keep MF after the throw; for example, one with 2 MF throwing into an
   // adjacent location would have 0 left and is refused.
   if (placingMMC.GetMFWithWouldBeBonuses() < mf) {
    tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_MF_LEFT;
    canDo = false;
   }
   else if (placingMMC.isAssaulting && placingMMC.GetMFWithWouldBeBonuses() - mf == 0) {
    tooltip = Tooltip.TOOLTIP_ASSAULT_MF_REMAINING;
    canDo = false;
   }
  }
  if (canDo) {
   movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
   // A stack mixing new and old units is refused unless only non-movement MF has been spent, and
   // an unfinished bypass or dash stack also blocks the throw.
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

 public bool Command_PlaceSmoke(string actor) {
  var togo = Test(actor);
  if (togo) {
   MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, placingMMC.location);
   // The MF charge is recomputed from the cached isSameLocation flag rather than reused from Test.
   float mf2 = isSameLocation ? 1 : 2;
   Location newLocation = targetLocation;
   // The thrower stays in its own location; the MF is spent there and mirrored into the moving
   // stack.
   placingMMC.PlaceSmokeGrenade(mf2, placingMMC.location);
   placingMMC.Refresh();
   movingStack.PlaceSmoke(placingMMC.location, mf2);
   movingStack.SyncUnits(movingStack.GetUnits());
   ViewEvent viewEvent = new ViewEvent(placingMMC.location);
   viewEvent.AddLine();
   viewEvent.AddValue("Place Smoke", Color.black);
   viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
   viewEvent.AddLine();
   viewEvent.AddValue("Throwing MMC #" + placingMMC.id + " in Loc #" + placingMMC.location.id);
   viewEvent.AddLine();
   DiceRoll result = ww2t.dice.Roll(1, 1, 6);
   int sum = result.sum;
   viewEvent.AddValue("Original dr " + sum);
   // A roll of 6 is checked first, so it always fails and ends the thrower's move, even if the
   // exponent is 6 or more.
   if (sum == 6) {
    viewEvent.AddValue("Failed, Movement ended");
    placingMMC.EndMove();
   }
   else if (sum <= placingMMC.smokePlacementExponent) {
    viewEvent.AddValue("Succeeded");
    // When the target is higher than the thrower, a second roll of 4 to 6 drops the grenade into
    // the thrower's own location; for example, exponent 3, a first roll of 2 and a second roll of
    // 5 put the smoke in the thrower's location.
    if (targetLocation.level > placingMMC.location.level) {
     //May Roll Back
     DiceRoll result2 = ww2t.dice.Roll(1, 1, 6);
     int sum2 = result2.sum;
     if (sum2 > 3) {
      newLocation = placingMMC.location;
      viewEvent.AddLine();
      viewEvent.AddValue("Rolled back into Location #" + placingMMC.location.id);
     }
    }
    SmokeGrenade smokeGrenade = new SmokeGrenade(newLocation.id);
    ww2t.scenario.AddCounter(smokeGrenade);
   }
   else {
    viewEvent.AddValue("Failed");
   }
   //Display Result
   ww2t.game.vM.Display("ShowEvent", viewEvent);
   //Concealment Check
   ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
   concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits());
   concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
   //Residual
   ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, placingMMC.location));
   ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, placingMMC.location));
   ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Place Smoke (MF spent)", placingMMC.location, placingMMC.location, mf2));
   ww2t.inspection.Refresh();
   ww2t.selection.DeselectAllLocations(actor);
   // Rerunning the phase's UI tests refreshes the buttons after the throw.
   phase.Test_UI(ww2t.guiActor); //Move
  }
  else {
   Log();
  }
  return togo;
 }

 public bool Command_AskCanPlaceSmoke(string actor, string item) {
  // Shows the current tooltip for the item and always returns true.
  ShowTooltip(actor, item);
  return true;
 }
}
