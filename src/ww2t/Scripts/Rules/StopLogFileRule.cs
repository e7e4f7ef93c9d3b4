/// <summary>
/// Stops writing the game log to disk. Test allows it only in Scenario mode while the log is being
/// written. Command_StopLogFile then stops the file and refreshes the current phase's buttons.
/// </summary>
public class StopLogFileRule : AbstractRule {

	public StopLogFileRule() {
		priority = 160;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );

		if( canDo ) {
			vM.Display( "EnableButton", "Stop Log" );
			tooltip = "Stop Log";
		} else {
			vM.Display( "DisableButton", "Stop Log" );
		}
		
		return canDo;
	}

	override public bool Test( string actor ) {
		
		canDo = true;
		
	    if ( ww2t.ww2tmode != WW2TMode.Scenario ) {
	    	tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
    		canDo = false;
	    }
	    
	    // When both conditions fail, this later tooltip wins.
	    if( !ww2t.isLogWrittenToDisk ) {
	    	tooltip = Tooltip.TOOLTIP_LOG_IS_NOT_WRITTEN;
    		canDo = false;
	    }
	    
   		return canDo;
   	}
	
	public bool Command_StopLogFile( string actor ) {
		bool canDo = Test( actor );
		if( canDo ) {
			vM.Log( "Stopped writing to log file..." );
			ww2t.StopLogFile( actor );
			ww2t.scenarioPlayer.GetCurrentPhase().Test_UI( ww2t.guiActor );
		} else {
			vM.Log( tooltip, Game.LOG_TYPE_ERROR );
		}
		
		return canDo;
	}
	
	public bool Command_AskCanStopLogFile( string actor, string item ) {
		// Unlike the phase rules, the tooltip is shown through the toolbar display call.
		vM.Display( "ShowToolBarTooltip", tooltip, item );
		return true;
	}
}
