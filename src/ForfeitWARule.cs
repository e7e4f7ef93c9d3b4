/*
 * Lets a side give up Wall Advantage for its selected units. Test requires all units to share one
 * location whose TEM is at least 1.0, and each unit to pass the eligibility check; it collects
 * them in units. The command calls GiveUpWallAdvantage on each unit, shows a view event listing
 * their ids and refreshes the phase UI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ForfeitWARule : AbstractPhaseRule
{

	private List<Unit> units;
	private WW2TSetupUnitsEvent setupUnitsEvent;

	/// <summary>
	/// The event is optional; without one, blocking falls through to the base rule.
	/// </summary>
	public ForfeitWARule(Phase phase_, WW2TEvent ww2tEvent_ = null)
		: base(phase_)
	{
		this.priority = 150;
		if (ww2tEvent_ != null)
		{
			this.setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
		}
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
	}

	public override bool IsAnyEventBlocking()
	{
		// The null check matters: with no setup event, a null blocking event would compare equal
		// and wrongly unblock the rule.
		if (this.setupUnitsEvent != null && this.ww2t.scenarioPlayer.GetBlockingEvent() == this.setupUnitsEvent)
		{
			return false;
		}

		return base.IsAnyEventBlocking();
	}

	public override bool Test_UI(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			this.vM.Display("EnableButton", "Give Up\nWall Advantage");
			this.tooltip = "Give up Wall Advantage, Unit uses terrain TEM instead";
		}
		else
		{
			this.vM.Display("DisableButton", "Give Up\nWall Advantage");
		}

		return result;
	}

	public override bool Test(string actor)
	{
		this.canDo = base.Test(actor);
		Location location = null;

		if (this.canDo)
		{
			this.units = new List<Unit>();
			foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
			{
				if (location == null)
				{
					location = u.location;
					// TEM is checked only on the first unit's location; every later unit must
					// share that same location, so one check covers all.
					if (location.GetTEM() < 1.0f)
					{
						this.tooltip = Tooltip.TOOLTIP_WA_TEM;
						this.canDo = false;
						break;
					}
				}
				else if (u.location != location)
				{
					this.tooltip = Tooltip.TOOLTIP_WA_LOC;
					this.canDo = false;
					break;
				}

				if (!IsUnitEligibleToGiveUpWallAdvantage(this.ww2t, actor, u, ref this.tooltip))
				{
					this.canDo = false;
					break;
				}

				this.units.Add(u);
			}
		}

		// An empty selection leaves location null and is rejected here, after the loop.
		if (this.canDo && location == null)
		{
			this.tooltip = Tooltip.TOOLTIP_WA_SELECT;
			this.canDo = false;
		}

		return this.canDo;
	}

	/// <summary>
	/// Returns false on the first failing condition (no WA, pinned, TI), in that order, and writes
	/// that reason into tooltip; a unit that passes leaves tooltip untouched.
	/// </summary>
	public static bool IsUnitEligibleToGiveUpWallAdvantage(WW2T ww2t, string actor, Unit u, ref string tooltip)
	{
		bool result = true;
		if (!u.hasWA)
		{
			tooltip = Tooltip.TOOLTIP_WA_NOT;
			result = false;
		}
		else if (u.isPinned)
		{
			tooltip = Tooltip.TOOLTIP_WA_PINNED;
			result = false;
		}
		else if (u.isTemporarilyImmobilized)
		{
			tooltip = Tooltip.TOOLTIP_WA_TI;
			result = false;
		}
		return result;
	}

	public bool Command_ForfeitWA(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			// units is non-empty here, because Test rejects an empty selection.
			ViewEvent vE = new ViewEvent(this.units.ElementAt(0).location);
			vE.AddLine();
			vE.AddValue("Give up Wall Advantage");
			vE.AddValue(this.ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			vE.AddLine();
			string units = string.Empty;
			foreach (Unit u in this.units)
			{
				units += "#" + u.id + " ";
				u.GiveUpWallAdvantage();
				u.Refresh();
			}
			vE.AddValue("Units " + units);
			this.ww2t.game.vM.Display("ShowEvent", vE);
			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			this.Log();
		}

		return result;
	}

	public bool Command_AskCanForfeitWA(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
