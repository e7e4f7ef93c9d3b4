/*
 * A blocking event that holds play until the stored actor deals with abandoning support weapons
 * for one infantry counter that must rout. Block adds an AbandonSWRule to the current phase the
 * first time it runs, hands the turn to the actor and enables the matching GUI. Free removes that
 * rule, unblocks the event, restores the previous actor and refreshes the phase. The infantry is
 * kept both as a reference and as an id, because only the id is serialized; IsInitialized rebuilds
 * the reference from the id after loading.
 */
using System.Xml.Serialization;
using Color = UnityEngine.Color;

public class WW2TAbandonSWEvent : WW2TEvent
{
    public string actor;

    public int infantryID; // needed to store the infantry

    [XmlIgnore]
    public Infantry infantry;

    private AbandonSWRule abandonSWRule;

    /// <summary>
    /// Guards AddRules so repeated Block calls never add a second rule to the phase; being private,
    /// it is not written by the XML serializer and reads false after loading.
    /// </summary>
    private bool haveRulesBeenAdded;

    public WW2TAbandonSWEvent()
    {
    }

    public WW2TAbandonSWEvent(bool isBlocking_, string previousActor_, Infantry infantry_)
        : base(isBlocking_, previousActor_)
    {
        haveRulesBeenAdded = false;
        actor = previousActor_;
        infantry = infantry_;
        infantryID = infantry.id;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        if (infantry == null) // this infantry relates to a former SCEN file and was not re-recorded with IDs
            infantry = (Infantry) ww2t.scenario.GetCounterByID(infantryID);
        // Reset on every initialization so the event counts as not yet shown.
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
            vM.Display("EnableEventAbandonSW", new object[] {ww2t.scenario.actor == ww2t.guiActor});
            vM.Display("ShowActivePlayerColor", null);
        }
    }

    private void AddRules()
    {
        abandonSWRule = new AbandonSWRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(abandonSWRule);
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(abandonSWRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display()
    {
        if (isBlocking)
        {
            var viewEvent = new ViewEvent(infantry.location);
            viewEvent.AddLine();
            viewEvent.AddValue("Abandon SW(s) in order to Rout", Color.white);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.cyan);
            viewEvent.AddLine();
            viewEvent.AddValue("Infantry # " + infantry.id, Color.yellow);
            ww2t.game.vM.Display("ShowEventColored", new object[] {viewEvent, Game.EVENT_RED});
            hasBeenDisplayed = true;
        }
        hasBeenDisplayed = true;
    }
}
