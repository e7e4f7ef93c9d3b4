/*
 * Serves as the base for rules that belong to one phase. Test applies shared gates in a fixed
 * order: the side has ended the phase, the phase is wrong, the actor is not active, play is on
 * hold, the network link is lost, or another event blocks. The first failing gate sets tooltip.
 * Subclasses call base.Test first and then add their own checks. ShowTooltip and Log act only
 * while the owning phase is current.
 */
using UnityEngine;

public abstract class AbstractPhaseRule : AbstractRule
{
	protected Phase			phase;
	/// <summary>
	/// Holds the rule's own event, which IsAnyEventBlocking ignores; subclasses that own an event
	/// assign it.
	/// </summary>
	protected WW2TEvent		ww2tEvent;

	public AbstractPhaseRule(Phase phase_)
	{
		phase = phase_;
	}

	override public bool Test(string actor)
	{
		bool can = true;
		
        // A side that has ended the phase may still act while a blocking event is pending.
        if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase &&
            ww2t.scenarioPlayer.GetBlockingEvent() == null)
        {
            can = false;
            tooltip = Tooltip.TOOLTIP_PHASE_ENDED;
        }
        else if (actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase &&
            ww2t.scenarioPlayer.GetBlockingEvent() == null)
        {
			can = false;
			tooltip = Tooltip.TOOLTIP_PHASE_ENDED;
        }

		// Every later gate is skipped once can is false, so the tooltip keeps the first reason
		// found.
		if (can && ww2t.scenarioPlayer.GetCurrentPhase() != phase)
		{
			tooltip = Tooltip.TOOLTIP_PHASE;
			can = false;
		}

		if (can && actor != ww2t.scenario.actor)
		{
			can = false;
			tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
		}

		if (can && ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady)
		{
			can = false;
			tooltip = Tooltip.TOOLTIP_ON_HOLD_TILL_OTHER_PLAYER_JOINS;
		}
		
		if (can)
		{
			// The connection check applies only to LAN and WAN games.
			if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN ||
			    ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
			{
				if (!ww2t.game.net.isConnectedToOtherPlayer)
				{
					can = false;
					tooltip = Tooltip.TOOLTIP_CONNECTION_TO_OTHER_PLAYER_LOST;
				}
            }
		}

		if (can && IsAnyEventBlocking())
		{
			tooltip = Tooltip.TOOLTIP_EVENT_BLOCKING;
			can = false;
		}

		return can;
	}

    virtual public bool IsAnyEventBlocking()
    {
        // True only when some event blocks and it is not this rule's own event.
        if (ww2t.scenarioPlayer.GetBlockingEvent() != null && ww2t.scenarioPlayer.GetBlockingEvent() != ww2tEvent)
            return true;
        else
            return false;
    }
	
	virtual public void ShowTooltip(string actor, string item)
	{
		if (ww2t.scenarioPlayer.GetCurrentPhase() == phase)
			vM.Display("ShowToolBarTooltip", new object[] {tooltip, item});
	}
	
	public void Log()
	{
		if (phase == ww2t.scenarioPlayer.GetCurrentPhase())
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
	}
}
