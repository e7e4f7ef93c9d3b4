/// <summary>
/// A flamethrower support weapon built from a SWCapability. HasFirepower returns true in every
/// state. Its malfunction skips the base behaviour: it reports running out of fuel through the
/// holding infantry, so it needs a holder, and then destroys the weapon.
/// </summary>
public class Flamethrower : SupportWeapon
{

    public Flamethrower()
    {

    }

    public Flamethrower(string nationality_, string owner_, SWCapability cap, int locationID_)
    {
        nationality = nationality_;
        setupCondition = SetupCondition.DEFAULT();
        owner = owner_;
        variant = cap.variant;
        fp = cap.fp;
        range = cap.range;
        pp = cap.pp;
        rateOfFire = cap.rateOfFire;
        repairNumber = cap.repairNumber;
        breakdownNumber = cap.breakdownNumber;
        removalNumber = cap.removalNumber;
        locationID = locationID_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool HasFirepower()
    {
        return true;
    }

    public override void Malfunction()
    {
        isPossessedByInfantry.Report(ReportEvent.FT_RAN_OUT_OF_FUEL_ID, id);
        Destroy();
    }
}
