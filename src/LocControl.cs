// control of a location, saved in the scenario (Scenario.locationControl)
public class LocControl
{
    public int loc;
    public string side;
    public bool byDummyUnit;

    public LocControl()
    {
    } //needed for serialization

    public LocControl(int loc_, string side_)
    {
        loc = loc_;
        side = side_;
    }

    public void SetControl(string side_, bool byDummyUnit_)
    {
        side = side_;
        byDummyUnit = byDummyUnit_;
    }

    // a Dummy unit cannot keep control: the location goes back to the other side
    public void RemoveDummyControl(WW2T ww2t)
    {
        side = ww2t.scenario.GetOtherSide(side);
        byDummyUnit = false;
        Location l = ww2t.map.GetLocationByID(loc);
        if (l != null)
        {
            l.SetControl(side);
        }
    }
}
