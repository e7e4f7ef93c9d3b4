/*
 * Validates and carries out moving a unit of a Close Combat into a numbered group row. Test
 * requires exactly one selected Close Combat Location (the event's, when it names one). The attack
 * must be neither resolved nor submitted by the actor's side, and both sides' SMC must be locked.
 * Only then are the row index and unit ID parsed. The attack, row and unit stay in fields for
 * Command_AssignUnitToCCGroup, which re-runs Test first.
 */
using System;

public class AssignUnitToCCGroupRule : AbstractPhaseRule {

	private CloseCombatAttack ccA;

	private int rowIx;

	private Unit unit;

	public AssignUnitToCCGroupRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 100;
		ww2tEvent = ww2tEvent_;
	}

	override public void IsInitialized() {
		base.IsInitialized();
	}

	override public bool Test_UI( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {
			tooltip = "Assign Unit to Close Combat group";
		}

		return canDo;
	}

	public bool Test( string actor, string rowIx_, string unitID_ ) {

		canDo = base.Test( actor );

		Location location = null;

		if( canDo ) {

			if( ww2t.selection.GetLocations( actor ).Count != 1 ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
				canDo = false;
			} else {

				location = ww2t.selection.GetLocations( actor )[ 0 ];

				if( !ww2t.scenario.IsCloseCombatAttackLocation( location ) ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
					canDo = false;
				}

				// With NO_LOCATION_SET any Close Combat Location passes; otherwise the selected
				// Location must be the event's.
				if( canDo && ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET && location.id != ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
					canDo = false;
				}
			}
		}

		if( canDo ) {

			ccA = ww2t.scenario.GetCloseCombatAttack( location );

			if( ccA.isResolved ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
				canDo = false;
			} else if( actor == ww2t.scenario.attacker && ccA.isSubmittedByAttacker ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			} else if( actor == ww2t.scenario.defender && ccA.isSubmittedByDefender ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			} else if( !ccA.attackerSMCLocked || !ccA.defenderSMCLocked ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_CANT_CHANCE_BEFORE_SMC_LOCKED;
				canDo = false;
			}
		}

		if( canDo ) {

			try {
				// If parsing throws, unit becomes null and fails below; a stale rowIx from an
				// earlier call then does not matter.
				rowIx = int.Parse( rowIx_ );
				unit = (Unit)ww2t.scenario.GetCounterByID( int.Parse( unitID_ ) );
			} catch( Exception e ) {
				unit = null;
				Game.DefNull( e );
			}

			if( unit == null || rowIx < 0 ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_ROW_UNIT;
				canDo = false;
			} else if( !ccA.attackerUnits.Contains( unit ) && !ccA.defenderUnits.Contains( unit ) ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC;
				canDo = false;
			} else if( rowIx > ccA.GetGroups( actor, unit.owner ).Count ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS;
				canDo = false;
			}
		}

		return canDo;
	}

	public bool Command_AssignUnitToCCGroup( string actor, string rowIx_, string unitID_ ) {

		bool canDo = Test( actor, rowIx_, unitID_ );

		if( canDo ) {

			ccA.AssignUnitToGroup( actor, rowIx, unit );

			vM.Display( "RefreshCCView", ccA.location );
			vM.Log( "Assigned Unit to Close Combat group" );
			phase.Test_UI( ww2t.guiActor );

		} else {
			Log();
		}

		return canDo;
	}
}
