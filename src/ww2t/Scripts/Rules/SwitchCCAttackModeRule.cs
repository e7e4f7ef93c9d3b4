/*
 * Toggles whether one row of the actor's own groups takes part in a pending close combat. The
 * two-argument Test checks the selected close-combat location, the attack's state and the row
 * index, and stores the attack and row in fields. Command_SwitchCCAttackMode reruns that Test,
 * flips the row's isAttacking flag, recalculates the odds and refreshes the close combat view.
 */
using System;

public class SwitchCCAttackModeRule : AbstractPhaseRule {

	private CloseCombatAttack ccA;	

	private int rowIx;
	
	public SwitchCCAttackModeRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 100;
		ww2tEvent = ww2tEvent_;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			tooltip = "Switch Attack Mode";
		}
		
		return canDo;
	}
	
	public bool Test( string actor, string rowIx_ ) { 
		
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
			
				// When the declare event already has a location set, only that location may be
				// switched. A location id of NO_LOCATION_SET allows any valid close-combat
				// location.
				if( canDo && ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET && location.id != ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
					canDo = false;
				}
			}
		}
		
		if( canDo ) {
			
			ccA = ww2t.scenario.GetCloseCombatAttack( location );
			
			// A resolved attack, or one this side has already submitted, can no longer be changed.
			if( ccA.isResolved ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
				canDo = false;
			} else if( actor == ww2t.scenario.attacker && ccA.isSubmittedByAttacker ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			} else if( actor == ww2t.scenario.defender && ccA.isSubmittedByDefender ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			}
		}
		
		if( canDo ) {
			
			rowIx = -1;
			try {
				// A row text that cannot be parsed is caught and reported as an invalid row. A
				// parsed index must be less than the count of that side's own groups.
				rowIx = int.Parse( rowIx_ );
				bool found = true;
				if( actor == ww2t.scenario.attacker ) {
					if( rowIx >= ccA.attackerGroupsOfAttacker.Count ) {
						found = false;
					}
				} else if( actor == ww2t.scenario.defender ) {
					if( rowIx >= ccA.defenderGroupsOfDefender.Count ) {
						found = false;
					}
				}
				
				if( !found ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS;
					canDo = false;						
				}
			} catch( Exception e ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_ROW_UNIT;
				canDo = false;
				Game.DefNull( e );
			}
		}
		
		if( canDo ) {
			if( actor == ww2t.scenario.attacker ) {
				// A row whose close-combat column is 0 may be switched off but never on. Example:
				// column 0 with isAttacking true passes and becomes false, and a second attempt is
				// then refused.
				if( ccA.attackerCCTColumns[ rowIx ] == 0 && !ccA.attackerGroupsOfAttacker[ rowIx ].isAttacking ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_CANT_ATTACK_WITH_NO_FP;
					canDo = false;	
				}
				
			} else if( actor == ww2t.scenario.defender ) {
				if( ccA.defenderCCTColumns[ rowIx ] == 0 && !ccA.defenderGroupsOfDefender[ rowIx ].isAttacking ) {
					tooltip = Tooltip.TOOLTIP_CLOSE_CANT_ATTACK_WITH_NO_FP;
					canDo = false;	
				}
			}
		}
		
		return canDo;
	}
	
	public bool Command_SwitchCCAttackMode( string actor, string rowIx_ ) {
		
		bool canDo = Test( actor, rowIx_ );
		
		if( canDo ) {
		
			if( actor == ww2t.scenario.attacker ) {
				// Only the acting side's own row is flipped. The odds must be recalculated
				// afterwards, because they depend on which groups are attacking.
				ccA.attackerGroupsOfAttacker[ rowIx ].isAttacking = !ccA.attackerGroupsOfAttacker[ rowIx ].isAttacking;
			} else if( actor == ww2t.scenario.defender ) {
				ccA.defenderGroupsOfDefender[ rowIx ].isAttacking = !ccA.defenderGroupsOfDefender[ rowIx ].isAttacking;
			}
			
			ccA.CalculateOdds();
			vM.Display( "RefreshCCView", ccA.location );
			vM.Log( "Switched Close Combat Attack Mode" );
			phase.Test_UI( ww2t.guiActor );

		} else {
			Log();
		}
		
		return canDo;
	}
	
}
