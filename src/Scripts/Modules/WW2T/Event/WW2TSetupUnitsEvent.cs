/*
 * Blocks play while one side sets up its units, enabling sixteen setup rules on the current phase
 * for that side. Block creates and adds the rules the first time it runs, then makes bySide the
 * actor and enables the setup menu only if bySide is the GUI player. Free removes the same sixteen
 * rules from the current phase and unblocks the event; it does not reassign scenario.actor.
 * againstSide is derived in IsInitialized as the opposite of bySide, and Display shows a prompt
 * anchored at hex (0,0) asking the side to commit.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WW2TSetupUnitsEvent : WW2TEvent {

  // serialized:
  public string					againstSide;		// hide Location from
  public string					bySide;				// hide Location before moving

  /// <summary>
  /// Each rule below is created with this event and the current phase, and kept in a field so Free
  /// can remove exactly that instance.
  /// </summary>
  private SetupUnitRule			setupUnitRule;
  private SetupAssignSWRule		setupAssignSWRule;
  private ConcealUnitRule		concealUnitRule;
  private CommitSetupRule		commitSetupRule;
  private CreateDummyUnitRule	createDummyUnitRule;
  private RemoveDummyUnitRule	removeDummyUnitRule;
  private DisassembleSWRule		disassembleSWRule;
  private ReassembleSWRule		reassembleSWRule;
  private ClaimWARule			claimWARule;
  private ForfeitWARule			forfeitWARule;
  private SetupCrestRule		setupCrestRule;
  private PlaceTrenchRule		placeTrenchRule;
  private RemoveTrenchRule		removeTrenchRule;
  private SetupEntrenchedRule	setupEntrenchedRule;
  private HideUnitRule			hideUnitRule;
  private SetupChangeCARule		setupChangeCARule;
  /// <summary>
  /// Set once AddRules has run so repeated Block calls add no duplicate rules.
  /// </summary>
  private bool					haveRulesBeenAdded;
  
  public WW2TSetupUnitsEvent() {
  }

  /// <summary>
  /// Setup has no previous actor, so the base gets an empty string.
  /// </summary>
  public WW2TSetupUnitsEvent(bool isBlocking_, string bySide_) : base(isBlocking_, string.Empty) {
	bySide = bySide_;
    haveRulesBeenAdded = false;
  }

  public override void IsInitialized() {
	base.IsInitialized();
	againstSide = ww2t.scenario.GetOtherSide(bySide);
	// Cleared so the prompt appears again after initialization.
	hasBeenDisplayed = false;
  }
  
  public override void Block() {
	if (isBlocking) {
      if (!haveRulesBeenAdded) {
        AddRules();
      }
	  // bySide becomes the actor before the menu is enabled, and the menu is active only if bySide
	  // is the GUI player.
	  ww2t.scenario.actor = bySide;
      vM.Display("EnableEventSetupUnitsMenu", new object[] { bySide == ww2t.guiActor });
      vM.Display("ShowActivePlayerColor", null);
	}
  }

  private void AddRules() {
    // All rules are registered against the phase current at this moment; Free later removes them
    // from the phase current then, so both must be the same phase.
    setupUnitRule = new SetupUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(setupUnitRule);
    setupAssignSWRule = new SetupAssignSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(setupAssignSWRule);
    concealUnitRule = new ConcealUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(concealUnitRule);
    commitSetupRule = new CommitSetupRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(commitSetupRule);
    createDummyUnitRule = new CreateDummyUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(createDummyUnitRule);
    removeDummyUnitRule = new RemoveDummyUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(removeDummyUnitRule);
    disassembleSWRule = new DisassembleSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(disassembleSWRule);
    reassembleSWRule = new ReassembleSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(reassembleSWRule);
    claimWARule = new ClaimWARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(claimWARule);
    forfeitWARule = new ForfeitWARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(forfeitWARule);
    setupCrestRule = new SetupCrestRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(setupCrestRule);
    placeTrenchRule = new PlaceTrenchRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(placeTrenchRule);
    removeTrenchRule = new RemoveTrenchRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(removeTrenchRule);
    setupEntrenchedRule = new SetupEntrenchedRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(setupEntrenchedRule);
    hideUnitRule = new HideUnitRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(hideUnitRule);
    setupChangeCARule = new SetupChangeCARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(setupChangeCARule);
    haveRulesBeenAdded = true;
  }

  public override void Free() {
    // Removes each rule added in AddRules, one to one; a rule added there but not removed here
    // would remain on the phase.
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(setupUnitRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(setupAssignSWRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(concealUnitRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(commitSetupRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(createDummyUnitRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(removeDummyUnitRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(disassembleSWRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(reassembleSWRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(claimWARule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(forfeitWARule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(setupCrestRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(placeTrenchRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(removeTrenchRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(setupEntrenchedRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(hideUnitRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(setupChangeCARule);
    // Unblocking comes after all rules are gone.
    ww2t.scenarioPlayer.UnblockEvent(this);
  }

  public override void Display() {
    // No single location applies to setup, so the prompt uses the location of hex (0,0).
    ViewEvent v = new ViewEvent(ww2t.map.GetHex(0,0).GetLocation());

	v.AddLine();
	v.AddValue("Setup Units", Color.white);
	v.AddValue("by "+ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
	v.AddLine();
	v.AddValue("Commit setup to continue", Color.yellow);
    
    ww2t.game.vM.Display("ShowEventColored", new object[] { v, Game.EVENT_RED });
    hasBeenDisplayed = true;
  }

}
