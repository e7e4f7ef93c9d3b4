/*
 * Assigns support weapons to one infantry unit during setup. Test reads the actor's selected
 * counters and keeps the single Infantry and the list of Weapons in fields. It requires all of
 * them to share one setup area. Command_SetupAssignSW reruns Test and moves each weapon over to
 * that infantry. The rule can be bound to an event, which changes how it treats blocking events.
 */
using System.Collections.Generic;

public class SetupAssignSWRule : AbstractPhaseRule {
	
	private List<Weapon> assignedWeapons;
	
	private Infantry infantry;
	
	private SetupArea setupArea;
	
	public SetupAssignSWRule( Phase phase_, WW2TEvent ww2tEvent_ = null ) : base( phase_ ) {
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}

	/// <summary>
	/// When bound to an event, the rule reports no blocking only while that same event is the
	/// scenario's blocking one. In every other case, including having no event at all, it reports
	/// blocking.
	/// </summary>
	override public bool IsAnyEventBlocking() {
		if( ww2tEvent != null && ww2t.scenarioPlayer.GetBlockingEvent() == ww2tEvent ) {
			return false;	
		} 
		
		return true;
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			vM.Display( "EnableButton", "Setup Assign\n Weapon" );
			tooltip = "Select one or more Weapons and Infantry to assign to";
		} else {
			vM.Display( "DisableButton", "Setup Assign\n Weapon" );
		}
		
		return canDo;
	}

	override public bool Test( string actor ) {
		
		canDo = base.Test( actor );
		
		if( canDo ) {
			
			List<PlayerCounter> selectedPlayerCounters = ww2t.selection.GetPlayerCounters( actor, actor );
			
			assignedWeapons = new List<Weapon>();
			infantry = null;
			setupArea = null;
			
			foreach( PlayerCounter pc in selectedPlayerCounters ) {
				
				if( pc.Is( typeof( Infantry ) ) ) {
					
					// Outside the setup phase, onboard infantry cannot take part. Weapons get no
					// such check here.
					if( ww2t.scenarioPlayer.GetCurrentPhase() != ww2t.scenarioPlayer.setupPhase && pc.IsOnboard() ) {
						tooltip = Tooltip.TOOLTIP_SETUP_ONBOARD;
						canDo = false;
						break;
					}
					
					// A second Infantry in the selection stops the test, so only one recipient is
					// ever stored.
					if( infantry != null ) {
						tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_ONE_INFANTRY;
						canDo = false;
						break;
					} else {
						infantry = (Infantry)pc;
						
						// The setup area is taken from whichever counter comes first, Infantry or
						// Weapon. Every later counter must match it. Example: infantry in area A
						// plus a weapon in area B is refused.
						if( setupArea == null ) {
							setupArea = infantry.setupCondition.setupArea;
						} else if( infantry.setupCondition.setupArea != setupArea ) {
							tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_SETUP_AREA;
							canDo = false;
							break;
						}
					}
				}
					
				if( pc.Is( typeof( Weapon ) ) ) {
					
					Weapon weapon = (Weapon)pc;
					
					if( setupArea == null ) {
						setupArea = weapon.setupCondition.setupArea;
					} else if( weapon.setupCondition.setupArea != setupArea ) {
						tooltip = Tooltip.TOOLTIP_SETUP_ASSIGN_SW_SETUP_AREA;
						canDo = false;
						break;
					}
					
					assignedWeapons.Add( weapon );
				}
			}
		}

		if( canDo ) {
			// Both an infantry and at least one weapon are needed. Selecting only weapons, or only
			// infantry, is refused.
			if( infantry == null || assignedWeapons.Count == 0 ) {
				tooltip = Tooltip.TOOLTIP_SETUP_SELECT_ASSIGN_SW;
				canDo = false;
			}
		}
		
		return canDo;		
	}
		
	public bool Command_SetupAssignSW( string actor ) {
		
		bool canDo = Test( actor );
		
		if( canDo ) {
			
			foreach( Weapon weapon in assignedWeapons ) {
				// Transfer comes first. The weapon is then placed at the infantry's location if it
				// differs, and guns recompute their emplacement status for that spot.
				weapon.TransferFromInfantryToInfantry( infantry );
				
				if( weapon.location != infantry.location ) {
					weapon.SetLocation( infantry.location );
				}
				
				if( weapon.Is( typeof( Gun ) ) ) {
					Gun gun = (Gun)weapon;
					gun.UpdateEmplacementStatus();
				}
			}
			
			phase.Test_UI( ww2t.guiActor );
		} else {
			Log();
		}
		
		return canDo;
	}
	
	public bool Command_AskCanSetupAssignSW( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
