/*
 * Validates and carries out assigning an SMC to an MMC of the same side in a Close Combat
 * Location. The three-argument Test parses both counter IDs, then checks owner, Location, the
 * event's Location, concealment and lock state. It keeps the attack and both counters in fields.
 * Command_AssignSMCToCCMMC runs Test right before handing those fields to the attack; a refused
 * command only logs.
 */
using System;

public class AssignSMCToCCMMCRule : AbstractPhaseRule {

	/// <summary>
	/// Set by the three-argument Test and read by the command, so they hold current values only
	/// when Test has just run.
	/// </summary>
	private CloseCombatAttack ccA;

	private SMC smc;

	private MMC mmc;

	public AssignSMCToCCMMCRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 100;
		ww2tEvent = ww2tEvent_;
	}

	override public void IsInitialized() {
		base.IsInitialized();
	}

	/// <summary>
	/// The UI has no counter IDs here, so only the base test for the actor decides whether the
	/// action is offered.
	/// </summary>
	override public bool Test_UI( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {
			tooltip = "Assign SMC to MMC for Close Combat";
		}

		return canDo;
	}

	public bool Test( string actor, string smcID_, string mmcID_ ) {

		canDo = base.Test( actor );

		if( canDo ) {

			// A non-numeric ID or a counter of another type throws; smc is then nulled so the null
			// check below rejects the input even if mmc keeps an earlier value.
			try {
				smc = (SMC)ww2t.scenario.GetCounterByID( int.Parse( smcID_ ) );
				mmc = (MMC)ww2t.scenario.GetCounterByID( int.Parse( mmcID_ ) );
			} catch( Exception e ) {
				smc = null;
				Game.DefNull( e );
			}

			if( smc == null || mmc == null ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_UNIT_IDS;
				canDo = false;
			} else if( smc.owner != actor || mmc.owner != actor ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_YOUR_UNITS;
				canDo = false;
			} else if( !ww2t.scenario.IsCloseCombatAttackLocation( smc.location ) ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
				canDo = false;
			} else if( smc.location.id != ((WW2TAssignCCSMCEvent)ww2tEvent).locationID ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
				canDo = false;
			} else if( mmc.location != smc.location ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_UNIT_NOT_PART_OF_CC;
				canDo = false;
			} else if( smc.IsConcealed() != mmc.IsConcealed() ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ASSIGN_CONCEALED;
				canDo = false;
			}
		}

		if( canDo ) {

			ccA = ww2t.scenario.GetCloseCombatAttack( smc.location );

			if( ccA.isResolved ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
				canDo = false;
			} else if( (actor == ww2t.scenario.attacker && ccA.attackerSMCLocked) || (actor == ww2t.scenario.defender && ccA.defenderSMCLocked) ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_SMC_ALREADY_LOCKED;
				canDo = false;
			}
		}

		return canDo;
	}

	public bool Command_AssignSMCToCCMMC( string actor, string smcID_, string mmcID_ ) {

		bool canDo = Test( actor, smcID_, mmcID_ );

		if( canDo ) {

			ccA.AssignSMCToMMC( smc, mmc );

			vM.Display( "RefreshCCView", ccA.location );
			vM.Log( "Assigned SMC to MMC for Close Combat" );
			phase.Test_UI( ww2t.guiActor );

		} else {
			Log();
		}

		return canDo;
	}
}
