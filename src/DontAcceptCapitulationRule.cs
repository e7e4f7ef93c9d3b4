/*
 * Gives a player the option of rejecting the opponent's capitulation: availability rests only on
 * the base phase checks, and the command announces the refusal and frees the event handed to the
 * constructor.
 */
using UnityEngine;

public class DontAcceptCapitulationRule : AbstractPhaseRule
{	
	public DontAcceptCapitulationRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
        // Stored in the inherited field; Command_DontAcceptCapitulation frees it.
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
			vM.Display("EnableButton", new object[] {"Don't accept Capitulation"});
			tooltip = "Reject your opponent's capitulation and continue the match";
		}
		else
		{
			vM.Display("DisableButton", new object[] {"Don't accept Capitulation"});
		}

		return can;
	}

	override public bool Test(string actor)
	{
		canDo = base.Test(actor);

		return canDo;
	}
	
	public bool Command_DontAcceptCapitulation(string actor)
	{
        bool can = Test(actor);

        if (can)
        {
			ViewEvent viewEvent = new ViewEvent();
			viewEvent.AddLine();
			viewEvent.AddValue("Capitulation not accepted");
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();

			ww2t.game.vM.Display("ShowEvent", new object[] {viewEvent});

			// The event as ended, the match continues with the previous actor
			ww2tEvent.Free();
        }
		else
		{
			// When refused, nothing changes; only the log is written.
			Log();
		}

		return can;
	}

	public bool Command_AskCanDontAcceptCapitulation(string actor, string item)
	{
		// Always returns true; ShowTooltip shows whatever tooltip the last Test left.
		ShowTooltip(actor, item);

		return true;
	}
}
