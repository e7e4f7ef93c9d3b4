/*
 * Relays chat messages between the two players while a scenario is running. Test only checks the
 * mode. Command_SendMessage turns the space placeholder back into spaces, then logs and shows the
 * text. The prefix depends on whether the sender is the local GUI actor or the opponent.
 */
using System;
using UnityEngine;

public class SendMessageRule : AbstractRule {
	
	public SendMessageRule() {
		priority = 160;
	}
	
    public static string SEND_MESSAGE = "SendMessage ";
    public static string SEND_MESSAGE_M = "M ";
    private static string YOU_SAID = "You said: ";
    private static string OTHER_SAID = "Opponent said: ";
    private static string YOU_SAID_CHAT = "> ";
    private static string OTHER_SAID_CHAT = ">> ";
    
	override public void IsInitialized() {
		base.IsInitialized();
	}

	override public bool Test_UI( string actor ) {
		bool canDo = Test( actor );
		return canDo;
	}
	
	override public bool Test( string actor ) {
		
		canDo = true;
		
	    // Outside Scenario mode the command is refused, and the tooltip text is logged as an error
	    // instead of the message.
	    if ( ww2t.ww2tmode != WW2TMode.Scenario ) {
	    	tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
    		canDo = false;
	    }
	    
   		return canDo;
   	}
	
	/// <summary>
	/// Short alias, so the "M" command behaves exactly like SendMessage.
	/// </summary>
	public bool Command_M( string actor, string message ) {
		return Command_SendMessage( actor, message );
	}
	
	public bool Command_SendMessage( string actor, string message ) {	
		bool canDo = Test( actor );
		if( canDo ) {

			// Replace spaces as , is I/O delimiter
			message = message.Replace( NameUnitRule.SPACE_REPLACEMENT_CHAR, ' ' );

			// Display and log for sender or opponent
			if( actor == ww2t.guiActor ) {
				// The log line and the chat line use different prefixes: "You said: " against "> "
				// for the local player, and "Opponent said: " against ">> " for the other.
				vM.Log( YOU_SAID + message, Game.LOG_TYPE_MESSAGE_MY );
		    	vM.Display( "DisplayChat", YOU_SAID_CHAT + message, Game.LOG_TYPE_MESSAGE_MY );
			} else {
				vM.Log( OTHER_SAID + message, Game.LOG_TYPE_MESSAGE_OTHER );
		    	vM.Display( "DisplayChat", OTHER_SAID_CHAT + message, Game.LOG_TYPE_MESSAGE_OTHER );
			}
		} else {
			vM.Log( tooltip, Game.LOG_TYPE_ERROR );
		}

		return canDo;
	}
}
