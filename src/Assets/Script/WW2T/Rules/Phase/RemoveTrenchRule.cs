/// <summary>
/// Lets a player take a trench counter off a hex and return one trench point to the hex's setup
/// area for that player. Test checks that exactly one location is selected, that it holds a Trench
/// entrenchment and that a setup area can be resolved for it, and stores the location and setup
/// area in fields. Command_RemoveTrench reruns Test and then uses those fields to remove the
/// counter, credit the point and refresh the hex, the area and the phase's buttons.
/// </summary>
public class RemoveTrenchRule : AbstractPhaseRule
{
    private Location location;
    private SetupArea setupArea;

    public RemoveTrenchRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        ww2tEvent = ww2tEvent_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Remove Trench" });
            tooltip = "Remove trench from that hex";
        }
        else
            vM.Display("DisableButton", new object[] { "Remove Trench" });
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo && ww2t.selection.GetLocations(actor).Count != 1)
        {
            tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_REMOVE_TRENCH;
            canDo = false;
        }
        if (canDo)
        {
            location = ww2t.selection.GetLocation(actor);
            if (!location.HasEntrenchment() || !location.GetEntrenchment().Is(typeof(Trench)))
            {
                tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_REMOVE_TRENCH;
                canDo = false;
            }
        }
        if (canDo)
        {
            // A location that lies in several setup areas needs the area picked in the selection,
            // and a location in exactly one area implies it. With no setup area, setupArea stays
            // null and the removal is refused.
            setupArea = null;
            if (location.GetSetupAreas().Count > 1)
                setupArea = ww2t.selection.GetSetupArea(actor);
            else if (location.GetSetupAreas().Count == 1)
                setupArea = location.GetSetupAreas()[0];
            if (setupArea == null)
            {
                tooltip = Tooltip.TOOLTIP_SELECT_LOCATION_IN_SETUP_AREA;
                canDo = false;
            }
        }
        return canDo;
    }

    public bool Command_RemoveTrench(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            Trench trench = (Trench)location.GetEntrenchment();
            ww2t.scenario.RemoveCounter(trench);
            location.hex.Refresh();
            setupArea.AddTrenchPoints(actor, 1);
            setupArea.Refresh();
            phase.Test_UI(ww2t.guiActor);
        }
        else
            Log();
        return canDo;
    }

    public bool Command_AskCanRemoveTrench(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
