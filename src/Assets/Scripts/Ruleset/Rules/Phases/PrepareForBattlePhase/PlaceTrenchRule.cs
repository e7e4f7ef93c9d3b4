/*
 * Lets a player place a trench into one selected location during setup, paid for with trench
 * points from that location's setup area. Test checks the selection, any existing entrenchment,
 * the setup area, the remaining points and the terrain, storing the location and setup area in
 * fields. Command_PlaceTrench reruns Test and uses those fields to add the trench and spend one
 * point.
 */
using UnityEngine;

/// <summary>
/// Knows how to atomically place a trench
/// </summary>
public class PlaceTrenchRule : AbstractPhaseRule
{
    private Location location;
    private SetupArea setupArea;

    public PlaceTrenchRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;

        // Stores the event given at construction in the inherited ww2tEvent field.
        ww2tEvent = ww2tEvent_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    //*******START OF THE TESTERS*******

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Place Trench" });
            tooltip = "Place a trench into that hex";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Place Trench" });
        }
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        if (canDo && ww2t.selection.GetLocations(actor).Count != 1)
        {
            tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_TO_PLACE_TRENCH;
            canDo = false;
        }

        if (canDo)
        {
            location = ww2t.selection.GetLocation(actor);
            if (location.HasEntrenchment())
            {
                tooltip = Tooltip.TOOLTIP_PLACE_TRENCH_ALREADY;
                canDo = false;
            }
        }

        if (canDo)
        {
            setupArea = null;
            // With several setup areas, the player's selected area is used, which may be null.
            // With exactly one, that area is taken directly. With none, setupArea stays null and
            // the test fails.
            if (location.GetSetupAreas().Count > 1)
            {
                setupArea = ww2t.selection.GetSetupArea(actor);
            }
            else if (location.GetSetupAreas().Count == 1)
            {
                setupArea = location.GetSetupAreas()[0];
            }

            if (setupArea == null)
            {
                tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_IN_SETUP_AREA;
                canDo = false;
            }
        }

        if (canDo)
        {
            // A setup area with zero points left for this player cannot pay for the trench.
            if (setupArea.GetTrenchPoints(actor) == 0)
            {
                tooltip = Tooltip.TOOLTIP_PLACE_TRENCH_POINTS;
                canDo = false;
            }
        }

        if (canDo)
        {
            Terrain2D terrain = location.terrain;

            bool canPlaceTrench = true;
            // Bridges, buildings, gullies, rubble and paved roads refuse a trench. The tooltip
            // shown is the foxhole terrain one.
            if (terrain.Is(typeof(Bridge)) || terrain.Is(typeof(Building)) || terrain.Is(typeof(Gully)) || location.HasRubble())
            {
                canPlaceTrench = false;
            }
            else if (terrain.Is(typeof(Road)) && ((Road)terrain).type == Road.TYPE_PAVED)
            {
                canPlaceTrench = false;
            }

            if (!canPlaceTrench)
            {
                tooltip = Tooltip.TOOLTIP_DIG_FOXHOLE_TERRAIN;
                canDo = false;
            }
        }

        return canDo;
    }

    //*******START OF THE COMMANDS*******

    public bool Command_PlaceTrench(string actor)
    {
        bool worked = Test(actor);

        if (worked)
        {
            // The trench counter is created from the location's id, and the hex is refreshed
            // afterwards.
            Trench trench = new Trench(location.id);
            ww2t.scenario.AddCounter(trench);
            location.hex.Refresh();

            // Spends one trench point, so 3 left becomes 2, and then refreshes the area.
            setupArea.AddTrenchPoints(actor, -1);
            setupArea.Refresh();

            phase.Test_UI(ww2t.guiActor);
        }
        else Log();
        return worked;
    }

    public bool Command_AskCanPlaceTrench(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
