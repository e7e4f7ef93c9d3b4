/*
 * Resolves a self-rally attempt by one broken unit. Test checks the rules, works out the die-roll
 * modifier and stores the unit, the modifier and a field-promotion flag in fields.
 * Command_SelfRally reruns Test, then reads those fields to roll, apply the result and record the
 * attempt in the scenario. Test_UI uses the same Test to enable the button and build its tooltip.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class SelfRallyRule : AbstractPhaseRule {
		
	private Unit unitToSelfRally;
	
	private bool isFieldPromotion;
	
	private int selfRallyDRM;
	
	public SelfRallyRule( Phase phase_ ) : base( phase_ ) {
		priority = 170;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			vM.Display( "EnableButton", "Self Rally" );
			tooltip = "Self Rally selected Unit with DRM " + selfRallyDRM;
		} else {
			vM.Display( "DisableButton", "Self Rally" );
		}
		
		return canDo;
	}

	override public bool Test( string actor ) {
		
		canDo = base.Test( actor );

		// Both values are reset on every call, so the command always acts on the result of its own
		// fresh Test run and never on an earlier one.
		unitToSelfRally = null;
		selfRallyDRM = 1;
		
		// Exactly one of the actor's own units must be selected, so the loop below runs once and
		// leaves unitToSelfRally set.
		if( canDo && ww2t.selection.GetUnits( actor, actor ).Count != 1  ) {
			tooltip = Tooltip.TOOLTIP_SELF_RALLY_SELECT_ONE;
			canDo = false;
		}
		
		if( canDo ) {
			
			foreach( Unit unit in ww2t.selection.GetUnits( actor, actor ) ) {
				unitToSelfRally = unit;
				
				// The modifier starts at 1. Desperation morale adds 4 and Building or Wood terrain
				// later subtracts 1, so a desperate unit in a building ends at 1 + 4 - 1 = 4.
				if( unitToSelfRally.isDesperationMorale ) {
					selfRallyDRM += 4;
				}
				
				if( !unitToSelfRally.isBroken ) {
					tooltip = Tooltip.TOOLTIP_SELF_RALLY_NOT_BROKEN;
					canDo = false;
				}
			}
			
			// Check for a leader in good order in same location
    		if( canDo && unitToSelfRally != null ) {
	    		// Another good-order Leader of the same owner in the unit's location blocks a
	    		// non-leader from self rallying. A Leader rallying itself is never blocked by this
	    		// check.
	    		List<PlayerCounter> playerCounters = unitToSelfRally.hex.GetPlayerCounters( unitToSelfRally.locationID, unitToSelfRally.owner );
				foreach( PlayerCounter pc in playerCounters ) {
					if( pc != unitToSelfRally && pc.Is( typeof( Leader ) ) ) {
						
						Leader l = (Leader)pc;
						
						if( !unitToSelfRally.Is( typeof( Leader ) ) && l.IsInGoodOrder() ) {
							 
							 tooltip = Tooltip.TOOLTIP_SELF_RALLY_LEADER_PRESENT;
							 canDo = false;
							 break;
						 }
					}
				}
    		}
			
			 isFieldPromotion = false;
   			// A unit without canSelfRally may still try, but only as a field promotion. That needs
   			// the actor to be the attacker and no field-promotion MMC already recorded in the
   			// scenario.
   			if( canDo && !unitToSelfRally.canSelfRally ) {
   				if( ww2t.scenario.attackerFieldPromotionMMC != Counter.NONE ) {
					tooltip = Tooltip.TOOLTIP_SELF_RALLY_ALREADY_FIELD_PROMOTION;
					canDo = false;
				} else if( actor != ww2t.scenario.attacker ) {
					tooltip = Tooltip.TOOLTIP_SELF_RALLY_FIELD_PROMOTION_ATTACKER;
					canDo = false;
				} else {
					isFieldPromotion = true;
				}
			}

			if( canDo ) {
				// Each unit id may attempt a rally only once. The id is added to this list after
				// every resolved attempt.
				if( ww2t.scenario.infantriesAttemptedRally.Contains( unitToSelfRally.id ) ) {
					tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONCE;
					canDo = false;
				} else 	if( unitToSelfRally.location.terrain.Is( typeof( Building ) ) || unitToSelfRally.location.terrain.Is( typeof( Wood ) ) ) {
					selfRallyDRM--;
				}
			}
			
		}

		return canDo;
	}
		
	public bool Command_SelfRally( string actor ) {
		
		bool canDo = Test( actor );

		if( canDo ) {

			ViewEvent ve = new ViewEvent();
			ve.AddLocation( unitToSelfRally.location );
			ve.AddLine();
			ve.AddValue( "Self Rally", Color.black );
			ve.AddValue( ww2t.scenario.GetNationalityBySide( actor ), Color.blue );

			int crs = 0;
			int successes = 0;
			int failures = 0;

			ve.AddLine();
			DiceRoll diceRoll = ww2t.dice.Roll( 2, 1, 6 );
			int sum = diceRoll.sum;

			// Example: a roll of 7 with modifier 4 gives 11, shown as "DR 7 +4 DRM = 11". The
			// rally succeeds only if 11 is at most brokenMorale.
			int adjustedSum = sum + selfRallyDRM;

			ve.AddValue( unitToSelfRally.GetType().ToString() + " #" + unitToSelfRally.id + "  Morale " + unitToSelfRally.brokenMorale + " DR " + sum + ( selfRallyDRM < 0 ? " -" : " +" ) + Mathf.Abs( selfRallyDRM ) + " DRM = " , Color.black );
			ve.AddValue( adjustedSum.ToString(), Color.black );
			ve.AddLine();

			// A raw 12 is checked before the morale comparison, so it always causes casualty
			// reduction whatever the modifier. The returned unit replaces the reference and may be
			// null, which is why the bookkeeping below checks for null.
			if( sum == 12 ) {
				unitToSelfRally = unitToSelfRally.CasualtyReduction( false );
				crs++;
			} else if( adjustedSum <= unitToSelfRally.brokenMorale ) {
				
				if( isFieldPromotion ) {
					WW2TFieldPromotionEvent.Probe( ww2t, sum, unitToSelfRally );
				}
				
				unitToSelfRally.Rally();
				successes++;
			} else {
				failures++;
			}

			ve.AddValue( "Self Rallied " + successes + " Failed " + failures + " CR " + crs, Color.red );
			vM.Display( "ShowEvent", ve );

		    if( unitToSelfRally != null ) {
    			ww2t.scenario.infantriesAttemptedRally.Add( unitToSelfRally.id );
	    		// Recording the MMC's id makes later Tests refuse any further field promotion.
	    		if( isFieldPromotion && unitToSelfRally.Is( typeof( MMC ) ) ) {
					ww2t.scenario.attackerFieldPromotionMMC = unitToSelfRally.id;
				}
			}

			phase.Test_UI( ww2t.guiActor );
		} else {
			Log();
		}
		
		return canDo;
	}
	
	public bool Command_AskCanSelfRally( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
