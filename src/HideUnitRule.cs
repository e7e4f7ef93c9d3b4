/*
 * Toggles HIP status for the selected units during setup while the given setup event is blocking.
 * Test requires each unit to be in concealment terrain, to share one setup area, not to be a Dummy
 * and not to be concealed already. It also sums signed HIP points, which must not exceed the
 * actor's points in that area. The command hides or unhides each unit, books its points against
 * the setup area and refreshes the area.
 */
using System.Collections.Generic;
using UnityEngine;

public class HideUnitRule : AbstractPhaseRule
{

	private WW2TSetupUnitsEvent setupUnitsEvent;
	private List<Unit> units;
	private SetupArea setupArea;
	private float hipPoints;

	public HideUnitRule(Phase phase_, WW2TEvent ww2tEvent_)
		: base(phase_)
	{
		this.priority = 160;
		this.setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
	}

	public override bool Test_UI(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			this.vM.Display("EnableButton", "(Un-)Hide Unit");
			this.tooltip = "Hide selected unit(s) for " + this.hipPoints + " HIP Points";
		}
		else
		{
			this.vM.Display("DisableButton", "(Un-)Hide Unit");
		}

		return result;
	}

	public override bool Test(string actor)
	{
		this.canDo = base.Test(actor);

		if (this.canDo && this.ww2t.selection.GetUnits(actor, actor).Count == 0)
		{
			this.tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_SELECT_UNITS;
			this.canDo = false;
		}

		if (this.canDo)
		{
			this.hipPoints = 0;
			this.setupArea = null;
			this.units = new List<Unit>();
			foreach (Unit unit in this.ww2t.selection.GetUnits(actor, actor))
			{
				if (!this.ww2t.terrainChart.IsConcealment(unit.location))
				{
					this.tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_TERRAIN;
					this.canDo = false;
					break;
				}

				if (this.setupArea == null)
				{
					this.setupArea = unit.setupCondition.setupArea;
				}
				else if (this.setupArea != unit.setupCondition.setupArea)
				{
					this.tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_SETUP_AREA;
					this.canDo = false;
					break;
				}

				if (unit.Is(typeof(Dummy)))
				{
					this.tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_NO_DUMMY;
					this.canDo = false;
					break;
				}

				if (unit.isConcealed)
				{
					this.tooltip = Tooltip.TOOLTIP_SETUP_HIDE_NO_CONCEALED;
					this.canDo = false;
					break;
				}

				this.units.Add(unit);
				this.hipPoints += GetHIPPoints(unit);
			}
		}

		// setupArea is set here because canDo survives only if at least one unit went through the
		// loop; a negative sum from un-hiding always passes.
		if (this.canDo && this.hipPoints > this.setupArea.GetHipPoints(actor))
		{
			this.tooltip = Tooltip.TOOLTIP_SETUP_HIP_POINTS;
			this.canDo = false;
		}

		return this.canDo;
	}

	/// <summary>
	/// Hidden units give a negative cost, so un-hiding refunds points; infantry whose first gun is
	/// emplaced costs 0 either way.
	/// </summary>
	private float GetHIPPoints(Unit u)
	{
		float hp = 0.0f;
		if (u.isHidden)
		{
			hp = -StackingLimit.DetermineStackingLimitUnitSize(u);
		}
		else
		{
			hp = StackingLimit.DetermineStackingLimitUnitSize(u);
		}

		if (u.Is(typeof(Infantry)) )
		{
			Infantry inf = (Infantry)u;
			if (inf.guns.Count > 0 && inf.guns[0].IsEmplaced())
			{
				hp = 0.0f;
			}
		}

		return hp;
	}

	public override bool IsAnyEventBlocking()
	{
		if (this.ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent)
		{
			return false;
		}
		return true;
	}

	public bool Command_HideUnit(string actor)
	{
		bool result = this.Test(actor);
		if (result)
		{
			foreach (Unit u in this.units)
			{
				if (u.isHidden)
				{
					u.Unhide();
				}
				else
				{
					u.Hide();
				}

				// GetHIPPoints runs after the toggle, so its sign has flipped: hiding a size-1
				// unit adds -1 to the area and un-hiding adds +1. The int cast drops fractions, so
				// 0.5 becomes 0.
				this.setupArea.AddHipPoints(actor, (int)GetHIPPoints(u));
				u.Refresh();
			}

			this.setupArea.Refresh();
			// Only the local GUI actor's phase buttons are re-tested.
			if (actor == ww2t.guiActor)
			{
				this.phase.Test_UI(ww2t.guiActor);
			}
		}
		else
		{
			this.Log();
		}

		return result;
	}

	public bool Command_AskCanHideUnit(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
