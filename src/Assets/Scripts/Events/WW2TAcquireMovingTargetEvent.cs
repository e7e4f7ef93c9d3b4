/*
 * Raises and runs a blocking event for a known enemy stack that leaves a location targeted by a
 * gun's location acquisition. TestAndRaiseEvent inspects a moving stack and queues one event for
 * each matching acquisition. Block then adds a FollowTargetRule and a KeepTargetRule to the
 * current phase once and gives control to acquiredActor. Free removes both rules, unblocks the
 * event and restores the previous actor. The acquisition and the stack's new location are
 * serialized as ids and resolved back to objects in IsInitialized.
 */
using System.Xml.Serialization;
using Color = UnityEngine.Color;

public class WW2TAcquireMovingTargetEvent : WW2TEvent
{
    public int acquiredID; // needed to store Acquired

    /// <summary>
    /// Id of the location the stack moved into; it is serialized in place of the XmlIgnore location
    /// reference.
    /// </summary>
    public int locationID;

    public string acquiredActor;

    [XmlIgnore] public Acquired acquired;
    [XmlIgnore] public Location location;

    private FollowTargetRule followTargetRule;
    private KeepTargetRule keepTargetRule;

    /// <summary>
    /// Guards AddRules so the two rules are added to a phase once; being private, it reads false
    /// again after loading.
    /// </summary>
    private bool haveRulesBeenAdded;

    public WW2TAcquireMovingTargetEvent()
    {
    }

    public WW2TAcquireMovingTargetEvent(bool isBlocking_, string acquiredActor_, string previousActor_,
        Acquired acquired_, Location location_)
        : base(isBlocking_, previousActor_)
    {
        haveRulesBeenAdded = false;
        acquiredActor = acquiredActor_;
        acquired = acquired_;
        acquiredID = acquired.id;
        location = location_;
        locationID = location.id;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        // After deserialization the XmlIgnore references are null, so they are looked up by their
        // stored ids; events built in memory keep the objects passed to the constructor.
        if (acquired == null)
            acquired = (Acquired) ww2t.scenario.GetCounterByID(acquiredID);
        if (location == null)
            location = ww2t.map.GetLocationByID(locationID);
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
            ww2t.scenario.actor = acquiredActor;
            // The event controls are enabled only when the GUI player is the acquiring side.
            vM.Display("EnableEventAcquireMovingTarget", new object[] {ww2t.scenario.actor == ww2t.guiActor});
            vM.Display("ShowActivePlayerColor", null);
        }
    }

    private void AddRules()
    {
        followTargetRule = new FollowTargetRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(followTargetRule);
        keepTargetRule = new KeepTargetRule(ww2t.scenarioPlayer.GetCurrentPhase(), this);
        ww2t.scenarioPlayer.GetCurrentPhase().AddRule(keepTargetRule);
        haveRulesBeenAdded = true;
    }

    public override void Free()
    {
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(followTargetRule);
        ww2t.scenarioPlayer.GetCurrentPhase().RemoveRule(keepTargetRule);
        ww2t.scenarioPlayer.UnblockEvent(this);
        ww2t.scenario.actor = previousActor;
        ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
    }

    public override void Display()
    {
        if (isBlocking)
        {
            var viewEvent = new ViewEvent(location);
            viewEvent.AddLine();
            viewEvent.AddValue("Target Acquisition", Color.white);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(acquiredActor), Color.cyan);
            viewEvent.AddLine();
            viewEvent.AddValue($"For Gun # {acquired.gun.id} in Loc #{location.id}", Color.yellow);
            viewEvent.AddLine();
            ww2t.game.vM.Display("ShowEventColored", new object[] {viewEvent, Game.EVENT_RED});
        }
        hasBeenDisplayed = true;
    }

    /// <summary>
    /// Queues an event when the stack is non-empty, has actually changed location, and the location
    /// it just left carries acquisitions; asFirstEvent chooses QueueEventFirst over QueueEvent.
    /// </summary>
    public static void TestAndRaiseEvent(WW2T ww2t, MovingStack mS, string acquiredActor, string previousActor,
        bool asFirstEvent = false)
    {
        // If the last two locations are the same, the stack has not moved off a location, so
        // nothing is raised.
        if (mS.GetUnits().Count > 0 && mS.GetLastLocation() != mS.GetLocationBeforeLast() &&
            mS.GetLocationBeforeLast().HasAcquired())
        {
            var acquireds = mS.GetLocationBeforeLast().GetAcquireds();
            foreach (var a in acquireds)
            {
                // Only Location acquisitions are considered; Area acquisitions on the same
                // location are skipped.
                if (a.type == AcquiredType.Location)
                {
                    // Only the first unit of the stack is tested, against the infantry that holds
                    // the acquiring gun; each event records the stack's new location, not the one
                    // it left.
                    if (mS.GetUnits()[0].IsKnownEnemy(a.gun.isPossessedByInfantry))
                    {
                        if (asFirstEvent)
                            ww2t.scenario.QueueEventFirst(new WW2TAcquireMovingTargetEvent(WW2TEvent.BLOCKING,
                                acquiredActor, previousActor, a, mS.GetLastLocation()));

                        else
                            ww2t.scenario.QueueEvent(new WW2TAcquireMovingTargetEvent(WW2TEvent.BLOCKING, acquiredActor,
                                previousActor, a, mS.GetLastLocation()));
                    }
                }
            }
        }
    }
}
