/*
 * Lets a side place its selected Sniper counter on one of a computed set of target hexes. Test
 * finds the Sniper among the actor's selected player counters and recomputes the allowed hexes
 * with DetermineHexes. It then requires the hex of the single selected location to be one of them.
 * Command_PlaceSniper runs Test again and places the sniper in that hex. targetHexes keeps one
 * list per side, and every hex in it has its isTarget highlight set, so ClearTargetHexes is used
 * to remove the highlights and empty the list together.
 */
using System.Collections.Generic;

public class PlaceSniperRule : AbstractPhaseRule {
 /// <summary>
 /// Keyed only by the attacker and defender sides, which IsInitialized adds, so any other side key
 /// throws.
 /// </summary>
 protected Dictionary<string, List<Hex>> targetHexes;
 protected Hex hex;
 protected Sniper sniper;

 public PlaceSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
  priority = 160;
  ww2tEvent = ww2tEvent_;
 }

 public override void IsInitialized() {
  targetHexes = new Dictionary<string, List<Hex>>();
  targetHexes.Add(ww2t.scenario.attacker, new List<Hex>());
  targetHexes.Add(ww2t.scenario.defender, new List<Hex>());
  base.IsInitialized();
 }

 public override bool Test_UI(string actor) {
  var togo = Test(actor);
  if (togo) {
   vM.Display("EnableButton", "Place Sniper");
   tooltip = "Place Sniper on one of the highlighted hexes";
  }
  else {
   vM.Display("DisableButton", "Place Sniper");
  }
  return togo;
 }

 public override bool Test(string actor) {
  canDo = base.Test(actor);
  if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0) {
   tooltip = Tooltip.TOOLTIP_SETUP_SELECT_SNIPER;
   canDo = false;
   // Highlights are cleared whenever Test fails before the hexes are computed.
   ClearTargetHexes(actor);
  }
  if (canDo) {
   sniper = null;
   foreach (PlayerCounter counter in ww2t.selection.GetPlayerCounters(actor, actor)) {
    if (counter.Is(typeof(Sniper))) {
     sniper = (Sniper)counter;
     break;
    }
   }
   if (sniper == null) {
    tooltip = Tooltip.TOOLTIP_SETUP_SELECT_SNIPER;
    canDo = false;
    ClearTargetHexes(actor);
   }
  }
  if (canDo) {
   // Allowed hexes are recomputed on every Test, clearing both sides' highlights first.
   DetermineHexes(actor);
  }
  if (canDo && ww2t.selection.GetLocations(actor).Count != 1) {
   tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_LOCATION;
   canDo = false;
  }
  if (canDo) {
   hex = ww2t.selection.GetLocations(actor)[0].hex;
   if (!this.targetHexes[actor].Contains(hex)) {
    tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_LOCATION;
    canDo = false;
   }
  }
  return canDo;
 }

 /*
  * The nearest enemy terrain hexes from side's counters on board
  * If hex have no enemy, rule all terrain
  */
 private void DetermineHexes(string actor) {
  string opponent = ww2t.scenario.GetOtherSide(actor);
  this.ClearTargetHexes(actor);
  this.ClearTargetHexes(opponent);
  // locationCount tracks the highest per-hex count seen so far.
  int locationCount = 0;
  List<Hex> occupiedHexList = new List<Hex>();
  foreach (Unit onboardUnit in ww2t.scenario.GetUnits(opponent)) {
   // Each onboard hex holding an opponent unit is counted once.
   if (!occupiedHexList.Contains(onboardUnit.location.hex) && !onboardUnit.location.hex.IsOffboard()) {
    occupiedHexList.Add(onboardUnit.location.hex);
   }
  }
  // With no opponent units on the board, every onboard hex is allowed.
  if (occupiedHexList.Count == 0) {
   foreach (Hex h in ww2t.map.GetHexagons()) {
    if (!h.IsOffboard()) {
     this.targetHexes[actor].Add(h);
    }
   }
  }
  else {
   Dictionary<Hex, int> targetHexToCount = new Dictionary<Hex, int>();
   foreach (Hex occupiedHex in occupiedHexList) {
    // Every onboard hex within six rings of an occupied hex and free of opponent units gains one
    // count per occupied hex that reaches it.
    for (int r = 1; r <= 6; r++) {
     List<HexCubeCoord> ring = HexCubeCoord.RING(occupiedHex.cubeCoord, r);
     foreach (HexCubeCoord coord in ring) {
      Hex targetHex = ww2t.map.GetHexByCubeCoord(coord);
      if (targetHex != null && !targetHex.IsOffboard() && targetHex.GetUnits(opponent).Count == 0) {
       if (!targetHexToCount.ContainsKey(targetHex)) {
        targetHexToCount.Add(targetHex, 1);
       }
       else {
        targetHexToCount[targetHex]++;
       }
       //Is max
       if (targetHexToCount[targetHex] > locationCount && locationCount <= 5) {
        //Initialize
        this.targetHexes[actor].Clear();
        locationCount = targetHexToCount[targetHex];
       }
       if (targetHexToCount[targetHex] >= locationCount) {
        this.targetHexes[actor].Add(targetHex);
       }
      }
     }
    }
   }
  }
  // The chosen hexes are flagged as targets so they are highlighted for the player.
  foreach (Hex h in targetHexes[actor]) {
   h.isTarget = true;
   h.RefreshTarget();
  }
 }

 public bool Command_PlaceSniper(string actor) {
  var togo = Test(actor);
  if (togo) {
   PlaceSniperInternal(actor);
  }
  else {
   Log();
  }
  return togo;
 }

 private void PlaceSniperInternal(string actor) {
  // The sniper is placed in the location that the hex's GetLocation returns.
  sniper.Place(hex.GetLocation());
  vM.Log("Sniper placed");
  phase.Test_UI(ww2t.guiActor);
 }

 public bool Command_AskCanPlaceSniper(string actor, string item) {
  // Shows the current tooltip for the item and always returns true.
  ShowTooltip(actor, item);
  return true;
 }

 public void ClearTargetHexes(string side) {
  // Removes the highlight from every hex listed for the side before emptying that list.
  foreach (Hex h in this.targetHexes[side]) {
   h.isTarget = false;
   h.RefreshTarget();
  }
  this.targetHexes[side].Clear();
 }
}
