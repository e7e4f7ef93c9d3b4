/*
 * Offers a button to keep the currently acquired target location while the acquire-moving-target
 * event given to the constructor is blocking; the command only frees that event.
 */
using UnityEngine;

public class KeepTargetRule : AbstractPhaseRule
{

	private WW2TAcquireMovingTargetEvent myEvent;

	public KeepTargetRule(Phase phase_, WW2TEvent ww2tEvent_)
		: base(phase_)
	{
		this.priority = 160; // FORFEIT_FOLLOW_KEEP_TARGET;
		this.myEvent = (WW2TAcquireMovingTargetEvent)ww2tEvent_;
	}

	public override bool Test_UI(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			this.vM.Display("EnableButton", "Keep current Target");
			this.tooltip = "Keep existing target location acquired";
		}
		else
		{
			this.vM.Display("DisableButton", "Keep current Target");
		}

		return result;
	}

	public override bool Test(string actor)
	{
		this.canDo = base.Test(actor);

		return this.canDo;
	}

	public override bool IsAnyEventBlocking()
	{
		if (this.ww2t.scenarioPlayer.GetBlockingEvent() == this.myEvent)
		{
			return false;
		}

		return true;
	}

	public bool Command_KeepTarget(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			// Freeing the event is the whole effect; the existing acquisition is left as it was.
			this.myEvent.Free();
		} 
		else
		{
			this.Log();
		}

		return result;
	}

	public bool Command_AskCanKeepTarget(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
