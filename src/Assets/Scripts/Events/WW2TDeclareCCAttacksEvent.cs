/*
 * Drives the step where one side declares its close combat attacks, either in one given location
 * or in any location whose close combat attack is still unresolved. For a blocking event, Block
 * installs four rules on the current phase once and makes this event's side the scenario actor. It
 * also tells the view whether the GUI player is that actor. Free removes the same four rules,
 * unblocks the event, restores the previous actor and refreshes the phase. Display builds the red
 * prompt that lists the location or locations. GetCloseCombatRule returns null until Block has
 * added the rules.
 */
using UnityEngine;

public class WW2TDeclareCCAttacksEvent : WW2TEvent
{
	/// <summary>
	/// NO_LOCATION_SET (-1) lets the side pick among every unresolved close combat attack; any
	/// other value limits the prompt to that one location.
	/// </summary>
	public int locationID;
	public string actor;

	private CloseCombatRule closeCombatRule;
	private AssignUnitToCCGroupRule assignUnitToCCGroupRule;
	private SwitchCCAttackModeRule switchCCAttackModeRule;
	private WithdrawFromMeleeRule withdrawFromMeleeRule;

	/// <summary>
	/// Set only in AddRules, so a second Block call on the same instance does not add a second copy
	/// of the rule set to the phase.
	/// </summary>
	private bool haveRulesBeenAdded;

	public static int NO_LOCATION_SET = -1;

	public WW2TDeclareCCAttacksEvent()
	{
	}

	public WW2TDeclareCCAttacksEvent(bool isBlocking_, string previousActor_, string actor_, int locationID_)
		: base(isBlocking_, previousActor_)
	{
		haveRulesBeenAdded = false;
		actor = actor_;
		locationID = locationID_;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		// Cleared on every initialization so the prompt is shown again, for example after the
		// event is loaded.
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
			// The actor must be switched before the next call, because the view flag compares the
			// new actor with the GUI player's side.
			ww2t.scenario.actor = actor;
			vM.Display("EnableEventDeclareCCAttacks", new object[1] { ww2t.scenario.actor == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	private void AddRules()
	{
		// Each rule is built for the phase that is current at this moment and given this event.
		// Free removes them from whatever phase is current when it runs, so both calls must happen
		// within the same phase.
		closeCombatRule = new CloseCombatRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(closeCombatRule);
		assignUnitToCCGroupRule = new AssignUnitToCCGroupRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(assignUnitToCCGroupRule);
		switchCCAttackModeRule = new SwitchCCAttackModeRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(switchCCAttackModeRule);
		withdrawFromMeleeRule = new WithdrawFromMeleeRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(withdrawFromMeleeRule);
		haveRulesBeenAdded = true;
	}

	public override void Free()
	{
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(closeCombatRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(assignUnitToCCGroupRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(switchCCAttackModeRule);
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(withdrawFromMeleeRule);
		// The rules are removed before the actor is restored and the phase is refreshed, so the
		// refresh no longer sees the close combat rules.
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display()
	{
		if (isBlocking)
		{
			ViewEvent viewEvent = new ViewEvent();
			viewEvent.AddLine();
			viewEvent.AddValue("Declare CC Attacks", Color.white);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
			viewEvent.AddLine();
			// With no fixed location, only attacks whose isResolved is false are listed, each with
			// its location highlighted.
			if (locationID == NO_LOCATION_SET)
			{
				viewEvent.AddValue("Declare a CC Attack in one of the Locations", Color.yellow);
				viewEvent.AddLine();
				foreach (CloseCombatAttack closeCombatAttack in ww2t.scenario.closeCombatAttacks)
				{
					if (!closeCombatAttack.isResolved)
					{
						viewEvent.AddValue("Loc #" + closeCombatAttack.locationID);
						viewEvent.AddLocation(ww2t.map.GetLocationByID(closeCombatAttack.locationID));
					}
				}
			}
			else
			{
				viewEvent.AddLocation(ww2t.map.GetLocationByID(locationID));
				viewEvent.AddValue("Declare your CC Attack in Loc #" + locationID, Color.yellow);
			}
			ww2t.game.vM.Display("ShowEventColored", new object[2] { viewEvent, Game.EVENT_RED });
		}
		// Marked as displayed even for a non-blocking event that showed nothing.
		hasBeenDisplayed = true;
	}

	public CloseCombatRule GetCloseCombatRule()
	{
		return closeCombatRule;
	}
}
