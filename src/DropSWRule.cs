/*
 * Lets the attacking player drop support weapons in the location of the infantry unit holding
 * them. Test needs the selection to hold exactly one onboard Infantry unit and one or more support
 * weapons all possessed by it, and caches both. Command_DropSW re-runs Test, drops each weapon,
 * refreshes the unit once and shows the weapon ids.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropSWRule : AbstractPhaseRule
{
	private Infantry				infantry;

	private List<SupportWeapon>		sws;

	public DropSWRule(Phase phase_) : base(phase_)
	{
		priority = 150;
	}

	override public bool Test_UI(string actor)
	{
		bool can = Test(actor);

		if (can)
		{
			vM.Display("EnableButton", new object[] {"Drop Weapon"});
			tooltip = "Drop SW in the Location of its possessing Unit";
		}
		else
		{
			vM.Display("DisableButton", new object[] {"Drop Weapon"});
		}

		return can;
	}

	override public bool Test(string actor)
	{
		canDo = base.Test(actor);

		// Only the scenario's attacker may drop weapons; the defender is refused.
		if (canDo && actor != ww2t.scenario.attacker)
		{
			tooltip = Tooltip.TOOLTIP_ACTING_PLAYER;
			canDo = false;
		}

		if (canDo)
		{
			infantry = null;
			foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
			{
				// Any second unit, or one that is not Infantry, fails the selection.
				if (infantry != null || !u.Is(typeof(Infantry)))
				{
					tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_ONLY_UNITS_IN_POSSESSION_OF_SW;
					canDo = false;
					break;
				}
				infantry = (Infantry)u;
			}

			if (canDo && infantry == null)
			{
				tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_ATTACKER_UNIT;
				canDo = false;
			}
		}

		if (canDo && infantry.IsOffboard())
		{
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			canDo = false;
		}

		if (canDo)
		{
			sws = new List<SupportWeapon>();
			foreach (SupportWeapon sw in ww2t.selection.GetSupportWeapons(actor, actor))
			{
				// Every selected weapon must belong to that same unit; one foreign weapon refuses
				// the whole drop.
				if (!sw.isPossessed || sw.isPossessedByInfantry != infantry)
				{
					tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
					canDo = false;
					break;
				}
				sws.Add(sw);
			}

			// A unit selected without any weapon is refused too.
			if (canDo && sws.Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
				canDo = false;
			}
		}

		return canDo;
	}

	public bool Command_DropSW(string actor)
	{
		bool can = Test(actor);

		if (can)
		{
			ViewEvent viewEvent = new ViewEvent(infantry.location);
			viewEvent.AddLine();
			viewEvent.AddValue("SW(s) dropped in Loc#" + infantry.location.id);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();

			foreach (SupportWeapon sw in sws)
			{
				sw.DropFromInfantry();
				viewEvent.AddValue("# " + sw.id + " ");
			}
			// Refreshed once after all drops rather than per weapon.
			infantry.Refresh();

			ww2t.game.vM.Display("ShowEvent", new object[] {viewEvent});

			phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			Log();
		}

		return can;
	}

	public bool Command_AskCanDropSW(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
