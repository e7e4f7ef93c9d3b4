/*
 * Lets the two seats of a hotseat scenario game hand control to each other. Test decides whether a
 * switch is allowed, Test_UI turns that answer into an enabled or disabled "Switch Player" button,
 * and Command_SwitchPlayer performs the switch. The command removes every selection highlight for
 * both sides, flips ww2t.guiActor to the other side and refreshes the phase, rules, inspection and
 * counters for that side. It then draws the same selections again.
 */
using System;

public class SwitchPlayerRule : AbstractRule
{

	public SwitchPlayerRule() : base()
	{		
		this.priority = 160;
	}

	override public void IsInitialized ()
	{
		base.IsInitialized();
	}

	override public bool Test_UI (string actor)
	{
		// Test both computes the answer and writes the reason into tooltip. When the switch is
		// allowed, that text is replaced by the button label; when it is not, the reason Test
		// wrote is kept.
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display ("EnableButton", "Switch Player");
			this .tooltip = "Switch Player [TAB]";
		}
		else
		{
			vM.Display ("DisableButton", "Switch Player");
		}
		return canDo;
	}
	
	override public bool Test (string actor)
	{
		// Each check runs only while canDo is still true, so tooltip holds the first reason that
		// failed. Only the scenario mode and the multiplayer type are checked.
		this.canDo = true;	
		if (canDo && ww2t.ww2tmode != WW2TMode.Scenario) {
			this.tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
			this.canDo = false;
		}
		
		if (canDo && ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
			this.tooltip = Tooltip.TOOLTIP_NOT_HOTSEAT;
			this.canDo = false;
		}
		
		return this.canDo;		
	}

	public bool Command_SwitchPlayer(String actor)
	{
		bool canDo = Test(actor);
		if (canDo) {
			// manage crd stuff
			vM.Display("UninspectCounterStack", null);
			
			foreach (HexSide hexSide in ww2t.selection.GetHexSides(ww2t.scenario.attacker)) {
				vM.Display ("DeselectHexSide", hexSide, ww2t.scenario.attacker);
			}

			foreach (HexSide hexSide in ww2t.selection.GetHexSides(ww2t.scenario.defender)) {
				vM.Display ("DeselectHexSide", hexSide, ww2t.scenario.defender);
			}

			foreach (HexVertex hexVertex in ww2t.selection.GetHexVertices(ww2t.scenario.attacker)) {
				vM.Display ("DeselectHexVertex", hexVertex, ww2t.scenario.attacker);
			}

			foreach (HexVertex hexVertex in ww2t.selection.GetHexVertices(ww2t.scenario.defender)) {
				vM.Display ("DeselectHexVertex", hexVertex, ww2t.scenario.defender);
			}

			foreach (Hex hex in ww2t.selection.GetHexes(ww2t.scenario.attacker)) {
				vM.Display ("DeselectSourceHex", hex, ww2t.scenario.attacker);
			}

			foreach (Hex hex in ww2t.selection.GetHexes(ww2t.scenario.defender)) {
				vM.Display ("DeselectSourceHex", hex, ww2t.scenario.defender);
			}
			
			foreach (SetupArea setupArea in ww2t.selection.GetSetupAreas(ww2t.scenario.attacker)) {
				vM.Display ("DeselectSetupArea", setupArea, ww2t.scenario.attacker);
			}
			
			foreach (SetupArea setupArea in ww2t.selection.GetSetupAreas(ww2t.scenario.defender)) {
				vM.Display ("DeselectSetupArea", setupArea, ww2t.scenario.defender);
			}


			// The side flips between the deselect and reselect passes, so the phase refresh, the
			// rule test and the inspection clear below all run for the new gui actor.
			ww2t.guiActor = ww2t.scenario.GetOtherSide (ww2t.guiActor);
			ww2t.scenarioPlayer.GetCurrentPhase().Refresh ();
			ww2t.scenarioPlayer.Test ();
			ww2t.inspection.Clear ();

			vM.Display("SwitchPlayer", null);
			
			// display new best guessed crd's
			foreach (Counter counter in ww2t.scenario.counters) {
				counter.Refresh();
			}

			foreach (Hex hex in ww2t.selection.GetHexes(ww2t.scenario.attacker)) {
				vM.Display ("SelectSourceHex", hex, ww2t.scenario.attacker);
			}
			
			foreach (Hex hex in ww2t.selection.GetHexes(ww2t.scenario.defender)) {
				vM.Display ("SelectSourceHex", hex, ww2t.scenario.defender);
			}

			foreach (HexSide hexSide in ww2t.selection.GetHexSides(ww2t.scenario.attacker)) {
				vM.Display ("SelectHexSide", hexSide, ww2t.scenario.attacker);
			}
			
			foreach (HexSide hexSide in ww2t.selection.GetHexSides(ww2t.scenario.defender)) {
				vM.Display ("SelectHexSide", hexSide, ww2t.scenario.defender);
			}
			
			foreach (HexVertex hexVertex in ww2t.selection.GetHexVertices(ww2t.scenario.attacker)) {
				vM.Display ("SelectHexVertex", hexVertex, ww2t.scenario.attacker);
			}
			
			foreach (HexVertex hexVertex in ww2t.selection.GetHexVertices(ww2t.scenario.defender)) {
				vM.Display ("SelectHexVertex", hexVertex, ww2t.scenario.defender);
			}
			
			foreach (SetupArea setupArea in ww2t.selection.GetSetupAreas(ww2t.scenario.attacker)) {
				vM.Display ("SelectSetupArea", setupArea, ww2t.scenario.attacker);
			}
			
			foreach (SetupArea setupArea in ww2t.selection.GetSetupAreas(ww2t.scenario.defender)) {
				vM.Display ("SelectSetupArea", setupArea, ww2t.scenario.defender);
			}
		}
		else
		{
			// On refusal nothing is changed, and the reason Test left in tooltip is logged as an
			// error.
			vM.Log (tooltip, Game.LOG_TYPE_ERROR);
		}
		return canDo;
	}

	public bool Command_AskCanSwitchPlayer(String actor, String item)
	{
		// Shows the tooltip from the most recent Test or Test_UI call without running the check
		// again, and always returns true.
		vM.Display("ShowToolBarTooltip", tooltip, item);
		return true;
	}
}
