/*
 * Lets a player break one of their own unbroken units on purpose so it can rout. Test requires
 * exactly one selected unit that is on board and unbroken. Command_VoluntaryBreak breaks it and
 * asks the current rout phase whether the unit can or must rout. It queues a blocking rout event
 * when either returned flag is set.
 */
using System;

public class VoluntaryBreakRule : AbstractPhaseRule
{
	private Unit unit;
	public VoluntaryBreakRule(Phase phase_) : base(phase_)
	{
		this.priority = 120;
	}

	override public void IsInitialized ()
	{
		base.IsInitialized();
	}

	override public bool Test_UI (string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Break");
			this.tooltip = "Voluntary break Unit to allow for Rout";
		}
		else
		{
			vM.Display ("DisableButton", "Break");		}
		return canDo;
	}
	
	override public bool Test (string actor)
	{
		this.canDo = base.Test(actor);	
		
		if (canDo) {
			this.unit = null;
			// The loop stops at the first offboard, broken or second unit. Selecting no unit
			// leaves this.unit null, which the check below catches.
			foreach (Unit unit in ww2t.selection.GetUnits(actor,actor)) {
				if (unit.IsOffboard()) {
					this.tooltip = Tooltip.TOOLTIP_OFFBOARD;
					this.canDo = false;
					break;
				} if (unit.isBroken) {
					this.tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS;
					this.canDo = false;
					break;
				}
				if (this.unit == null) { 
					this.unit = unit;
				} else {
					this.tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNBROKEN_UNITS;
					this.canDo = false;
					break;
				}
			}
		}
		if (canDo && unit == null) {
			this.tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT_TO_BREAK;
			this.canDo = false;
		}
		return this.canDo;		
	}
	
	public bool Command_VoluntaryBreak(string actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			this.unit.Break();
			// kick off rout phase
			bool hasEligibleEnemyUnits = false;
			bool hasCAEnemyUnits = false;
			((RoutPhase) ww2t.scenarioPlayer.GetCurrentPhase()).SetupUnitCanOrMustRout(this.unit,ref hasEligibleEnemyUnits, ref hasCAEnemyUnits);
			if (hasEligibleEnemyUnits || hasCAEnemyUnits) {
				ww2t.scenario.QueueEvent(new WW2TMustOrCanRoutEvent(WW2TEvent.BLOCKING, this.unit.owner, this.unit,hasEligibleEnemyUnits));
			}
			phase.Test_UI (ww2t.guiActor);
		}
		else
		{
			Log();
		}
		return canDo;
	}
	
	public bool Command_AskCanVoluntaryBreak(String actor, String item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
