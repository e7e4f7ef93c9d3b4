/*
 * Commits a weapon's Covered Arc while a WW2TSetCoveredArcEvent is pending. Test rejects an
 * invalid arc; the command fixes the arc for support weapons, refreshes the weapon, logs it and
 * frees the event.
 */
using System;

public class CommitCARule : AbstractPhaseRule
{
	private WW2TSetCoveredArcEvent setSWCAEvent;

	public CommitCARule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		this.priority = 160;
		// Any other event type makes this cast throw.
		this.setSWCAEvent = (WW2TSetCoveredArcEvent)ww2tEvent_;
	}

	override public bool Test_UI (string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Commit\nCovered Arc");
			this .tooltip = "Commit the Covered Arc";
		}
		else
		{
			vM.Display ("DisableButton", "Commit\nCovered Arc");
		}
		return canDo;
	}
	
	override public bool Test (string actor)
	{
		this.canDo = base.Test(actor);	
		if (canDo && !setSWCAEvent.weapon.coveredArc.isValid) {
			this.tooltip = Tooltip.TOOLTIP_CA_NOT_VALID;
			this.canDo = false;
		}
		return this.canDo;		
	}
	
	/// <summary>
	/// Reports no blocking only when the scenario's blocking event is this rule's own event; any
	/// other blocking event, or none at all, counts as blocking.
	/// </summary>
	public override bool IsAnyEventBlocking() {
		if (this.ww2t.scenarioPlayer.GetBlockingEvent() == setSWCAEvent) {
			return false;
		}
		return true;
	}
	
	public bool Command_CommitCA(String actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			// a support weapon keeps the committed Covered Arc until the end of the phase
			if (this.setSWCAEvent.weapon.Is(typeof(SupportWeapon))) {
				this.setSWCAEvent.weapon.coveredArc.isFixed = true;
			}
			this.setSWCAEvent.weapon.Refresh();
			vM.Log("Covered Arc of Weapon #" + this.setSWCAEvent.weapon.id + " committed");
			// This line is reached only when Test passes, so an invalid arc leaves the event
			// pending.
			this.setSWCAEvent.Free();
		}
		else
		{
			Log();
		}
		return canDo;
	}
	
	public bool Command_AskCanCommitCA(String actor, String item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
