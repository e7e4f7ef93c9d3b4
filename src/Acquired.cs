/*
 * Ties a gun to a location as a map counter with a DRM that starts at -1 and can be set to -2. The
 * type and gun are stored as ids for XML. After loading, the counter rebuilds both from those ids
 * and registers itself with the location and the gun. Remove undoes both links.
 */
using System.Xml.Serialization;

public class Acquired : MapCounter
{
    public int typeID;
    public int gunID;
    public int drm;

    [XmlIgnore] public AcquiredType type;
    [XmlIgnore] public Gun gun;

    // --- constructor ---

    public Acquired()
    {
    }

    public Acquired(Location location_, AcquiredType type_, Gun gun_) : base()
    {
        this.locationID = location_.id;
        this.type = type_;
        this.typeID = (int)this.type;
        this.gun = gun_;
        this.gunID = this.gun.id;
        this.drm = -1;
    }

    // --- AbstractFact ---

    public override void IsInitialized()
    {
        // Must run first: the base call resolves location from locationID, and the AddAcquired
        // call below uses it.
        base.IsInitialized();
        this.type = (AcquiredType)typeID;
        this.location.AddAcquired(this);
        if (this.gun == null)
        {
            this.gun = (Gun)this.ww2t.scenario.GetCounterByID(gunID);
        }
        this.gun.SetAcquired(this);
    }

    public override void Remove()
    {
        this.location.RemoveAcquired(this);
        this.gun.RemoveAcquired();
        base.Remove();
    }

    // --- public ---

    public void IncreaseDRM()
    {
        this.drm = -2;
    }
}
