/*
 * Asks one side whether to make a sniper check at a location, blocking play until it chooses.
 * Block adds a rule for checking and one for declining to the current phase once, hands control to
 * bySide and enables the menu only if bySide is the GUI player. Free removes both rules, unblocks
 * the event, restores previousActor and refreshes the phase. The location is kept by id and
 * resolved in IsInitialized, which Display then uses as the prompt anchor.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WW2TSniperCheckEvent : WW2TEvent {

  // serialized:
  public int					locationID;
  /// <summary>
  /// Set in IsInitialized as the side opposite bySide.
  /// </summary>
  public string					againstSide;
  public string					bySide;

  [XmlIgnore]
  public Location				location;
  private DontCheckSniperRule	dontCheckSniperRule;
  private CheckSniperRule		checkSniperRule;
  /// <summary>
  /// Keeps AddRules to a single run across repeated Block calls.
  /// </summary>
  private bool					haveRulesBeenAdded;

  
  public WW2TSniperCheckEvent() {
  }

  public WW2TSniperCheckEvent(bool isBlocking_, string bySide_, Location location_, string previousActor_) : base(isBlocking_, previousActor_) {
    locationID = location_.id;
	bySide = bySide_;
    haveRulesBeenAdded = false;
  }

  public override void IsInitialized() {
	base.IsInitialized();
	againstSide = ww2t.scenario.GetOtherSide(bySide);
    // Display relies on this lookup having run before it is called.
    location = ww2t.map.GetLocationByID(locationID);
	hasBeenDisplayed = false;
  }

  public override void Block() {
	if (isBlocking) {
      if (!haveRulesBeenAdded) {
        AddRules();
      }
	  // bySide takes control for the choice; Free gives it back to previousActor.
	  ww2t.scenario.actor = bySide;
      vM.Display("EnableEventSniperCheckMenu", new object[] { bySide == ww2t.guiActor });
      vM.Display("ShowActivePlayerColor", null);
	}
  }

  private void AddRules() {
    dontCheckSniperRule = new DontCheckSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontCheckSniperRule);
    checkSniperRule = new CheckSniperRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(checkSniperRule);
    haveRulesBeenAdded = true;
  }

  public override void Free() {
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontCheckSniperRule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(checkSniperRule);
    ww2t.scenarioPlayer.UnblockEvent(this);
    ww2t.scenario.actor = previousActor;
	ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
  }

  public override void Display() {
    ViewEvent v = new ViewEvent(location);

	v.AddLine();
	v.AddValue("Sniper Check Request", Color.white);
	v.AddValue("for " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
	v.AddLine();
	// Shows the stored id rather than reading it from the resolved location.
	v.AddValue("Location #" + locationID, Color.yellow);
    v.AddLine();
    
    ww2t.game.vM.Display("ShowEventColored", new object[] { v, Game.EVENT_RED });
    hasBeenDisplayed = true;
  }

}
