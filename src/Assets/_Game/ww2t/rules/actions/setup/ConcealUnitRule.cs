/*
 * Toggles concealment for selected setup units and charges one concealment point per Location that
 * newly needs concealment. Test validates the units and sorts their Locations into Locations to be
 * registered and Locations that may be released. Command_ConcealUnit flips each unit, updates the
 * setup area's points and concealment Locations, and refunds a point for each Location with no
 * concealed unit left. The rule only works while its own setup event is the blocking event.
 */
using System.Collections.Generic;

/// <summary>
/// (Un-)Conceal Unit
/// </summary>
public class ConcealUnitRule : AbstractPhaseRule
{
	private WW2TSetupUnitsEvent setupUnitsEvent;
	/// <summary>
	/// Locations of unconcealed units that the setup area has not yet registered as concealment
	/// Locations for this actor, each listed once; each one costs one point.
	/// </summary>
	private List<Location> locationsAddConcealment;
	/// <summary>
	/// Locations of units that are concealed now, each listed once. Command_ConcealUnit checks them
	/// for a refund after toggling.
	/// </summary>
	private List<Location> locationsRemoveConcealment;
	private List<Unit> units;
	private SetupArea setupArea;

	public ConcealUnitRule(Phase phase_, WW2TEvent ww2tEvent_)
		: base(phase_)
	{
		priority = 160;
		setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
	}

	public override bool Test_UI(string actor)
	{
		bool canDo = Test(actor);
		if (canDo)
		{
			vM.Display("EnableButton", "(Un-)Conceal\nUnit");
			tooltip = "(Un-)Conceal selected Unit(s) for 1 Concealment Point per Location";
		}
		else
		{
			vM.Display("DisableButton", "(Un-)Conceal\nUnit");
		}
		return canDo;
	}

	public override bool Test(string actor)
	{

		canDo = base.Test(actor);

		if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
		{
			tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_SELECT_UNITS;
			canDo = false;
		}


		if (canDo)
		{
			locationsAddConcealment = new List<Location>();
			locationsRemoveConcealment = new List<Location>();
			setupArea = null;
			units = new List<Unit>();

			foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
			{
				// Each unit must stand in terrain that the terrain chart allows concealment in.
				if (!ww2t.terrainChart.IsConcealment(u.location))
				{
					tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_TERRAIN;
					canDo = false;
					break;
				}

				// The first unit fixes the setup area, and every later unit must come from the
				// same area, so that one point pool is charged.
				if (setupArea == null)
				{
					setupArea = u.setupCondition.setupArea;
				}
				else if (setupArea != u.setupCondition.setupArea)
				{
					tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_SETUP_AREA;
					canDo = false;
					break;
				}

				if (u.Is(typeof(Dummy)))
				{
					tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_NO_DUMMY;
					canDo = false;
					break;
				}

				if (u.isHidden)
				{
					tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_NO_HIDDEN;
					canDo = false;
					break;
				}

				units.Add(u);

				// Only a Location that is not registered yet costs a point. For example,
				// concealing three units spread over two new Locations adds two entries and costs
				// two points.
				if (!u.IsConcealed()
					&& !setupArea.GetConcealmentLocations(actor).Contains(u.location.id)
					&& !locationsAddConcealment.Contains(u.location)
				)
				{
					locationsAddConcealment.Add(u.location);
				}
				else if (u.IsConcealed()
					&& !locationsRemoveConcealment.Contains(u.location)
				)
				{
					locationsRemoveConcealment.Add(u.location);
				}
			}
		}

		// Points are only needed for new Locations, so a selection that only unconceals units
		// passes even when the area has no points left.
		if (canDo && locationsAddConcealment.Count > setupArea.GetConcealmentPoints(actor))
		{
			tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_POINTS;
			canDo = false;
		}


		return canDo;
	}

	public override bool IsAnyEventBlocking()
	{
		// Returns false only while the blocking event is this rule's own setup event, which leaves
		// the rule usable only during that setup step.
		if (ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent)
		{
			return false;
		}
		return true;
	}

	public bool Command_ConcealUnit(string actor)
	{
		bool canDo = Test(actor);

		if (canDo)
		{

			// Each unit is toggled on its own, so a mixed selection conceals some units and
			// unconceals others in one command.
			foreach (Unit u in units)
			{
				if (u.IsConcealed())
				{
					u.Unconceal();
				}
				else
				{
					u.Conceal();
				}
				u.Refresh();
			}

			setupArea.AddConcealmentPoints(actor, -locationsAddConcealment.Count);

			foreach (Location location in locationsAddConcealment)
			{
				setupArea.AddConcealmentLocation(actor, location);
			}

			// This runs after the toggles, so it sees the new states. A Location is refunded one
			// point and unregistered only if no unit of this actor there is still concealed.
			foreach (Location location in locationsRemoveConcealment)
			{
				bool found = false;
				foreach (Unit u in location.GetUnits(actor))
				{
					if (u.IsConcealed())
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					setupArea.AddConcealmentPoints(actor, 1);
					setupArea.RemoveConcealmentLocation(actor, location);
				}
			}

			setupArea.Refresh();

			// The button state is refreshed only for the side shown in the GUI.
			if (actor == ww2t.guiActor)
				phase.Test_UI(ww2t.guiActor);
		}
		else
		{
			Log();
		}

		return canDo;
	}

	public bool Command_AskCanConcealUnit(string actor, string item)
	{
		ShowTooltip(actor, item);
		return true;
	}
}
