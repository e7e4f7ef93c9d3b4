/*
 * Checks and carries out a search by the attacker from the search event's origin location, then
 * applies its effects to the defender's units. Test builds the list of searched hexes: the origin
 * hex plus the hex of each selected adjacent location, up to the event's allowance.
 * Command_PerformSearch reuses that cached list, so it calls Test itself before acting. The
 * command reveals concealed units, turns hidden units into concealed ones and collects good-order
 * defenders. If any were found it rolls a casualty die that may reduce the searching stack, then
 * runs concealment checks on that stack and frees the event.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerformSearchRule : AbstractPhaseRule {

 private Location location;
 private WW2TSearchEvent ww2tSearchEvent;
 private List<Hex> searchedHexes;

 public PerformSearchRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
  this.priority = 180;
  this.ww2tEvent = ww2tEvent_;
  // The same event object is also kept under its search type; the cast throws InvalidCastException
  // if the event is not a WW2TSearchEvent.
  this.ww2tSearchEvent = (WW2TSearchEvent)ww2tEvent_;
 }

 public override void IsInitialized() {
  base.IsInitialized();
  // The origin location is resolved here, and Test dereferences location.hex, so IsInitialized has
  // to run before Test.
  this.location = this.ww2t.map.GetLocationByID(this.ww2tSearchEvent.originLocationID);
 }

 public override bool Test_UI(string actor) {
  var togo = Test(actor);
  if (togo) {
   vM.Display("EnableButton", "Perform Search");
   tooltip = "Perform search to reveal concealed Units";
  }
  else {
   vM.Display("DisableButton", "Perform Search");
  }
  return togo;
 }

 public override bool Test(string actor) {
  canDo = base.Test(actor);
  if (canDo && actor != ww2t.scenario.attacker) {
   tooltip = Tooltip.TOOLTIP_SEARCH_ACTOR;
   canDo = false;
  }
  // Selecting at least one location is required only when the event allows hexes beyond the
  // origin; with an allowance of zero only the origin hex is searched.
  if (canDo && ww2tSearchEvent.searchableHexesOtherThanOwn > 0) {
   if (ww2t.selection.GetLocations(actor).Count == 0) {
    tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEXES + ww2tSearchEvent.searchableHexesOtherThanOwn;
    canDo = false;
   }
  }
  if (canDo) {
   searchedHexes = new List<Hex>();
   searchedHexes.Add(location.hex);
   foreach (Location destLocation in ww2t.selection.GetLocations(actor)) {
    // A selection fails when it is not adjacent to the origin or its hex is already in the list,
    // so picking the origin hex or two locations in one hex is rejected with the adjacency
    // tooltip.
    if (location.hex.IsAdjacent(destLocation.hex) && !searchedHexes.Contains(destLocation.hex)) {
     // searchedHexes always starts with the origin, so Count - 1 is the number of extra hexes
     // already accepted; with an allowance of 2 and two neighbours added, Count is 3 and a third
     // adjacent selection is refused.
     if (ww2tSearchEvent.searchableHexesOtherThanOwn == searchedHexes.Count - 1) {
      tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEX_COUNT + ww2tSearchEvent.searchableHexesOtherThanOwn;
      canDo = false;
      break;
     }
     searchedHexes.Add(destLocation.hex);
    }
    else {
     tooltip = Tooltip.TOOLTIP_PERFORM_SEARCH_HEX_ADJACENT;
     canDo = false;
     break;
    }
   }
  }
  return canDo;
 }

 public bool Command_PerformSearch(string actor) {
  var togo = Test(actor);
  if (togo) {
   // sideAttr collects negative modifiers only from concealed good-order units, and leaderAttr
   // takes the DRM of the chosen concealed leader.
   int sideAttr = 0;
   int leaderAttr = 0;
   List<MMC> mmcList = new List<MMC>();
   Leader leader = null;
   foreach (Hex hex in searchedHexes) {
    foreach (Unit unit in hex.GetUnits(ww2t.scenario.defender)) {
     if (unit.IsConcealed() && !unit.IsHidden()) {
      //Concealed
      if (unit.IsInGoodOrder()) {
       if (unit.Is(typeof(Squad))) {
        // The penalty depends on how many MMCs were collected earlier, including unconcealed ones,
        // so unit order matters: a first concealed squad gives -1 and each later one -2, while a
        // concealed half-squad or crew adds -1 only if an MMC came before it.
        if (mmcList.Count == 0) {
         sideAttr--;
        }
        else {
         sideAttr -= 2;
        }
        mmcList.Add((MMC)unit);
       }
       else if (unit.Is(typeof(HalfSquad)) || unit.Is(typeof(Crew))) {
        if (mmcList.Count > 0) {
         sideAttr--;
        }
        mmcList.Add((MMC)unit);
       }
       else if (unit.Is(typeof(Leader))) {
        Leader leader_ = (Leader)unit;
        // A lower leadership DRM wins, and pinned leaders are never chosen.
        if (leader == null || leader_.GetLeadershipDRM() < leader.GetLeadershipDRM()) {
         if (!leader_.isPinned) {
          leader = leader_;
          leaderAttr = leader.GetLeadershipDRM();
         }
        }
       }
      }
      // Every concealed, non-hidden defender is revealed here, whether or not it is in good order.
      unit.Unconceal();
      unit.Refresh();
      vM.Log("Concealed enemy Unit #" + unit.id + " revealed due to Search");
     }
     else if (unit.IsHidden()) {
      //Hidden
      //Marked as Concealed but not Revealed
      unit.Unhide();
      unit.Conceal();
      unit.Refresh();
      vM.Log("Hidden enemy Unit #" + unit.id + " now concealed due to Search");
     }
     else if (unit.IsInGoodOrder()) {
      //Not Concealed
      if (unit.Is(typeof(MMC))) {
       mmcList.Add((MMC)unit);
      }
      else if (unit.Is(typeof(Leader))) {
       Leader leader_ = (Leader)unit;
       // For an unconcealed leader only the leader reference changes; leaderAttr is left as it
       // was.
       if (leader == null || leader_.GetLeadershipDRM() < leader.GetLeadershipDRM()) {
        if (!leader_.isPinned) {
         leader = leader_;
        }
       }
      }
     }
    }
   }
   //CR
   if (mmcList.Count > 0 || leader != null) {
    int mod = 0;
    // The modifier applies only when an MMC was found; a leader alone gives an unmodified roll.
    // Example: two concealed squads give -3, a concealed leader with DRM -1 makes -4, and a roll
    // of 5 becomes 1.
    if (mmcList.Count > 0) {
     mod = sideAttr + leaderAttr;
    }
    DiceRoll result = ww2t.dice.Roll(1, 1, 6);
    int rawSum = result.sum;
    int sum = rawSum + mod;
    // A modified result of 1 or less causes casualties.
    if (sum <= 1) {
     List<Unit> casualty = new List<Unit>();
     List<Unit> selected = ww2t.dice.RandomSelectUnits(ww2tSearchEvent.GetMovingStack().GetUnits());
     // Each randomly selected unit of the moving stack is casualty-reduced while iterating over a
     // ToArray snapshot; non-null results are collected and synced back into the stack.
     foreach (Unit mmc in selected.ToArray()) {
      Unit unit1 = mmc.CasualtyReduction(false);
      if (unit1 != null) {
       casualty.Add(unit1);
      }
     }
     ww2tSearchEvent.GetMovingStack().SyncUnits(casualty);
     ViewEvent viewEvent = new ViewEvent(location);
     viewEvent.AddLine();
     viewEvent.AddValue("Search Casualty dr");
     viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.defender), Color.blue);
     viewEvent.AddLine();
     viewEvent.AddValue("dr " + rawSum + " + " + mod + " (drm) = " + sum);
     viewEvent.AddLine();
     viewEvent.AddValue("Units CR");
     foreach (Unit unit in selected) {
      viewEvent.AddValue(" #" + unit.id);
     }
     ww2t.game.vM.Display("ShowEvent", viewEvent);
    }
    else {
     ViewEvent viewEvent = new ViewEvent(location);
     viewEvent.AddLine();
     viewEvent.AddValue("Search Casualty dr");
     viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.defender), Color.blue);
     viewEvent.AddLine();
     viewEvent.AddValue("dr " + rawSum + " + " + mod + " (drm) = " + sum);
     viewEvent.AddLine();
     viewEvent.AddValue("No effect");
     ww2t.game.vM.Display("ShowEvent", viewEvent);
    }
   }
   //Enemy Firer March Firepower Termination Check
   ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
   // The concealment checks work on a new list built from the moving stack's units.
   List<Unit> selected_ = new List<Unit>(ww2tSearchEvent.GetMovingStack().GetUnits().ToArray());
   concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(selected_);
   //AbilityToMove Termination
   concealmentCheck.RequestRevealEvent(selected_, ww2tSearchEvent.previousActor, ww2t.scenario.GetOtherSide(actor));
   // The event is freed only after the search and checks have been resolved.
   ww2tEvent.Free();
  }
  else {
   Log();
  }
  return togo;
 }

 public bool Command_AskCanPerformSearch(string actor, string item) {
  // Shows the current tooltip for the item and always reports success.
  ShowTooltip(actor, item);
  return true;
 }
}
