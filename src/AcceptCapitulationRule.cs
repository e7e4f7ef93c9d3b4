/*
 * Lets the acting side accept the opponent's capitulation, using only the shared phase checks. Its
 * own event is exempt from the blocking check. Command_AcceptCapitulation shows a report and frees
 * the event. It then records the accepting side as the winner and ends the match.
 */
using UnityEngine;

public class AcceptCapitulationRule : AbstractPhaseRule
{	
	public AcceptCapitulationRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
        ww2tEvent = ww2tEvent_;

		priority = 160;
	}

	override public void IsInitialized()
	{
		base.IsInitialized();
	}

	override public bool Test_UI(string actor)
	{
		bool can = Test(actor);

		if (can)
		{
			vM.Display("EnableButton", new object[] {"Accept Capitulation"});
			tooltip = "Accept your opponent's capitulation and win the match";
		}
		else
		{
			vM.Display("DisableButton", new object[] {"Accept Capitulation"});
		}

		return can;
	}

	override public bool Test(string actor)
	{
		canDo = base.Test(actor);

		return canDo;
	}
	
	public bool Command_AcceptCapitulation(string actor)
	{
        bool can = Test(actor);

        if (can)
        {
			ViewEvent viewEvent = new ViewEvent();
			viewEvent.AddLine();
			viewEvent.AddValue("Capitulation accepted");
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();

			ww2t.game.vM.Display("ShowEvent", new object[] {viewEvent});

			// The event as ended
			ww2tEvent.Free();

            // The accepting side wins: attackerWon becomes true only when actor equals
            // Scenario.SCENARIO_ATTACKER, and false for any other side.
            ww2t.scenario.attackerWon = actor == Scenario.SCENARIO_ATTACKER ? true : false;
		    ww2t.scenarioPlayer.EndMatch();
        }
		else
		{
			Log();
		}

		return can;
	}

	/// <summary>
	/// Always returns true; it only shows the refusal reason from the last Test.
	/// </summary>
	public bool Command_AskCanAcceptCapitulation(string actor, string item)
	{
		ShowTooltip(actor, item);

		return true;
	}
}
