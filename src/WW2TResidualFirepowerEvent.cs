/// <summary>
/// Resolves any residual firepower at the stored location when displayed; IsInitialized restores
/// the location from originLocationID. It adds no rules, and Free hands control back to
/// previousActor and refreshes the phase.
/// </summary>
public class WW2TResidualFirepowerEvent : WW2TEvent
{
	public int originLocationID;

	private Location location;

	public WW2TResidualFirepowerEvent()
	{
	}

	public WW2TResidualFirepowerEvent(bool isBlocking_, string previousActor_, Location originLocation_)
		: base(isBlocking_, previousActor_)
	{
		originLocationID = originLocation_.id;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		location = ww2t.map.GetLocationByID(originLocationID);
		hasBeenDisplayed = false;
	}

	public override void Free()
	{
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	public override void Display()
	{
		// When the location has no residual firepower, the event is only marked as displayed.
		if (location.HasResidualFirepower())
		{
			location.GetResidualFirepower().Resolve();
		}
		hasBeenDisplayed = true;
	}
}
