/*
 * Tests and carries out the immediate withdrawal of selected units from an Ambush Close Combat
 * into one adjacent Location. Test fills the attack, unit and destination fields, which
 * Command_WithdrawFromAmbush uses after re-running it. Each unit is taken out of the attack and
 * routed there, and an attack left with one side empty is removed. The command then hands on to
 * the next withdrawal event, or to SMC assignment and declaring attacks.
 */
using System.Collections.Generic;

public class WithdrawFromAmbushRule : AbstractPhaseRule {

	private CloseCombatAttack ccA;

	private List<Unit> units;

	private Location location;

	public WithdrawFromAmbushRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 100;
		ww2tEvent = ww2tEvent_;
	}

	override public void IsInitialized() {
		base.IsInitialized();
	}

	override public bool Test_UI( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {
			vM.Display( "EnableButton", "Withdraw\nfrom Ambush" );
			tooltip = "Withdraw selected Units immediately";
		} else {
			vM.Display( "DisableButton", "Withdraw\nfrom Ambush" );
		}

		return canDo;
	}

	/** Units of actor in the ambush Location, and the ADJACENT Location to withdraw to */
	override public bool Test( string actor ) {

		canDo = base.Test( actor );

		if( canDo ) {
			ccA = ww2t.scenario.GetCloseCombatAttack( ww2t.map.GetLocationByID( ((WW2TWithdrawFromAmbushEvent)ww2tEvent).locationID ) );
			units = ww2t.selection.GetUnits( actor, actor );
			// Only the side holding Ambush status may withdraw.
			if( ccA.sideWithAmbushStatus != actor ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_AMBUSH;
				canDo = false;
			} else if( units.Count == 0 || ww2t.selection.GetLocations( actor ).Count != 1 ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_SELECTION;
				canDo = false;
			}
		}

		if( canDo ) {
			// The one selected Location is the destination, not the Close Combat Location the
			// units stand in.
			location = ww2t.selection.GetLocations( actor )[ 0 ];
			foreach( Unit u in units ) {
				if( u.location != ccA.location ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC;
					canDo = false;
					break;
				} else if( u.isPinned ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_PINNED;
					canDo = false;
					break;
				}
			}
		}

		if( canDo && !ccA.location.IsADJACENT( location ) ) {
			tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ADJACENT;
			canDo = false;
		}

		if( canDo ) {
			// Any other-side unit in the destination for which IsKnownEnemy is true blocks the
			// withdrawal.
			foreach( Unit enemy in location.GetUnits( ww2t.scenario.GetOtherSide( actor ) ) ) {
				if( enemy.IsKnownEnemy() ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ENEMY;
					canDo = false;
					break;
				}
			}
		}

		return canDo;
	}

	public bool Command_WithdrawFromAmbush( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {

			// Loops over a copy, so the iteration does not depend on RemoveUnit or Rout leaving
			// the list unchanged.
			foreach( Unit u in units.ToArray() ) {
				ccA.RemoveUnit( u );
				u.Rout( 0f, location );
			}

			// no Units of one side left: no Close Combat in this Location
			if( ccA.attackerUnits.Count == 0 || ccA.defenderUnits.Count == 0 ) {
				ww2t.scenario.RemoveCloseCombatAttack( ccA );
			}
			ccA.withdrawFromAmbushDeclared = true;
			vM.Log( "Units withdrew from Ambush to Loc #" + location.id );

			ww2tEvent.Free();
			if( !CloseCombatPhase.TriggerNextWithdrawFromAmbushEvent( ww2t ) ) {
				CloseCombatPhase.TriggerAssignCCSMCEvents( ww2t );
				CloseCombatPhase.TriggerNextDeclareCCAttacksEvent( ww2t );
			}
			phase.Test_UI( ww2t.guiActor );

		} else {
			Log();
		}

		return canDo;
	}

	public bool Command_AskCanWithdrawFromAmbush( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
