/*
 * Blocks play until one side ends its inspection. On the first Block it adds an end-inspection
 * rule to the current phase, makes bySide the actor and enables the menu only where that side is
 * the GUI actor. Free removes that rule, unblocks the event and refreshes the phase. IsInitialized
 * derives the opposing side from bySide, and Display shows the prompt anchored at the location of
 * hex 0,0.
 */
using UnityEngine;

public class WW2TInspectScenarioOBEvent : WW2TEvent
{
	public string againstSide;

	public string bySide;

	private EndInspectionRule endInspectScenarioOBRule;

	private bool haveRulesBeenAdded;

	public WW2TInspectScenarioOBEvent()
	{
	}

	public WW2TInspectScenarioOBEvent(bool isBlocking_, string bySide_)
		: base(isBlocking_, string.Empty)
	{
		bySide = bySide_;
		haveRulesBeenAdded = false;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		againstSide = ww2t.scenario.GetOtherSide(bySide);
		hasBeenDisplayed = false;
	}

	public override void Block()
	{
		if (isBlocking)
		{
			// The flag stops repeated Block calls from adding a second rule to the phase.
			if (!haveRulesBeenAdded)
			{
				AddRules();
			}
			ww2t.scenario.actor = bySide;
			vM.Display("EnableEventInspectScenarioOBMenu", new object[1] { bySide == ww2t.guiActor });
			vM.Display("ShowActivePlayerColor", null);
		}
	}

	private void AddRules()
	{
		endInspectScenarioOBRule = new EndInspectionRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
		ww2t.scenarioPlayer.GetCurrentPhase().AddRule(endInspectScenarioOBRule);
		haveRulesBeenAdded = true;
	}

	public override void Free()
	{
		ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(endInspectScenarioOBRule);
		ww2t.scenarioPlayer.UnblockEvent(this);
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display()
	{
		ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());
		viewEvent.AddLine();
		viewEvent.AddValue("Inspect Scenario OB", Color.white);
		viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(bySide), Color.cyan);
		viewEvent.AddLine();
		viewEvent.AddValue("End inspection to continue", Color.yellow);
		ww2t.game.vM.Display("ShowEventColored", new object[2] { viewEvent, Game.EVENT_RED });
		hasBeenDisplayed = true;
	}
}
