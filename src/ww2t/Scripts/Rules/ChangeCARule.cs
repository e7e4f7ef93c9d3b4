/*
 * Tests and carries out turning the Covered Arc of the actor's one selected Gun. Test keeps the
 * Gun in a field that Command_ChangeCA uses after re-running Test. The command drops the Gun's
 * acquisition, marks the change so it can happen only once, and queues a blocking covered-arc
 * event at the front.
 */
using System.Collections.Generic;

// Fire phases: a Gun that has not fired yet turns its Covered Arc instead of firing
public class ChangeCARule : AbstractPhaseRule {

	private Gun gun;

	public ChangeCARule( Phase phase_ ) : base( phase_ ) {
		priority = 160;
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			vM.Display( "EnableButton", "Change\nCovered Arc" );
			tooltip = "Change Covered Arc of the selected Gun, it cannot fire anymore this phase";
		} else {
			vM.Display( "DisableButton", "Change\nCovered Arc" );
		}
		
		return canDo;
	}
	
	override public bool Test( string actor ) {
		
		canDo = base.Test( actor );

		// Reset on every test, so a Gun from an earlier selection is never reused.
		gun = null;
		
		if( canDo && ww2t.selection.GetGuns( actor, actor ).Count == 1 ) {
			gun = ww2t.selection.GetGuns( actor, actor )[0];
		}
		
		if( canDo && gun == null ) {
			tooltip = Tooltip.TOOLTIP_CA_CHANGE_SELECT;
			canDo = false;			
		}
		
		if( canDo && !gun.isPossessed ) {
			tooltip = Tooltip.TOOLTIP_WEAPON_UNPOSSESSED;
			canDo = false;
		}

		if( canDo && gun.hasChangedCA ) {
			tooltip = Tooltip.TOOLTIP_GUN_HAS_CHANGED_CA;
			canDo = false;
		}

		if( canDo ) {
			// Intensive fire always counts; Defensive Fire also counts first and final fire, any
			// other phase prep fire.
			bool hasFired = gun.hasIntensiveFired;
			if( ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE ) {
				hasFired = hasFired || gun.hasFirstFired || gun.hasFinalFired;
			} else {
				hasFired = hasFired || gun.hasPrepFired;
			}
			if( hasFired ) {
				tooltip = Tooltip.TOOLTIP_CA_CHANGE_FIRED;
				canDo = false;
			}
		}
					
		return canDo;
	}
	
	public bool Command_ChangeCA( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			
			gun.RemoveAcquisition();
			gun.hasChangedCA = true;
			gun.Refresh();
			
			// Queued with no target Locations and the Turn case.
			ww2t.scenario.QueueEventFirst( new WW2TSetCoveredArcEvent( WW2TEvent.BLOCKING, actor, actor, gun, new Dictionary<Location, FireAttackTargetLocation>(), SetCAEventCase.Turn ) );
			phase.Test_UI( ww2t.guiActor );
		} else {
			Log();
		}
		
		return canDo;
	}

	
	public bool Command_AskCanChangeCA( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
