/// <summary>
/// Lets the revealing player decline a pending reveal. Test passes only when the base test passes
/// and the actor is the event's revealingActor, and Test_UI turns that into the Skip Reveal
/// button's state and tooltip. Command_DontRevealUnit logs that the unit stays concealed and frees
/// the reveal event. IsAnyEventBlocking reports nothing blocking while this rule's own reveal event
/// is the blocking one, so the rule stays usable while that event holds play.
/// </summary>
public class DontRevealUnitRule : AbstractPhaseRule
{
    private WW2TRevealUnitEvent revealUnitEvent;

    public DontRevealUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        revealUnitEvent = (WW2TRevealUnitEvent)ww2tEvent_;
    }

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Skip Reveal" });
            tooltip = "Do not reveal a Unit: the Enemy Unit stays concealed";
        }
        else
            vM.Display("DisableButton", new object[] { "Skip Reveal" });
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo && actor != revealUnitEvent.revealingActor)
        {
            tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
            canDo = false;
        }
        return canDo;
    }

    public override bool IsAnyEventBlocking()
    {
        if (ww2t.scenarioPlayer.GetBlockingEvent() == revealUnitEvent)
            return false;
        return true;
    }

    public bool Command_DontRevealUnit(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Log("No Unit revealed, Enemy Unit #" + revealUnitEvent.unitToUnconceal.id + " stays concealed");
            revealUnitEvent.Free();
        }
        else
            Log();
        return canDo;
    }

    public bool Command_AskCanDontRevealUnit(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
