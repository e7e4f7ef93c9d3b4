/*
 * Ends the rout of the unit carried by a must-or-can-rout event. A unit that still must rout is
 * eliminated in place, and the last moving stack is cleared if it contains that unit. A unit that
 * only could rout loses that option. In both cases the event is freed and the phase buttons are
 * retested for the GUI actor.
 */
using UnityEngine;

public class EndRoutRule : AbstractPhaseRule
{
    private Unit routingUnit;
    private WW2TMustOrCanRoutEvent mustRoutEvent;
    
    public EndRoutRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 120;

        ww2tEvent = ww2tEvent_;

        // Cast up front, so an event of a different type fails at construction rather than when
        // the command runs.
        mustRoutEvent = (WW2TMustOrCanRoutEvent)ww2tEvent;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", new object[] { "End Rout\nof Unit" });
            tooltip = "End Rout for this Unit";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "End Rout\nof Unit" });
        }
        return result;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        return canDo;
    }

    public bool Command_EndRout(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            // If mustRout is still set when the player ends the rout, the unit did not rout, and
            // it is eliminated.
            if (mustRoutEvent.routingUnit.mustRout)
            {
                ViewEvent viewEvent = new ViewEvent(mustRoutEvent.routingUnit.location);
                viewEvent.AddLine();
                viewEvent.AddValue("Unit #" + mustRoutEvent.routingUnit.id + " failed to Rout", Color.red);
                viewEvent.AddLine();
                viewEvent.AddValue("Eliminated in Location #" + mustRoutEvent.routingUnit.location.id);

                vM.Display("ShowEvent", new object[] { viewEvent });

                mustRoutEvent.routingUnit.KillInAction();
                MovingStack movingStack = ww2t.scenario.GetLastMovingStack();
                if (movingStack != null)
                {
                    // Only a stack whose unitIDs hold the eliminated unit's id is cleared; any
                    // other last moving stack is left as it is.
                    if (movingStack.unitIDs.Contains(mustRoutEvent.routingUnit.id))
                    {
                        movingStack.Clear();
                    }
                }
            }
            else
            {
                // The unit passed on an optional rout, so canRout is turned off and it may no
                // longer rout.
                mustRoutEvent.routingUnit.canRout = false;
                mustRoutEvent.routingUnit.Refresh();
            }

            mustRoutEvent.Free();

            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }

    public bool Command_AskCanEndRout(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
