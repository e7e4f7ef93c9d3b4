/*
 * A blocking event that hands control to one side until it has assigned the SMCs in close combat
 * at one location. Block adds AssignSMCToCCMMCRule and LockCCSMCRule to the current phase the
 * first time it runs and switches the scenario actor. Free removes both rules, unblocks the event
 * and restores the previous actor. Only the location's id is stored, and Display looks the
 * location up again each time it draws the prompt.
 */
using Color = UnityEngine.Color;

public class WW2TAssignCCSMCEvent : WW2TEvent
{
    /// <summary>
    /// Kept as an id rather than a reference, so IsInitialized has nothing to resolve.
    /// </summary>
    public int locationID;

    public string actor;

    private AssignSMCToCCMMCRule assignSMCTOCCMMCRule;
    private LockCCSMCRule lockCCSMCRule;

    /// <summary>
    /// Guards AddRules so the two rules are added once; being private, it reads false again after
    /// loading.
    /// </summary>
    private bool haveRulesBeenAdded;

    public WW2TAssignCCSMCEvent()
    {
    }

    public WW2TAssignCCSMCEvent(bool isBlocking_, string previousActor_, string actor_, Location location_)
        : base(isBlocking_, previousActor_)
    {
        haveRulesBeenAdded = false;
        actor = actor_;
        locationID = location_.id;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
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
            // The event controls are enabled only when the GUI player is the actor just set.
            vM.Display("EnableEventAssignCCSMC", new object[] {ww2t.scenario.actor == ww2t.guiActor});
            vM.Display("ShowActivePlayerColor", null);
        }
    }

    private void AddRules()
    {
        assignSMCTOCCMMCRule = new AssignSMCToCCMMCRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(assignSMCTOCCMMCRule);
        lockCCSMCRule = new LockCCSMCRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(lockCCSMCRule);
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(assignSMCTOCCMMCRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(lockCCSMCRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display()
    {
        if (isBlocking)
        {
            var location = ww2t.map.GetLocationByID(locationID);
            var viewEvent = new ViewEvent(location);
            viewEvent.AddLine();
            viewEvent.AddValue("Assign Close Combat SMC", Color.white);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
            viewEvent.AddLine();
            viewEvent.AddValue("Assign all SMC in CCs in Loc #" + locationID, Color.yellow);
            ww2t.game.vM.Display("ShowEventColored", new object[] {viewEvent, Game.EVENT_RED});
        }
        hasBeenDisplayed = true;
    }
}
