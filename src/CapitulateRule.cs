/*
 * Offers capitulation for the acting side. When the base phase-rule test passes, the command shows
 * an event naming the side's nationality and queues a blocking confirmation event that carries the
 * actor and the scenario's actor; otherwise it logs the failure.
 */
using UnityEngine;

public class CapitulateRule : AbstractPhaseRule
{	
	public CapitulateRule(Phase phase_) : base(phase_)
	{
		priority = 170;
	}

	override public void IsInitialized()
	{
		base.IsInitialized();
	}

	/// <summary>
	/// Enables or disables the Capitulate button from Test; the tooltip is set only when the rule
	/// is allowed.
	/// </summary>
	override public bool Test_UI(string actor)
	{
		bool can = Test(actor);

		if (can)
		{
			vM.Display("EnableButton", new object[] {"Capitulate"});
			tooltip = "Offer capitulation, your opponent has to accept it to win the match";
		}
		else
		{
			vM.Display("DisableButton", new object[] {"Capitulate"});
		}

		return can;
	}

	override public bool Test(string actor)
	{
		canDo = base.Test(actor);

		return canDo;
	}
	
	public bool Command_Capitulate(string actor)
	{
        bool can = Test(actor);

        if (can)
        {
			ViewEvent viewEvent = new ViewEvent();
			viewEvent.AddLine();
			viewEvent.AddValue("Capitulation offered");
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();

			ww2t.game.vM.Display("ShowEvent", new object[] {viewEvent});

			// The opponent confirms or rejects the capitulation
			ww2t.scenario.QueueEvent(new WW2TConfirmCapitulationEvent(WW2TEvent.BLOCKING, actor, ww2t.scenario.actor));

			// Re-runs the phase's UI tests for the GUI side once the blocking event is queued.
			phase.Test_UI(ww2t.guiActor);
        }
		else
		{
			Log();
		}

		return can;
	}

	public bool Command_AskCanCapitulate(string actor, string item)
	{
		ShowTooltip(actor, item);

		return true;
	}
}
