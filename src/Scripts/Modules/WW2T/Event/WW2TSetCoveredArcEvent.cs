/*
 * Asks one side to set a weapon's covered arc, either so that it covers given target locations or
 * to turn it freely. The constructor records the weapon, its current facing and the attacked
 * locations as objects and ids; IsInitialized restores any missing objects from the ids and, for
 * the target-covered case, marks the arc invalid when it no longer covers every target. Block adds
 * the turn and commit rules once and gives control to settingCAActor, while Free removes both
 * rules, unblocks and hands control back to previousActor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class WW2TSetCoveredArcEvent : WW2TEvent {

  public int					weaponID;
  /// <summary>
  /// Cast from the arc direction at construction, before any turning.
  /// </summary>
  public int					facingBefore;	// if rotated... gets back to this direction
  /// <summary>
  /// Ids of the keys of the attacked-locations dictionary; the FireAttackTargetLocation values are
  /// dropped.
  /// </summary>
  public List<int>				coveredLocationIDs;
  public string					settingCAActor;		// may be different than previousActor which plaed guiActor
  /// <summary>
  /// SetCAEventCase cast to int so it survives serialization.
  /// </summary>
  public int                    eventCaseID;

  [XmlIgnore]
  public Weapon					weapon;
  [XmlIgnore]
  public List<Location>			coveredLocations;
  [XmlIgnore]
  public SetCAEventCase         eventCase;

  // CA rules
  private TurnCARule			turnCARule;
  private CommitCARule			commitCARule;
  private bool					haveRulesBeenAdded;
  
  public WW2TSetCoveredArcEvent() {
  }

  public WW2TSetCoveredArcEvent(bool isBlocking_, string previousActor_, string settingCAActor_, Weapon w_, Dictionary<Location, FireAttackTargetLocation> attackedLocations_, SetCAEventCase eventCase_) : base(isBlocking_, previousActor_) {
    haveRulesBeenAdded = false;
	settingCAActor = settingCAActor_;
	weapon = w_;
	facingBefore = (int)weapon.coveredArc.direction;
	weaponID = weapon.id;
	coveredLocations = new List<Location>();
	coveredLocationIDs = new List<int>();
	eventCase = eventCase_;
	eventCaseID = (int)eventCase;
	foreach (KeyValuePair<Location, FireAttackTargetLocation> kvp in attackedLocations_) {
	  coveredLocations.Add(kvp.Key);
	  coveredLocationIDs.Add(kvp.Key.id);
	}
  }

  public override void IsInitialized() {
	base.IsInitialized();
    // A null weapon means the event was rebuilt from ids, so eventCase is also restored here from
    // eventCaseID.
    if (weapon == null) {
      weapon = (SupportWeapon)ww2t.scenario.GetCounterByID(weaponID);
	  eventCase = (SetCAEventCase)eventCaseID;
    }
    if (coveredLocations == null) {
      coveredLocations = new List<Location>();
      foreach (int id in coveredLocationIDs) {
	    coveredLocations.Add(ww2t.map.GetLocationByID(id));
      }
    }
	// The covered case requires the arc to include every listed location; if not, it is flagged
	// invalid and the weapon redrawn.
	if (eventCase == SetCAEventCase.TARGET_COVERED &&
	  !weapon.coveredArc.CoversLocations(coveredLocations)) {
	  weapon.coveredArc.isValid = false;		// requested modification that is incompatible... need re-do, physically.
	  weapon.Refresh();
	}
	hasBeenDisplayed = false;
  }

  public override void Block() {
	if (isBlocking) {
      if (!haveRulesBeenAdded) {
        AddRules();
      }
	  // Control goes to settingCAActor, which may differ from previousActor, and the menu is
	  // enabled only if that side is the GUI player.
	  ww2t.scenario.actor = settingCAActor;
      vM.Display("EnableEventSetSWCoveredArc", new object[] { ww2t.scenario.actor == ww2t.guiActor });
      vM.Display("ShowActivePlayerColor", null);
	}
  }

  private void AddRules() {
    turnCARule = new TurnCARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(turnCARule);
    commitCARule = new CommitCARule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
    ww2t.scenarioPlayer.GetCurrentPhase().AddRule(commitCARule);
    haveRulesBeenAdded = true;
  }

  public override void Free() {
    // Both rules removed here are the ones AddRules created; actor goes back to previousActor.
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(turnCARule);
    ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(commitCARule);
    ww2t.scenarioPlayer.UnblockEvent(this);
    ww2t.scenario.actor = previousActor;
	ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
  }

  public override void Display() {
    if (isBlocking) {
      ViewEvent v = new ViewEvent(weapon.location);

	  v.AddLine();
	  v.AddValue("Set Covered Arc", Color.white);
	  v.AddValue(ww2t.scenario.GetNationalityBySide(settingCAActor), Color.cyan);
	  v.AddLine();
      // During setup the other side sees no weapon or location id; outside setup, or for the
      // setting side itself, the id and location are shown.
      if (ww2t.scenario.phaseName != Scenario.PHASE_NAME_SETUP || settingCAActor == ww2t.guiActor) {
	    v.AddValue("For Weapon # " + weapon.id + " in Loc #" + weapon.location.id, Color.yellow);
      } else {
	    v.AddValue("For Weapon - identity concealed during setup", Color.yellow);
      }
	  v.AddLine();
	  if (eventCase == SetCAEventCase.TARGET_COVERED) {
	    v.AddValue("So it covers the target Locations(s)");
        foreach (Location location in coveredLocations) {
	      v.AddValue(" #" + location.id);
        }
      } else {
	    v.AddValue("Turn freely");
      }

      ww2t.game.vM.Display("ShowEventColored", new object[] { v, Game.EVENT_RED });
    }
    // Set even when not blocking, though then nothing is shown.
    hasBeenDisplayed = true;
  }

}
