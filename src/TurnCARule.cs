/*
 * Lets the player turn or aim the covered arc of the weapon named by a set-covered-arc event. Test
 * passes only when that weapon is among the actor's selected support weapons or guns.
 * Command_TurnCA then turns its arc in the given direction over the event's covered locations.
 */
using System;

public class TurnCARule : AbstractPhaseRule
{
	private WW2TSetCoveredArcEvent setSWCAEvent;

	public TurnCARule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
	{
		this.priority = 160;
		this.setSWCAEvent = (WW2TSetCoveredArcEvent)ww2tEvent_;
	}

	override public bool Test_UI (string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Turn CA ->");
			vM.Display ("EnableButton", "Turn CA <-");
			vM.Display ("EnableButton", "Aim Stairwell up");
			vM.Display ("EnableButton", "Aim Stairwell down");
			this .tooltip = "Turn/Aim CA";
		}
		else
		{
			vM.Display ("DisableButton", "Turn CA ->");
			vM.Display ("DisableButton", "Turn CA <-");
			vM.Display ("DisableButton", "Aim Stairwell up");
			vM.Display ("DisableButton", "Aim Stairwell down");
		}
		return canDo;
	}
	
	override public bool Test (string actor)
	{
		this.canDo = base.Test(actor);	
		Weapon selectedSW = null;
		if (canDo) {
			foreach (SupportWeapon sw in ww2t.selection.GetSupportWeapons(actor,actor)) {
				if (sw == setSWCAEvent.weapon) {
					selectedSW = setSWCAEvent.weapon;
					break;
				}
			}
			foreach (Gun g in ww2t.selection.GetGuns(actor,actor)) {
				if (g == setSWCAEvent.weapon) {
					selectedSW = setSWCAEvent.weapon;
					break;
				}
			}
			
			if (selectedSW == null) {
				this.tooltip = Tooltip.TOOLTIP_CA_SELECT;
				this.canDo = false;
			}
		}
		return this.canDo;		
	}
	
	/// <summary>
	/// Reports no blocking while the blocking event is this rule's own event, so the rule stays
	/// usable during it. Any other state counts as blocking.
	/// </summary>
	public override bool IsAnyEventBlocking() {
		if (this.ww2t.scenarioPlayer.GetBlockingEvent() == setSWCAEvent) {
			return false;
		}
		return true;
	}
	
	public bool Command_TurnCA(String actor, String direction)
	{
		bool canDo = Test(actor);
		if (canDo) {
			this.setSWCAEvent.weapon.coveredArc.Turn (actor,direction, this.setSWCAEvent.coveredLocations);
			// Testing the phase again refreshes the four arc buttons.
			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			Log();
		}
		return canDo;
	}
	
	public bool Command_AskCanTurnCA(String actor, String item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
