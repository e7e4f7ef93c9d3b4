/*
 * A demolition charge support weapon placed in two steps. Place records the target location, marks
 * the charge as intended to be placed and adds a PlacedDC counter to the scenario. SetOperably
 * later removes that counter, moves the charge to the target location and drops it from its
 * carrier. If the charge is dropped while placement is still intended, the placement is aborted
 * and the PlacedDC counter is removed.
 */
using System.Xml.Serialization;
using UnityEngine;

public class DemolitionCharge : SupportWeapon
{

    public bool isOperablyPlaced;
    public bool isIntendedToPlace;

    /// <summary>
    /// Id of the target location rather than a reference, so it survives serialization; SetOperably
    /// resolves it through the map.
    /// </summary>
    public int placedLocation;

    public bool ownerWasCX;
    public bool ownerWasElite;
    public bool dcWasCaptured;

    [XmlIgnore]
    public PlacedDC placedDC;

    public DemolitionCharge()
    {

    }

    public DemolitionCharge(string nationality_, string owner_, SWCapability cap, int locationID_)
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

    public void SetPlacedDC(PlacedDC placedDC_)
    {
        placedDC = placedDC_;
    }

    public void RemovePlacedDC()
    {
        placedDC = null;
    }

    public void Place(Location l)
    {
        placedLocation = l.id;
        // While this flag is set, any drop of the charge aborts the placement in DropFromInfantry.
        isIntendedToPlace = true;
        Report(ReportEvent.DC_PLACING_ID);
        placedDC = new PlacedDC(l, this);
        ww2t.scenario.AddCounter(placedDC);
    }

    public void SetOperably()
    {
        isIntendedToPlace = false;
        isOperablyPlaced = true;
        ww2t.scenario.RemoveCounter(placedDC);
        SetLocation(ww2t.map.GetLocationByID(placedLocation));
        Report(ReportEvent.DC_OPERABLY_PLACED_ID);

        // Runs after isIntendedToPlace is cleared, so the DropFromInfantry override treats this as
        // a normal drop and not as an aborted placement.
        DropFromInfantry();
    }

    public override void DropFromInfantry()
    {
        if (isIntendedToPlace)
        {
            AbortPlacementOperation();
        }
        base.DropFromInfantry();
    }

    public void AbortPlacementOperation()
    {
        isIntendedToPlace = false;
        ww2t.scenario.RemoveCounter(placedDC);
       Report(ReportEvent.DC_OPERABLY_PLACED_ABORTED_ID);
    }
}
