/*
 * A setup rule that lets a side commit its sniper once the sniper is placed. Test adds that check
 * to the base test, and Test_UI turns the result into the Commit Sniper button's state.
 * Command_CommitSniperPlacement announces the commit, clears the placement event's target hexes
 * and the side's selections, and frees the event. It then either gives the other side a blocking
 * sniper event of its own or ends the setup phase.
 */
using UnityEngine;

/// <summary>
/// Commit the placement of a side's sniper: the other side places its sniper, or the Setup Phase ends.
/// </summary>
public class CommitSniperPlacementRule : AbstractPhaseRule {

 public CommitSniperPlacementRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
  priority = 160;
  ww2tEvent = ww2tEvent_;
 }

 public override void IsInitialized() {
  base.IsInitialized();
 }

 public override bool Test_UI(string actor) {
  var togo = Test(actor);
  if (togo) {
   vM.Display("EnableButton", "Commit Sniper");
   tooltip = "Commit the placement of your Sniper";
  }
  else {
   vM.Display("DisableButton", "Commit Sniper");
  }
  return togo;
 }

 public override bool Test(string actor) {
  canDo = base.Test(actor);
  // The placement check runs only when the base test passed, so the base test's own tooltip is
  // kept when that test already fails.
  if (canDo && !ww2t.scenario.GetSniper(actor).isPlaced) {
   tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_MUST_PLACE;
   canDo = false;
  }
  return canDo;
 }

 public bool Command_CommitSniperPlacement(string actor) {
  var togo = Test(actor);
  if (togo) {
   ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
   viewEvent.AddLine();
   viewEvent.AddValue("Sniper placement committed");
   viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(actor), Color.blue);
   viewEvent.AddLine();
   vM.Display("ShowEvent", viewEvent);

   ((WW2TSetupSniperEvent)ww2tEvent).placeSniperRule.ClearTargetHexes(actor);
   ww2t.selection.DeselectAllPlayerCounters(actor);
   ww2t.selection.DeselectAllLocations(actor);
   ww2tEvent.Free();

   string otherSide = ww2t.scenario.GetOtherSide(actor);
   if (CommitSetupRule.HasSniperToPlace(ww2t, otherSide)) {
    ww2t.scenario.actor = otherSide;
    ww2t.scenario.QueueEvent(new WW2TSetupSniperEvent(WW2TEvent.BLOCKING, otherSide));
    ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
   }
   else {
    ww2t.scenarioPlayer.setupPhase.EndPhase();
   }
  }
  else {
   Log();
  }
  return togo;
 }

 public bool Command_AskCanCommitSniperPlacement(string actor, string item) {
  ShowTooltip(actor, item);
  return true;
 }
}
