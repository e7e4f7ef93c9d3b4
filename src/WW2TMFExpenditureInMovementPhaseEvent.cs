/*
 * Pauses movement after the attacker's stack spends MF entering a location, so the defender can
 * respond. The first Block adds first-fire, fire-lane first-fire, DC-throw, pass and ammo-change
 * rules to the current phase, plus a pass-to-other-player rule in hotseat play, and makes the
 * defender the actor. Free removes the same rules, clears every declared fire lane, unblocks the
 * event and restores the previous actor. Locations and support weapons persist as IDs and are
 * resolved back to objects in IsInitialized, which must run before Display or Free.
 */
using System.Collections.Generic;
using UnityEngine;

public class WW2TMFExpenditureInMovementPhaseEvent : WW2TEvent
{
	public string movementType;

	public int originLocationID;

	public int targetLocationID;

	public float mf;

	/// <summary>
	/// These IDs are the stored form of supportWeaponsDeclaredFireLanes, and AddSWDeclaredFireLane
	/// appends to both lists together.
	/// </summary>
	public List<int> supportWeaponsDeclaredFireLaneIDs;

	private PassRule passRule;

	private FirstFireRule defensiveFirstFireRule;

	private FirstFireWithFireLaneRule defensiveFirstFireWithFireLaneRule;

	private ThrowDCRule throwDCRule;

	private PassOtherPlayerRule passOtherPlayerRule;

	private ChangeAmmoRule changeAmmoRule;

	private bool haveRulesBeenAdded;

	private MovingStack movingStack;

	private Location targetLocation;

	public List<SupportWeapon> supportWeaponsDeclaredFireLanes;

	public WW2TMFExpenditureInMovementPhaseEvent()
	{
	}

	public WW2TMFExpenditureInMovementPhaseEvent(bool isBlocking_, string previousActor_, string movementType_, Location originLocation_, Location targetLocation_, float mf_)
		: base(isBlocking_, previousActor_)
	{
		movementType = movementType_;
		originLocationID = originLocation_.id;
		targetLocationID = targetLocation_.id;
		targetLocation = targetLocation_;
		mf = mf_;
		haveRulesBeenAdded = false;
		supportWeaponsDeclaredFireLaneIDs = new List<int>();
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		targetLocation = ww2t.map.GetLocationByID(targetLocationID);
		// The stack is not stored with the event; it is found again as the last moving stack
		// recorded at the target location.
		movingStack = ww2t.scenario.GetLastMovingStackAtLocation(targetLocation);
		supportWeaponsDeclaredFireLanes = new List<SupportWeapon>();
		foreach (int supportWeaponsDeclaredFireLaneID in supportWeaponsDeclaredFireLaneIDs)
		{
			supportWeaponsDeclaredFireLanes.Add((SupportWeapon)ww2t.GetCounterByID(supportWeaponsDeclaredFireLaneID));
		}
		hasBeenDisplayed = false;
	}

	public override void Block()
	{
		if (isBlocking)
		{
			if (!haveRulesBeenAdded)
			{
				AddRules();
			}
			// The defender acts here whatever previousActor was, and Free hands control back to
			// previousActor.
			ww2t.scenario.actor = ww2t.scenario.defender;
			vM.Display("EnableEventMFExpenditureInMovementPhaseMenu", new object[1] { ww2t.scenario.actor == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	private void AddRules()
	{
		defensiveFirstFireRule = new FirstFireRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(defensiveFirstFireRule);
		defensiveFirstFireWithFireLaneRule = new FirstFireWithFireLaneRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(defensiveFirstFireWithFireLaneRule);
		throwDCRule = new ThrowDCRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(throwDCRule);
		passRule = new PassRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(passRule);
		changeAmmoRule = new ChangeAmmoRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(changeAmmoRule);
		// The hotseat rule is added only in hotseat mode, and Free checks the same setting to
		// remove it, so the mode must not change while the event is open.
		if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
		{
			passOtherPlayerRule = new PassOtherPlayerRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
			ww2t.scenarioPlayer.GetCurrentPhase().AddRule(passOtherPlayerRule);
		}
		haveRulesBeenAdded = true;
	}

	public override void Free()
	{
		// Each declared fire lane is dropped and its counter redrawn before both lists are
		// emptied, so lanes last only while this event is open.
		foreach (SupportWeapon supportWeaponsDeclaredFireLane in supportWeaponsDeclaredFireLanes)
		{
			supportWeaponsDeclaredFireLane.hasDeclaredFireLane = false;
			supportWeaponsDeclaredFireLane.Refresh();
		}
		supportWeaponsDeclaredFireLanes.Clear();
		supportWeaponsDeclaredFireLaneIDs.Clear();
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(defensiveFirstFireRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(defensiveFirstFireWithFireLaneRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(throwDCRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(passRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(changeAmmoRule);
		if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
		{
			ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(passOtherPlayerRule);
		}
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	/// <summary>
	/// IsInitialized must have run first, since the object list is only created there.
	/// </summary>
	public void AddSWDeclaredFireLane(SupportWeapon sw)
	{
		supportWeaponsDeclaredFireLaneIDs.Add(sw.id);
		supportWeaponsDeclaredFireLanes.Add(sw);
	}

	public override void Display()
	{
		// A non-blocking event shows nothing but is still marked as displayed.
		if (isBlocking)
		{
			ViewEvent viewEvent = new ViewEvent(targetLocation);
			viewEvent.AddLine();
			viewEvent.AddValue(movementType, Color.white);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.cyan);
			viewEvent.AddLine();
			Location locationByID = ww2t.map.GetLocationByID(originLocationID);
			viewEvent.AddValue("From/to Hex (Loc#)", Color.white);
			// Shows hex x,y with the location number, for example 3,4 (#12) to 3,5 (#15).
			viewEvent.AddValue(locationByID.hex.x + "," + locationByID.hex.y + " (#" + locationByID.id + ") to " + targetLocation.hex.x + "," + targetLocation.hex.y + " (#" + targetLocation.id + ")", Color.yellow);
			viewEvent.AddLine();
			viewEvent.AddValue(mf + " MF spent", Color.yellow);
			viewEvent.AddLine();
			viewEvent.AddValue("Units");
			foreach (Unit unit in movingStack.GetUnits())
			{
				viewEvent.AddValue(" #" + unit.id);
			}
			ww2t.game.vM.Display("ShowEventColored", new object[2] { viewEvent, Game.EVENT_RED });
		}
		hasBeenDisplayed = true;
	}
}
