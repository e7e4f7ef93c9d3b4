/*
 * Shared base for the turn phases. It keeps each phase's rule list, passes rules to ww2t as they
 * are added or removed, and decides whether the End Phase button can be used. Subclasses fill the
 * list in IsInitialized, then StartPhase, EndPhaseCommand and EndPhase drive the phase. Test_UI
 * and Refresh re-run the end-phase check only while this object is the scenario player's current
 * phase, and Command_AskCanEndPhase shows whatever tooltip the last check left behind.
 */
using System;
using System.Collections.Generic;

public abstract class AbstractPhase : AbstractFact, Phase
{
	protected static string TOOLTIP_CANNOT_END_PHASE = "You cannot end this phase, wait for the other player";
	protected static string TOOLTIP_PHASE_ALREADY_ENDED = "You already ended that phase, wait for other player";
	/// <summary>
	/// Reason text left by the most recent end-phase test. Command_AskCanEndPhase displays it, so
	/// it is only current after a test has run.
	/// </summary>
	protected string tooltipEndPhase;
	protected bool canEndPhase;
	protected List<Rule> rules;

	/// <summary>
	/// Creates an empty rule list; subclasses call this first and then add their own rules to it.
	/// </summary>
	public override void IsInitialized()
	{
		rules = new List<Rule>();
	}

	public override void Remove()
	{
		// Hands every listed rule to ww2t.Remove; the list itself is not cleared.
		foreach (Rule r in rules)
		{
			ww2t.Remove(r);
		}
	}

	public void AddRule(AbstractPhaseRule rule)
	{
		// Keeps the list and ww2t in step: a rule added here is tracked for Remove and also passed
		// to ww2t.Add.
		rules.Add(rule);
		ww2t.Add(rule);
	}

	public void RemoveRule(AbstractPhaseRule rule)
	{
		rules.Remove(rule);
		ww2t.Remove(rule);
	}

	public virtual void Test_UI(String actor)
	{
		// Only the current phase refreshes. The end check uses the GUI actor rather than the actor
		// argument, so the button state reflects the local player.
		if (ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			ww2t.scenarioPlayer.CheckEventQueue();
			ww2t.scenarioPlayer.Test();
			TestCanEndPhase_UI(ww2t.guiActor);
		}
	}

	private bool TestCanEndPhase_UI(String actor)
	{
		bool test = TestCanEndPhase(actor);
		if (test)
		{
			vM.Display("EnableButton", new System.Object[] { "End Phase" });
			// A passing test overwrites any earlier failure reason, so the tooltip reads End
			// Phase.
			tooltipEndPhase = "End Phase";
		}
		else
		{
			vM.Display("DisableButton", new System.Object[] { "End Phase" });
		}
		return test;
	}

	/// <summary>
	/// Checks run in a fixed order and later ones are skipped once one fails, so the tooltip names
	/// the first failing condition: wrong actor, another phase current, waiting for the other
	/// player, a lost LAN/WAN connection or scenario hash out of sync, then a blocking event.
	/// </summary>
	public virtual bool TestCanEndPhase(String actor)
	{
		bool test = true;
		if (actor != ww2t.scenario.actor)
		{
			tooltipEndPhase = Tooltip.TOOLTIP_ACTIVE_PLAYER;
			test = false;
		}

		if (test && ww2t.scenarioPlayer.GetCurrentPhase() != this)
		{
			tooltipEndPhase = Tooltip.TOOLTIP_PHASE;
			test = false;
		}

		if(test && ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady)
        {
			test = false;
			tooltipEndPhase = Tooltip.TOOLTIP_ON_HOLD_TILL_OTHER_PLAYER_JOINS;
        }

		if (test)
		{
			if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
			{
				if(!ww2t.game.net.isConnectedToOtherPlayer)
                {
					test = false;
					tooltipEndPhase = Tooltip.TOOLTIP_CONNECTION_TO_OTHER_PLAYER_LOST;
				}
				else if (!ww2t.scenarioPlayer.isScenarioHashInSync)
				{
					test = false;
					tooltipEndPhase = Tooltip.TOOLTIP_SCENARIO_HASH_NOT_IN_SYNC;
				}
			}
		}

		if (test && ww2t.scenarioPlayer.GetBlockingEvent() != null)
		{
			tooltipEndPhase = Tooltip.TOOLTIP_END_PHASE_EVENT_BLOCKING;
			test = false;
		}

		return test;
	}

	public void Command_EndPhase(String actor)
	{
		if (ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			// stopExecution is set before the subclass handles the command.
			ww2t.stopExecution = true;
			this.EndPhaseCommand(actor);
			vM.Display("ShowActivePlayerColor");
		}
	}

	public abstract void StartPhase();

	public abstract void EndPhase();

	public virtual void Refresh()
	{
		vM.Display("ShowActivePlayerColor");
		Test_UI(ww2t.guiActor);
	}

	public abstract void EndPhaseCommand(String actor);

	public void Command_AskCanEndPhase(String actor, String item)
	{
		if (ww2t.scenarioPlayer.GetCurrentPhase() == this)
		{
			vM.Display("ShowToolBarTooltip", new System.Object[] { tooltipEndPhase, item });
		}
	}
}
