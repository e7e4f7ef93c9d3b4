/*
 * A blocking event that asks the side facing a capitulation to either accept it and win or
 * continue the match. Block adds DontAcceptCapitulationRule and AcceptCapitulationRule to the
 * current phase once and makes the opposing side the actor. Free removes both rules, unblocks the
 * event and restores the previous actor.
 */
using Color = UnityEngine.Color;

public class WW2TConfirmCapitulationEvent : WW2TEvent
{
    public string capitulatingSide;
    /// <summary>
    /// Not set by the constructor; IsInitialized derives it from capitulatingSide, so IsInitialized
    /// must run before Block.
    /// </summary>
    public string actor;

    private DontAcceptCapitulationRule dontAcceptCapitulationRule;
    private AcceptCapitulationRule acceptCapitulationRule;

    private bool haveRulesBeenAdded;

    public WW2TConfirmCapitulationEvent()
    {
    }

    public WW2TConfirmCapitulationEvent(bool isBlocking_, string capitulatingSide_, string previousActor_)
        : base(isBlocking_, previousActor_)
    {
        capitulatingSide = capitulatingSide_;
        haveRulesBeenAdded = false;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        // The actor is always recomputed as the opponent of the capitulating side, overriding any
        // saved value.
        actor = ww2t.scenario.GetOtherSide(capitulatingSide);
        hasBeenDisplayed = false;
    }

    public override void Block()
    {
        if (isBlocking)
        {
            if (!haveRulesBeenAdded)
            {
                AddRules();
            }
            ww2t.scenario.actor = actor;
            // The event controls are enabled only when the GUI player is the side asked to
            // confirm.
            vM.Display("EnableEventConfirmCapitulation", new object[] {actor == ww2t.guiActor});
            vM.Display("ShowActivePlayerColor", null);
        }
    }

    private void AddRules()
    {
        dontAcceptCapitulationRule = new DontAcceptCapitulationRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(dontAcceptCapitulationRule);
        acceptCapitulationRule = new AcceptCapitulationRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(acceptCapitulationRule);
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(dontAcceptCapitulationRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(acceptCapitulationRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    /// <summary>
    /// Unlike the other event displays, this prompt has no map location and is shown whether or not
    /// the event is blocking.
    /// </summary>
    public override void Display()
    {
        var viewEvent = new ViewEvent();
        viewEvent.AddLine();
        viewEvent.AddValue($"Capitulation offered", Color.white);
        viewEvent.AddValue($"by {ww2t.scenario.GetNationalityBySide(capitulatingSide)}", Color.cyan);
        viewEvent.AddLine();
        viewEvent.AddValue($"Confirm and win the match or continue", Color.yellow);
        viewEvent.AddLine();
        ww2t.game.vM.Display("ShowEventColored", new object[] {viewEvent, Game.EVENT_RED});
        hasBeenDisplayed = true;
    }
}
