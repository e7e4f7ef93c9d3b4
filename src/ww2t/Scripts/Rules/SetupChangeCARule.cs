/*
 * Lets the owner of a selected, possessed gun re-declare its covered arc during setup. Test stores
 * the first gun found in the selection. Command_SetupChangeCA drops any acquired-target counter
 * and queues a blocking covered-arc event that does the actual turning.
 */
using System.Collections.Generic;

public class SetupChangeCARule : AbstractPhaseRule {

	private Gun gun;

	public SetupChangeCARule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			vM.Display( "EnableButton", "Change Gun\nCovered Arc" );
			tooltip = "Change Covered Arc";
		} else {
			vM.Display( "DisableButton", "Change Gun\nCovered Arc" );
		}
		
		return canDo;
	}
	
	override public bool Test( string actor ) {
		
		canDo = base.Test( actor );

		gun = null;
		
		if( canDo ) {
			
			// Only the first selected gun is used. Any others are ignored.
			foreach( Gun aGun in ww2t.selection.GetGuns( actor, actor ) ) {
				if( gun == null ) {
					gun = aGun;
					break;
				}
			}
		}
		
		// This runs even when base.Test failed, because gun then stays null. The select-a-gun
		// tooltip replaces the earlier reason in that case.
		if( gun == null ) {
			tooltip = Tooltip.TOOLTIP_CA_CHANGE_SELECT;
			canDo = false;			
		}
		
		if( canDo && !gun.isPossessed ) {
			tooltip = Tooltip.TOOLTIP_WEAPON_UNPOSSESSED;
			canDo = false;
		}
					
		return canDo;
	}
	
	public bool Command_SetupChangeCA( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			
			// An existing acquisition is removed as a counter from the scenario and reported as
			// lost before the arc changes.
			if( gun.HasAcquired() ) {
				ww2t.scenario.RemoveCounter( gun.GetAcquired() );
				gun.Report( ReportEvent.TARGET_ACQUIRED_LOST_ID );
			}
			
			// The event starts with an empty target dictionary and the Turn case. It is added
			// through QueueEventFirst, and the actor is passed as both of its side arguments.
			ww2t.scenario.QueueEventFirst( new WW2TSetCoveredArcEvent( WW2TEvent.BLOCKING, actor, actor, gun, new Dictionary<Location, FireAttackTargetLocation>(), SetCAEventCase.Turn ) );
			phase.Test_UI( ww2t.guiActor );
		} else {
			Log();
		}
		
		return canDo;
	}

	
	public bool Command_AskCanSetupChangeCA( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
