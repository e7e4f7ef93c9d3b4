/*
 * Base class for weapons that infantry can carry. It tracks possession, malfunction, destruction,
 * fire flags and an optional covered arc. Possession is stored twice: the serialized isPossessedBy
 * id and the non-serialized isPossessedByInfantry reference, which AssignToInfantry restores after
 * loading. The recover, drop and transfer methods keep both copies in step and also update the
 * holder's own weapon list. Destroy drops a held weapon first, then records it as destroyed and
 * removes it from selection and from the scenario.
 */
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(Gun))]
[XmlInclude(typeof(SupportWeapon))]

public class Weapon : PlayerCounter
{
    public string variant;
    public int rateOfFire;

    public int breakdownNumber;
    public bool isMalfunctioned;

    public bool isBoundingFire;

    public bool isDestroyed;

    public int repairNumber;
    public int removalNumber;

    public bool isPossessed;
    public int isPossessedBy;

    public bool hasPrepFired;
    public bool hasFirstFired;
    public bool hasFinalFired;

    public CoveredArc coveredArc;

    public int facingChanged;

    [XmlIgnore] public Infantry isPossessedByInfantry;

    public Weapon()
    {
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        // A weapon type with a covered arc gets an arc facing South when none was saved, and each
        // arc is then initialized with the game and this weapon.
        if (HasCoveredArc())
        {
            if (coveredArc == null)
            {
                coveredArc = new CoveredArc(CADirection.South, this, ww2t);
            }
            coveredArc.Initialize(ww2t, this);
        }

        AssignToInfantry();
    }

    public void AssignToInfantry()
    {
        if (isPossessed)
        {
            // Looks the holder up by its saved id and registers this weapon in the holder's list.
            isPossessedByInfantry = (Infantry) ww2t.GetCounterByID(isPossessedBy);
            isPossessedByInfantry.AddWeapon(this);
        }
    }

    public void RecoverByInfantry(Infantry infantry)
    {
        isPossessed = true;
        owner = infantry.owner;
        isPossessedBy = infantry.id;
        isPossessedByInfantry = infantry;
        isPossessedByInfantry.AddWeapon(this);
        Report(ReportEvent.WEAPON_RECOVERED_ID, isPossessedByInfantry.id);
        Refresh();
    }

    public virtual void DropFromInfantry()
    {
        // Requires a current holder; the report is made before the holder is cleared because it
        // uses the holder's id.
        Report(ReportEvent.WEAPON_DROPPED_ID, isPossessedByInfantry.id);
        isPossessedByInfantry.RemoveWeapon(this);
        isPossessed = false;
        // -1 marks "no holder" in the serialized id.
        isPossessedBy = -1;
        isPossessedByInfantry = null;
        Refresh();
    }

    public void TransferFromInfantryToInfantry(Infantry infantry)
    {
        isPossessed = true;
        // A null previous holder is allowed, so this also works for a weapon with no current
        // holder.
        if (isPossessedByInfantry != null)
            isPossessedByInfantry.RemoveWeapon(this);
        isPossessedBy = infantry.id;
        owner = infantry.owner;
        isPossessedByInfantry = infantry;
        isPossessedByInfantry.AddWeapon(this);
        Report(ReportEvent.WEAPON_TRANSFERED_ID, isPossessedByInfantry.id);
        Refresh();
    }

    public void Destroy()
    {
        // Dropping first lets subclass overrides cancel acquisitions, fire lanes or placements
        // before the weapon is removed.
        if (isPossessed)
            DropFromInfantry();

        isDestroyed = true;
        ww2t.scenario.TrackDestroyedWeapon(this);
        ww2t.selection.DeselectCounterOnRemove(this);
        ww2t.scenario.RemoveCounter(this);
    }

    public virtual bool HasCoveredArc()
    {
        return false;
    }

    public virtual void Malfunction()
    {
        Report(ReportEvent.WEAPON_MALFUNCTIONED_ID);
        var rE = new ViewEvent(location);
        rE.AddLine();
        rE.AddValue(this.GetType() + " malfunctioned ");
        rE.AddValue(ww2t.scenario.GetNationalityBySide(owner), Color.blue);
        rE.AddLine();
        rE.AddValue("# " + id);
        rE.AddLine();
        vM.Display("ShowEvent",
            new object[]
            {
                rE
            });
        isMalfunctioned = true;
        Refresh();
    }

    public virtual void Repair()
    {
        isMalfunctioned = false;
        Report(ReportEvent.WEAPON_REPAIRED_ID);
        Refresh();
    }

    public override int GetSorting()
    {
        // Weapons held by concealed infantry sort 3000 below their base value; for example, a base
        // of 5000 becomes 2000.
        if (isPossessed && isPossessedByInfantry != null && isPossessedByInfantry.IsConcealed())
            return base.GetSorting() - 3000;

        return base.GetSorting();
    }
}
