/*
 * Offers a button that, while the acquire-moving-target event passed to the constructor is the
 * blocking event, moves a gun's acquisition to that event's location. The command carries the old
 * acquisition's DRM over to a new Normal acquisition counter at the event location, reports it and
 * frees the event.
 */
using UnityEngine;

public class FollowTargetRule : AbstractPhaseRule
{

	private WW2TAcquireMovingTargetEvent myEvent;

	public FollowTargetRule(Phase phase_, WW2TEvent ww2tEvent_)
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
			this.vM.Display("EnableButton", "Follow Target");
			this.tooltip = "Follow target and acquire new location";
		}
		else
		{
			this.vM.Display("DisableButton", "Follow Target");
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
		// Only the event given to the constructor unblocks this rule; any other blocking event
		// keeps it blocked.
		if (this.ww2t.scenarioPlayer.GetBlockingEvent() == this.myEvent)
		{
			return false;
		}

		return true;
	}

	public bool Command_FollowTarget(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			// Gun and DRM are read before RemoveAcquisition so the new acquisition can keep the
			// same modifier once the old one is removed from the gun.
			int tempDRM = this.myEvent.acquired.drm;
			Gun gun = this.myEvent.acquired.gun;
			myEvent.acquired.gun.RemoveAcquisition();
			Acquired newAcquisition = new Acquired(myEvent.location, AcquiredType.Normal, gun);
			newAcquisition.drm = tempDRM;
			ww2t.scenario.AddCounter(newAcquisition);
			gun.Report(ReportEvent.TARGET_ACQUIRED_FOLLOWED_ID);
			myEvent.Free();
		}
		else
		{
			this.Log();
		}

		return result;
	}

	public bool Command_AskCanFollowTarget(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
