/// <summary>
/// Lets a side stay in an Ambush Close Combat Location instead of withdrawing. Test adds nothing to
/// the base test. The command marks the attack at the event's Location as declared and frees the
/// event. When no further withdrawal event is triggered, it moves on to SMC assignment and the next
/// declare-attacks event.
/// </summary>
public class DontWithdrawFromAmbushRule : AbstractPhaseRule {

	public DontWithdrawFromAmbushRule( Phase phase_, WW2TEvent ww2tEvent_ ) : base( phase_ ) {
		priority = 100;
		ww2tEvent = ww2tEvent_;
	}

	override public void IsInitialized() {
		base.IsInitialized();
	}

	override public bool Test_UI( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {
			vM.Display( "EnableButton", "Don't Withdraw\nfrom Ambush" );
			tooltip = "Stay in the Close Combat Location";
		} else {
			vM.Display( "DisableButton", "Don't Withdraw\nfrom Ambush" );
		}

		return canDo;
	}

	override public bool Test( string actor ) {
		canDo = base.Test( actor );
		return canDo;
	}

	public bool Command_DontWithdrawFromAmbush( string actor ) {

		bool canDo = Test( actor );

		if( canDo ) {

			// The cast assumes the rule was built with a WW2TWithdrawFromAmbushEvent.
			CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack( ww2t.map.GetLocationByID( ((WW2TWithdrawFromAmbushEvent)ww2tEvent).locationID ) );
			ccA.withdrawFromAmbushDeclared = true;
			vM.Log( "No withdrawal from Ambush" );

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

	public bool Command_AskCanDontWithdrawFromAmbush( string actor, string item ) {
		ShowTooltip( actor, item );
		return true;
	}
}
