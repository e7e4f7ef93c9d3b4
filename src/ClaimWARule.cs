using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lets the selected units of one location claim Wall Advantage. Test fills the unit list, and
/// Command_ClaimWA then applies it.
/// </summary>
public class ClaimWARule : AbstractPhaseRule
{

	private List<Unit> units;
	private WW2TSetupUnitsEvent setupUnitsEvent;

	public ClaimWARule(Phase phase_, WW2TEvent ww2tEvent_ = null)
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
		// While this rule's own setup event is the blocking one, it does not stop the rule. Any
		// other blocking event is left to the base check.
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
			this.vM.Display("EnableButton", "Use\nWall Advantage");
			this.tooltip = "Use Wall Advantage, Unit gets +2 TEM from wall/hedge";
		}
		else
		{
			this.vM.Display("DisableButton", "Use\nWall Advantage");
		}

		return result;
	}

	public override bool Test(string actor)
	{
		this.canDo = base.Test(actor);
		Location location = null;

		if (this.canDo)
		{
			// Rebuilt on every Test, so Command_ClaimWA acts only on the selection just checked.
			this.units = new List<Unit>();
			foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
			{
				// The first unit fixes the location. One selected unit elsewhere rejects the whole
				// selection.
				if (location == null)
				{
					location = u.location;
				}
				else if (u.location != location)
				{
					this.tooltip = Tooltip.TOOLTIP_WA_LOC;
					this.canDo = false;
					break;
				}

				if (!IsUnitEligibleForWallAdvantage(this.ww2t, actor, u, ref this.tooltip))
				{
					this.canDo = false;
					break;
				}

				this.units.Add(u);
			}
		}

		// An empty selection leaves location null and is rejected with the selection tooltip.
		if (this.canDo && location == null)
		{
			this.tooltip = Tooltip.TOOLTIP_WA_SELECT;
			this.canDo = false;
		}

		return this.canDo;
	}

	// Unit on ground level in a hex with a wall/hedge hexside, armed, in good order and not facing enemy units
	// in its location, nor enemy units that have Wall Advantage over a wall/hedge of the hex
	public static bool IsUnitEligibleForWallAdvantage(WW2T ww2t, string actor, Unit u, ref string tooltip)
	{
		bool result = true;
		// The checks run in this order and the first failure sets the tooltip, so only one reason
		// is reported.
		if (u.Is(typeof(Dummy)))
		{
			tooltip = Tooltip.TOOLTIP_WA_DUMMY;
			result = false;
		}
		else if (u.hasWA)
		{
			tooltip = Tooltip.TOOLTIP_WA_ALREADY;
			result = false;
		}
		else if (u.IsOffboard())
		{
			tooltip = Tooltip.TOOLTIP_WA_OFFBOARD;
			result = false;
		}
		else if (u.isBroken)
		{
			tooltip = Tooltip.TOOLTIP_WA_BROKEN;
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
		else if (!u.location.IsOnGroundLevel())
		{
			tooltip = Tooltip.TOOLTIP_WA_GROUND;
			result = false;
		}
		else if (!u.IsArmed())
		{
			tooltip = Tooltip.TOOLTIP_WA_ARMED;
			result = false;
		}
		else if (!u.hex.hexSides.Any(hS => hS.IsWallOrHedge()))
		{
			tooltip = Tooltip.TOOLTIP_WA_TERRAIN;
			result = false;
		}
		else if (u.location.GetUnits(ww2t.scenario.GetOtherSide(actor)).Count > 0)
		{
			tooltip = Tooltip.TOOLTIP_WA_ENEMY;
			result = false;
		}
		else
		{
			// Only wall or hedge hexsides count. An enemy with Wall Advantage in the hex across
			// any of them bars the claim.
			foreach (HexSide hS in u.hex.hexSides)
			{
				HexSide oppositeHexSide = hS.IsWallOrHedge() ? ww2t.map.GetOppositeHexSide(hS) : null;
				if (oppositeHexSide != null && oppositeHexSide.hex.GetUnits(ww2t.scenario.GetOtherSide(actor)).Any(enemy => enemy.hasWA))
				{
					tooltip = Tooltip.TOOLTIP_WA_ENEMY_WA;
					result = false;
					break;
				}
			}
		}
		return result;
	}

	public bool Command_ClaimWA(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			// Test has ensured at least one unit and a shared location, so the first unit's
			// location stands for all.
			ViewEvent vE = new ViewEvent(this.units.ElementAt(0).location);
			vE.AddLine();
			vE.AddValue("Use Wall Advantage");
			vE.AddValue(this.ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			vE.AddLine();
			string units = string.Empty;
			foreach (Unit u in this.units)
			{
				units += "#" + u.id + " ";
				u.GetWallAdvantage();
				u.Refresh();
			}
			vE.AddValue("Units " + units);
			this.ww2t.game.vM.Display("ShowEvent", vE);
			// Re-tests the phase so the buttons reflect the units now holding Wall Advantage.
			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			this.Log();
		}

		return result;
	}

	public bool Command_AskCanClaimWA(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
