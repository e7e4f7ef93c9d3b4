/*
 * Puts selected units of the acting player into an entrenchment already present at their location
 * during setup. Test checks the units, finds the entrenchment and compares the room it has left
 * with the combined unit size. Command_SetupEntrenched reruns Test and entrenches each stored
 * unit.
 */
using System.Collections.Generic;

public class SetupEntrenchedRule : AbstractPhaseRule {

	private List<Unit> units;

	private Location location;

	private Entrenchment entrenchment;
	
	private float addedInfantryStackingLimit;

	public SetupEntrenchedRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			vM.Display( "EnableButton", "Setup \nEntrenched" );
			tooltip = "Entrench unit(s)";
		} else {
			vM.Display( "DisableButton", "Setup \nEntrenched" );
		}
		
		return canDo;
	}
	
	override public bool Test( string actor ) {
		
		canDo = base.Test( actor );
		
		// This check runs even if base.Test failed, and then its tooltip replaces the earlier one.
		if (actor != ww2t.scenario.actor) {
			tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
			canDo = false;
		}
		
		if( canDo ) {
			
			location = null;
			units = new List<Unit>();
			addedInfantryStackingLimit = 0f;
			
			// Every unit must share one location, be onboard and not already be entrenched.
			// Infantry holding any guns are refused.
			foreach( Unit unit in ww2t.selection.GetUnits( actor, actor ) ) {
				
				if( location == null ) {
					location = unit.location;
				} else if( unit.location != location) {
					tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_UNITS_LOC;
    				canDo = false;
    				break;
				}
				
				if( unit.IsOffboard() ) {
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
    				canDo = false;
    				break;
				}
				
				if( unit.isEntrenched ) {
					tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_ALREADY;
    				canDo = false;
    				break;
				}
				
				if( unit.Is( typeof( Infantry ) ) ) {
					Infantry infantry = (Infantry) unit;
					if( infantry.guns.Count > 0 ) {
						tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_GUN;
						canDo = false;
						break;
					}
				}
				
				units.Add( unit );
				
				// Each unit's stacking size is summed as a float, to be compared with the
				// entrenchment's capacity below.
				addedInfantryStackingLimit += StackingLimit.DetermineStackingLimitUnitSize( unit );
			}
		}
		
		if( canDo && units.Count == 0 ) {
			tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_UNITS;
			canDo = false;
		}
		
		if( canDo ) {
			entrenchment = null;
			// The entrenchment must already exist at the location. This rule never creates one.
			if( !location.HasEntrenchment() ) {
				tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_NO_ENTRENCHMENT;
				canDo = false;
			} else {
				entrenchment = location.GetEntrenchment();
			}
		}
		
		// Example: units adding 2.0 to an occupancy of 1.0 give 3.0. Against a capacity of 2.0
		// that is too much, so the request is refused.
		if( canDo && ( addedInfantryStackingLimit + entrenchment.GetOccupancy( actor ) ) > entrenchment.capacity ) {
			tooltip = Tooltip.TOOLTIP_DECLARE_ENTRENCH_CAPACITY;
			canDo = false;
		}
		
		return canDo;
	}
		
	public bool Command_SetupEntrenched( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			foreach( Unit unit in units ) {
				unit.Entrench();
				unit.Refresh();
			}
			
			phase.Test_UI( ww2t.guiActor );
		} else {
			Log();
		}
		
		return canDo;
	}
	
	public bool Command_AskCanSetupEntrenched( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
