/*
 * Ends one side's inspection of the scenario order of battle during setup. The rule works only
 * while the blocking event is its own inspection event. Ending it shows a message, frees that
 * event, and then does one of two things: it hands inspection to the other side, or, once the
 * second side is done, it hides and readies all units and queues the unit setup event for the
 * other side.
 */
using UnityEngine;

public class EndInspectionRule : AbstractPhaseRule
{
    private WW2TInspectScenarioOBEvent inspectScenarioEvent;
    
    public EndInspectionRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        // The cast makes the event type a precondition, because any other event type throws here
        // at construction.
        inspectScenarioEvent = (WW2TInspectScenarioOBEvent)ww2tEvent_;
    }

    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", new object[] { "End Inspection" });
            tooltip = "End Inspection";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "End Inspection" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        base.canDo = base.Test(actor);
        return canDo;
    }
    
    /// <summary>
    /// Its own inspection event is the one expected to block, so that case is reported as not
    /// blocking. Any other blocking event, or none at all, counts as blocking.
    /// </summary>
    public override bool IsAnyEventBlocking()
    {
        if (ww2t.scenarioPlayer.GetBlockingEvent() == inspectScenarioEvent)
        {
            return false;
        }
        return true;
    }

    public bool Command_EndInspection(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            ViewEvent viewEvent = new ViewEvent(ww2t.map.GetHex(0, 0).GetLocation());

            viewEvent.AddLine();
            viewEvent.AddValue("Inspection finished by ");
            viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(inspectScenarioEvent.bySide));
            viewEvent.AddLine();

            vM.Display("ShowEvent", new object[] { viewEvent });

            inspectScenarioEvent.Free();

            // The side that sets up first also inspects first, so when it ends, the other side
            // gets its own blocking inspection event. In the other branch both sides have already
            // inspected.
            if (actor == ww2t.scenario.setupFirst)
            {
                ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
                ww2t.scenario.QueueEvent(new WW2TInspectScenarioOBEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
            }
            else
            {
                // Units of both sides are hidden, granted movement factors and redrawn before the
                // setup event is queued.
                foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.attacker))
                {
                    unit.HideDuringSetup();
                    MovementPhase.GrantUnitMF(unit);
                    unit.Refresh();
                }
                foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.defender))
                {
                    unit.HideDuringSetup();
                    MovementPhase.GrantUnitMF(unit);
                    unit.Refresh();
                }

                ww2t.scenario.actor = ww2t.scenario.GetOtherSide(ww2t.scenario.actor);
                ww2t.scenario.QueueEvent(new WW2TSetupUnitsEvent(WW2TEvent.BLOCKING, ww2t.scenario.actor));
            }

            ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
        }
        else
        {
            Log();
        }
        return result;
    }

    public bool Command_AskCanEndInspection(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
