/*
 * Checks whether the actor's selected units may be set up in one selected location of a setup
 * area, then moves them there and adjusts that area's concealment points. Test does the checks and
 * caches the units, location, setup area and concealment flags in fields. Command_SetupUnit reruns
 * Test and acts only on those cached fields, so Test must run right before any use of them.
 * Test_UI wraps Test to enable or disable the button.
 */
using System;
using System.Collections.Generic;

public class SetupUnitRule : AbstractPhaseRule {
	
	private List<Unit> units;

	private Location location;
	
	private SetupArea setupArea;

	private bool subtractConcealmentPoint;
	
	private bool addConcealmentPoint;

	public SetupUnitRule( Phase phase_, WW2TEvent ww2tEvent_ = null ) : base( phase_ ) {
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			vM.Display( "EnableButton", "Setup Unit" );
			tooltip = "Setup Unit in designated Location";
		} else {
			vM.Display( "DisableButton", "Setup Unit" );
		}
		
		return canDo;
	}
	
	override public bool Test( string actor ) {
		
		canDo = base.Test( actor );
		
		// The actor appears as both arguments, so only the actor's own selected units count.
		if( canDo && ww2t.selection.GetUnits( actor, actor ).Count == 0  ) {
				tooltip = Tooltip.TOOLTIP_SELECT_COUNTERS_TO_SETUP;
				canDo = false;
		}
				
		if( canDo && ww2t.selection.GetLocations( actor ).Count != 1 ) {
			tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_TO_SETUP;
    		canDo = false;
		}
		
		// Cleared first so a failed check leaves no stale area from an earlier call.
		setupArea = null;
		if( canDo ) {
			
			location = ww2t.selection.GetLocations( actor )[ 0 ];
			setupArea = ww2t.selection.GetSetupArea( actor );
			if( setupArea == null ) {
				tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_IN_SETUP_AREA;
    			canDo = false;
			}			
		}

		StackingLimit newStackingLimit;
		
		bool movingInUnitWhenSplitConcealed = false;
		
		if( canDo ) {
			
			units = new List<Unit>();
			
			foreach( Unit unit in ww2t.selection.GetUnits( actor, actor ) ) {

				// Each unit's setup condition must name this exact area, and the chosen hex must
				// lie inside it; the first unit that fails stops the loop.
				if( unit.setupCondition.setupAreaID != setupArea.id || !setupArea.hexes.Contains( location.hex ) ) {
					tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_IN_VALID_SETUP_AREA;
    				canDo = false;
    				break;
				}
				
				// Outside the setup phase, only units not yet on board may be set up.
				if( ww2t.scenarioPlayer.GetCurrentPhase() != ww2t.scenarioPlayer.setupPhase && unit.IsOnboard() ) {
					tooltip = Tooltip.TOOLTIP_SETUP_ONBOARD;
    				canDo = false;
    				break;
				}
	
				if( unit.IsConcealed() && !ww2t.terrainChart.IsConcealment( location ) ) {
					tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_MOVE;
    				canDo = false;
    				break;					
				}
				
				units.Add( unit );
				
				// Marks that at least one unit being moved is concealed but not hidden.
				if (!movingInUnitWhenSplitConcealed && unit.IsConcealed() && !unit.isHidden) {
					movingInUnitWhenSplitConcealed = true;
				}
				
			}
		}
		
		// Concealment bookkeeping applies only in the setup phase; in other phases both flags keep
		// their last values.
		if ( ww2t.scenarioPlayer.GetCurrentPhase() == ww2t.scenarioPlayer.setupPhase ) { 
			bool stayingInUnitWhenSplitConcealed = false;
			if (canDo) {
				foreach (Unit movingInUnit in units) {
					// Scans each moving unit's current location for units of the actor that stay
					// behind concealed and not hidden; moving then splits a concealed stack.
					foreach (Unit stayingInUnit in movingInUnit.location.GetUnits(actor)) {
						if ( !units.Contains(stayingInUnit) && stayingInUnit.IsConcealed() && !stayingInUnit.isHidden) {
							stayingInUnitWhenSplitConcealed = true;
							break;
						}
					}
				}
			}		
			
			addConcealmentPoint = false;
			if (canDo) {			
				// If the target already holds a concealed, non-hidden unit, the move joins a
				// concealed stack and earns a point back.
				foreach (Unit stayingInUnit in location.GetUnits(actor)) {
					if ( stayingInUnit.IsConcealed() && !stayingInUnit.isHidden) {
						addConcealmentPoint = true;
						break;
					}
				}
			}
			
			subtractConcealmentPoint = false;
			if ( canDo && movingInUnitWhenSplitConcealed && stayingInUnitWhenSplitConcealed) {
				subtractConcealmentPoint = true;
				// A split costs one point, so it is refused when the area has none left, unless
				// the same move also earns a point back.
				if (setupArea.GetConcealmentPoints(actor) == 0 && !addConcealmentPoint) {
					tooltip = Tooltip.TOOLTIP_SETUP_SPLIT_CONCEALED;
					canDo = false;
				}
			}
						
		}
		
		if( canDo ) {
    		newStackingLimit = location.GetStackingLimit( actor );
    		if( newStackingLimit.WouldBeOverstackedWhenAdded( units ) ) {
    			tooltip = Tooltip.TOOLTIP_SETUP_OVERSTACKED;
    			canDo = false;
    		}
		}
		
		return canDo;
	}
	
	public bool Command_SetupUnit( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			foreach( Unit unit in units ) {
				unit.SetLocation( location );
				
				if( unit.hasCrestStatus ) {
					unit.GiveUpCrestPosition();
				}
				
				if( unit.isEntrenched ) {
					unit.UnEntrench();
				}
				
				if( unit.isHidden ) {
					// A hidden unit returns points equal to its stacking size before it is
					// revealed, e.g. size 2 gives back 2.
					setupArea.AddHipPoints( actor, (int)StackingLimit.DetermineStackingLimitUnitSize( unit ) );
					unit.Unhide();
				}
				
				if( unit.Is( typeof( Infantry ) ) ) {
					Infantry infantry = (Infantry)unit;
					
					foreach( Weapon weapon in infantry.weapons ) {
						weapon.SetLocation( location );
						if( weapon.Is( typeof( Gun ) ) ) {
							Gun gun = (Gun)weapon;
							gun.UpdateEmplacementStatus();
						}
					}
				}
			}
			
			// When a move both splits and joins, the two cancel and the points stay unchanged.
			if( subtractConcealmentPoint && !addConcealmentPoint ) {
				setupArea.AddConcealmentPoints( actor, -1 );
				setupArea.Refresh();
			}
			
			if( addConcealmentPoint && !subtractConcealmentPoint ) {
				setupArea.AddConcealmentPoints( actor, +1 );
				setupArea.Refresh();
			}
			
			if( actor == ww2t.guiActor ) {
				ww2t.inspection.Refresh();
			}
			
			// Re-tests the phase for the GUI actor so buttons reflect the new board state.
			phase.Test_UI( ww2t.guiActor );
		} else {
			Log();
		}
		
		return canDo;
	}
		
	public bool Command_AskCanSetupUnit( string actor, string item ) {
		// Always returns true; it only reports the tooltip from the last test.
		ShowTooltip( actor, item );
		return true;
	}
}
