/*
 * Accepts every call: all tests and commands return true and change nothing, so a void command
 * always succeeds with no effect.
 */
using System;

public class VoidCommandRule : AbstractRule
{
	public VoidCommandRule() : base()
	{		
		this.priority = 160;
	}

	override public void IsInitialized ()
	{
		base.IsInitialized();
	}

	override public bool Test_UI (string actor)
	{
		return true;
	}
	
	override public bool Test (string actor)
	{
		return true;
	}
	
	public bool Command_VoidCommand(String actor)
	{
		return true;
	}
	
	public bool Command_AskCanVoidCommand(String actor, String item)
	{
		return true;
	}
}
