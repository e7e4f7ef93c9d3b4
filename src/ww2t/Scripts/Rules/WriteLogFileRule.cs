/// <summary>
/// Tests and starts writing the log to a named file from the toolbar, outside any phase rule.
/// Writing is allowed only in Scenario mode and while no log has been written to disk.
/// </summary>
public class WriteLogFileRule : AbstractRule {

	public WriteLogFileRule() {
		priority = 160;
	}
	
	override public void IsInitialized() {
		base.IsInitialized();
	}
	
	override public bool Test_UI( string actor ) {
		
		bool canDo = Test( actor );

		if( canDo ) {
			vM.Display( "EnableButton", "Write Log..." );
			tooltip = "Write Log";
		} else {
			vM.Display( "DisableButton", "Write Log..." );
		}
		
		return canDo;
	}

	override public bool Test( string actor ) {
		
		canDo = true;
		
	    if ( ww2t.ww2tmode != WW2TMode.Scenario ) {
	    	tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
    		canDo = false;
	    }
	    
	    // If both checks fail, this tooltip replaces the mode tooltip.
	    if( ww2t.isLogWrittenToDisk ) {
	    	tooltip = Tooltip.TOOLTIP_LOG_IS_WRITTEN;
    		canDo = false;
	    }
	    
   		return canDo;
   	}
	
	// every logged command is written to the log file until Stop Log
	public bool Command_WriteLogFile( string actor, string logFileName ) {
		bool canDo = Test( actor );
		if( canDo ) {
			vM.Log( "Writing to log file..." );
			ww2t.WriteLogFile( actor, logFileName );
			// The current phase's UI is re-tested once the log file is started.
			ww2t.scenarioPlayer.GetCurrentPhase().Test_UI( ww2t.guiActor );
		} else {
			// A refused command logs the tooltip set by Test as an error.
			vM.Log( tooltip, Game.LOG_TYPE_ERROR );
		}
		
		return canDo;
	}
	
	public bool Command_AskCanWriteLogFile( string actor, string item ) {
		vM.Display( "ShowToolBarTooltip", tooltip, item );
		return true;
	}
}
