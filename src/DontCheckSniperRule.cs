/*
 * Lets a player skip checking an enemy sniper: availability comes only from the base phase checks,
 * and the command logs the skip and frees the sniper check event.
 */
using System;

public class DontCheckSniperRule : AbstractPhaseRule
{
	private WW2TSniperCheckEvent sniperCheckEvent;

	public DontCheckSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		this.priority = 160;
		this.ww2tEvent = ww2tEvent_;
		// The cast throws at construction if the event is not a WW2TSniperCheckEvent.
		this.sniperCheckEvent = (WW2TSniperCheckEvent) this.ww2tEvent;
	}

	override public bool Test_UI (string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Skip Check");
			this .tooltip = "Do not check the enemy Sniper";
		}
		else
		{
			vM.Display ("DisableButton", "Skip Check");
		}
		return canDo;
	}

	override public bool Test (string actor)
	{
		this.canDo = base.Test(actor);
		return this.canDo;
	}

	public bool Command_DontCheckSniper(String actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Log ("Sniper Check skipped");
			// Freeing the event is the whole effect; no check is made.
			sniperCheckEvent.Free();
		}
		else
		{
			Log();
		}
		return canDo;
	}

	public bool Command_AskCanDontCheckSniper(String actor, String item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
