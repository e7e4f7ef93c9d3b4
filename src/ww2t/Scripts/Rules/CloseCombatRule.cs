/// <summary>
/// Tests and carries out submitting the actor's Close Combat attacks in the one selected Location.
/// The attacker's submission frees the current declare event and queues a blocking one for the same
/// Location. The defender's submission resolves the attack and triggers the next declare event.
/// Test keeps the attack in the public field ccA for the command, which re-runs Test first.
/// </summary>
public class CloseCombatRule : AbstractPhaseRule {

	// Close Combat Table: odds of attacking FP to defending FP (column 0: no FP to attack with), and the kill number of each column
	public static string[] ODDS_NAMES = new string[] { "-", "1:6", "1:4", "1:3", "1:2", "1:1", "3:2", "2:1", "3:1", "4:1", "6:1", "8:1" };
	/// <summary>
	/// The three tables are aligned by column index: column 5 is 1:1, ratio 1, kill number 6;
	/// column 7 is 2:1, ratio 2, kill number 8.
	/// </summary>
	public static float[] ODDS_RATIOS = new float[] { 0f, 0f, 1f / 4f, 1f / 3f, 1f / 2f, 1f, 3f / 2f, 2f, 3f, 4f, 6f, 8f };
	public static int[] KILL_NUMBERS = new int[] { 0, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

	public CloseCombatAttack ccA;

	public CloseCombatRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 100;
		ww2tEvent = ww2tEvent_;
	}

	override public void IsInitialized() {
		base.IsInitialized();
	}

	override public bool Test_UI( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {
			vM.Display( "EnableButton", "Commit\nClose Combat" );
			tooltip = "Commit your Close Combat attacks in the selected Location";
		} else {
			vM.Display( "DisableButton", "Commit\nClose Combat" );
		}

		return canDo;
	}

	override public bool Test( string actor ) {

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

				// With NO_LOCATION_SET any Close Combat Location passes; otherwise only the
				// event's Location does.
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
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_LOCK_SMC_FIRST;
				canDo = false;
			} else if( actor == ww2t.scenario.defender && !ccA.isSubmittedByAttacker ) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WAIT_FOR_ATTACKER;
				canDo = false;
			}
		}

		return canDo;
	}

	/** The attacker submits first, then the defender declares his attacks in that Location; when both have submitted the CC is resolved */
	public bool Command_CloseCombat( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {

			if( actor == ww2t.scenario.attacker ) {
				ccA.isSubmittedByAttacker = true;
				vM.Log( "Close Combat attack submitted" );
				ww2tEvent.Free();
				// The new event carries this Location's ID, which Test compares with the selected
				// Location.
				ww2t.scenario.QueueEvent( new WW2TDeclareCCAttacksEvent( WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.defender, ccA.location.id ) );
			} else {
				ccA.isSubmittedByDefender = true;
				vM.Log( "Close Combat attack submitted" );
				// Both sides have now submitted, so the attack is resolved before the event is
				// freed and the next declare event is triggered.
				ccA.Resolve();
				ww2tEvent.Free();
				CloseCombatPhase.TriggerNextDeclareCCAttacksEvent( ww2t );
			}

			vM.Display( "RefreshCCView", ccA.location );
			phase.Test_UI( ww2t.guiActor );

		} else {
			Log();
		}

		return canDo;
	}

	public bool Command_AskCanCloseCombat( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
