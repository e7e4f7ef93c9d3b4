/*
 * Places selected units in crest status along one hexside of their gully location during setup.
 * Test checks the units and the single selected hexside, and keeps the units, their location and
 * the hexside in fields. Command_SetupCrest reruns Test and applies crest status to each stored
 * unit.
 */
using System.Collections.Generic;

public class SetupCrestRule : AbstractPhaseRule {
	
	private List<Unit> units;
	
	private Location location;
	
	private HexSide hexSide;
	
	public SetupCrestRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			vM.Display( "EnableButton", "Setup in\nCrest position" );
			tooltip = "Setup Unit(s) in Crest position";
		} else {
			vM.Display( "DisableButton", "Setup in\nCrest position" );
		}
		
		return canDo;
	}
	
	override public bool Test( string actor ) {
		
		canDo = base.Test( actor );

		if( canDo ) {
			
			units = new List<Unit>();
			location = null;
			
			foreach( Unit unit in ww2t.selection.GetUnits( actor, actor ) ) {

				// Each unit must be offboard unless this is the setup phase. It must also stand in
				// Gully terrain and not already have crest status.
				if( ww2t.scenarioPlayer.GetCurrentPhase() != ww2t.scenarioPlayer.setupPhase && unit.IsOnboard() ) {
					tooltip = Tooltip.TOOLTIP_SETUP_ONBOARD;
    				canDo = false;
    				break;
				}
				
				if( !unit.location.terrain.Is( typeof( Gully ) ) ) {
    				tooltip = Tooltip.TOOLTIP_SETUP_CREST_DEPRESSION;
    				canDo = false;
    				break;				
				}
				
				if( unit.hasCrestStatus ) {
    				tooltip = Tooltip.TOOLTIP_CREST_ALREADY;
    				canDo = false;
    				break;
				}
				
				// The first unit fixes the location. Any unit elsewhere refuses the whole
				// selection.
				if( location == null ) {
					location = unit.location;
				} else if( unit.location != location ) {
					tooltip = Tooltip.TOOLTIP_CREST_SAME_LOC;
    				canDo = false;
    				break;
				}
				
				units.Add( unit );
			}
		}
		
		// Location is still null only when no units were selected, so this tooltip is what the
		// player sees for an empty selection.
		if( canDo && location == null ) {
 			tooltip = Tooltip.TOOLTIP_CREST_LOC;
    		canDo = false;
		}
		
		// Bridge hexes are refused even when the location terrain is Gully.
		if( canDo && location.hex.IsBridge() ) {
 			tooltip = Tooltip.TOOLTIP_CREST_BRIDGE;
    		canDo = false;
		}
		
		if( canDo ) {
			hexSide = null;
			// Exactly one hexside may be selected. A second one fails at once, before its other
			// checks. The hexside must belong to the units' hex and must not itself be Gully
			// terrain.
			foreach( HexSide aHexSide in ww2t.selection.GetHexSides( actor ) ) {
				if( hexSide == null ) {
					hexSide = aHexSide;
				} else {
					tooltip = Tooltip.TOOLTIP_CREST_HEX_SIDE;
    				canDo = false;
    				break;
				}
				
				if( aHexSide.hex != location.hex ) {
					tooltip = Tooltip.TOOLTIP_CREST_HEX_SIDE_LOC;
    				canDo = false;
    				break;
				}
				
				if( aHexSide.terrain.Is( typeof( Gully ) ) ) {
					tooltip = Tooltip.TOOLTIP_CREST_HEX_SIDE_GULLY;
					canDo = false;
					break;
				}
			}
		}
		
		if( canDo && hexSide == null ) {
 			tooltip = Tooltip.TOOLTIP_CREST_HEX_SIDE_LOC;
    		canDo = false;
		}
		
		if( canDo && units.Count == 0 ) {
 			tooltip = Tooltip.TOOLTIP_CREST_UNITS;
    		canDo = false;
		}
					
		return canDo;
	}
		
	public bool Command_SetupCrest( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			// For each unit the crest move is declared on the chosen hexside, the unit then goes
			// into crest position, and finally its view is refreshed.
			foreach( Unit unit in units ) {
				unit.DeclareCrestMove( hexSide );
				unit.GoIntoCrestPosition();
				unit.Refresh();
			}

			phase.Test_UI( ww2t.guiActor );
		} else {
			Log();
		}
		
		return canDo;
	}
	
	public bool Command_AskCanSetupCrest( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
