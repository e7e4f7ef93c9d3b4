/*
 * Tests and records a withdrawal of selected units from Melee to an adjacent Location. Unlike the
 * Ambush case, units are only flagged with their destination here and stay in the attack, whose
 * odds are then recalculated. Test checks the selection unit by unit, then the attack at the first
 * unit's Location, the destination's adjacency and enemies, and SMC pairings. It keeps attack,
 * units and destination in fields for Command_WithdrawFromMelee, which re-runs Test first.
 */
using System.Collections.Generic;

public class WithdrawFromMeleeRule : AbstractPhaseRule {

	private CloseCombatAttack ccA;

	private List<Unit> units;

	private Location location;

	public WithdrawFromMeleeRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 100;
		ww2tEvent = ww2tEvent_;
	}

	override public void IsInitialized() {
		base.IsInitialized();
	}

	override public bool Test_UI( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {
			vM.Display( "EnableButton", "Withdraw\nfrom Melee" );
			tooltip = "Withdraw selected Units from Melee after all attacks have been resolved";
		} else {
			vM.Display( "DisableButton", "Withdraw\nfrom Melee" );
		}

		return canDo;
	}

	/** Units of actor in one Melee Location, and the ADJACENT Location to withdraw to */
	override public bool Test( string actor ) {

		canDo = base.Test( actor );

		if( canDo ) {
			units = ww2t.selection.GetUnits( actor, actor );
			if( units.Count == 0 || ww2t.selection.GetLocations( actor ).Count != 1 ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SELECTION;
				canDo = false;
			}
		}

		if( canDo ) {
			location = ww2t.selection.GetLocations( actor )[ 0 ];
			foreach( Unit u in units ) {
				// All units must share one Location; the first unit always passes this check.
				if( u.location != units[ 0 ].location ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ONE_LOCATION;
					canDo = false;
				} else if( !u.isInMelee || !ww2t.scenario.IsCloseCombatAttackLocation( u.location ) ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_NOT_IN_MELEE;
					canDo = false;
				} else if( u.isWithdrawingFromMelee ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ALREADY;
					canDo = false;
				}
				// Stops at the first failing unit, so its tooltip is the one shown.
				if( !canDo ) {
					break;
				}
			}
		}

		if( canDo ) {

			ccA = ww2t.scenario.GetCloseCombatAttack( units[ 0 ].location );

			// The cast assumes a WW2TDeclareCCAttacksEvent; with NO_LOCATION_SET any Melee
			// Location passes.
			if( ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET && ccA.location.id != ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
				canDo = false;
			} else if( ccA.isResolved ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
				canDo = false;
			} else if( (actor == ww2t.scenario.attacker && ccA.isSubmittedByAttacker) || (actor == ww2t.scenario.defender && ccA.isSubmittedByDefender) ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			} else if( !ccA.location.IsADJACENT( location ) ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT;
				canDo = false;
			}
		}

		if( canDo ) {
			foreach( Unit enemy in location.GetUnits( ww2t.scenario.GetOtherSide( actor ) ) ) {
				if( enemy.IsKnownEnemy() ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ENEMY;
					canDo = false;
					break;
				}
			}
		}

		if( canDo ) {
			foreach( KeyValuePair<SMC, MMC> kV in ccA.smcToMMC ) {
				// An assigned SMC and its MMC go together or not at all: selecting only one of the
				// pair fails.
				if( kV.Value != null && units.Contains( kV.Key ) != units.Contains( kV.Value ) ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SMC_ASSIGNED;
					canDo = false;
					break;
				}
			}
		}

		return canDo;
	}

	public bool Command_WithdrawFromMelee( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {

			foreach( Unit u in units ) {
				u.isWithdrawingFromMelee = true;
				u.withdrawToLocation = location.id;
				u.Refresh();
			}

			// Recalculated after the withdrawal flags change, before the view is refreshed.
			ccA.CalculateOdds();
			vM.Display( "RefreshCCView", ccA.location );
			vM.Log( "Units withdraw from Melee to Loc #" + location.id + " after all attacks have been resolved" );
			phase.Test_UI( ww2t.guiActor );

		} else {
			Log();
		}

		return canDo;
	}

	public bool Command_AskCanWithdrawFromMelee( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
