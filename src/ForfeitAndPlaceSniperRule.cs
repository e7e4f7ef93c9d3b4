/*
 * Extends the sniper-placement rule with a forfeit button that reuses the inherited Test. When
 * that test passes, the command places the sniper on the chosen hex, shows a view event naming the
 * owning side and the destination hex, and frees the sniper event. Removing the rule clears target
 * hexes for both attacker and defender before the base removal runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForfeitAndPlaceSniperRule : PlaceSniperRule
{

	public ForfeitAndPlaceSniperRule(Phase phase_, WW2TEvent ww2tEvent_)
		: base(phase_, ww2tEvent_)
	{
		this.priority = 160; // ForfeitAndPlaceSniper
		this.ww2tEvent = ww2tEvent_;
	}

	public override bool Test_UI(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			this.vM.Display("EnableButton", "Forfeit & Place\nSniper");
			this.tooltip = "Forfeit Sniper Attack and place Sniper on one of the highlighted hexes";
		}
		else
		{
			this.vM.Display("DisableButton", "Forfeit & Place\nSniper");
		}

		return result;
	}

	public bool Command_ForfeitAndPlaceSniper(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			// sniper and hex are inherited fields; this command relies on Test having passed just
			// above before using them.
			this.sniper.Place(this.hex.GetLocation());
			ViewEvent vE = new ViewEvent(this.sniper.location);
			vE.AddLine();
			vE.AddValue("Sniper forfeited and placed");
			vE.AddValue(this.ww2t.scenario.GetNationalityBySide(this.sniper.owner), Color.blue);
			vE.AddLine();
			vE.AddValue("To Hex " + this.sniper.location.hex.x + "," + this.sniper.location.hex.y);
			this.vM.Display("ShowEvent", vE);
			this.vM.Log("Sniper Attack forfeited and Sniper placed");
			this.ww2tEvent.Free();
		}
		else
		{
			this.Log();
		}

		return result;
	}

	public override void Remove()
	{
		// Target hexes are cleared for both sides before base.Remove, so none stay marked once the
		// rule is gone.
		ClearTargetHexes(ww2t.scenario.attacker);
		ClearTargetHexes(ww2t.scenario.defender);
		base.Remove();
	}

	public bool Command_AskCanForfeitAndPlaceSniper(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
