/*
 * Holds the state of an ordnance gun: caliber and barrel data, limbering and emplacement,
 * ammunition and target-type choices, depletion values and an optional acquisition counter. The
 * integer ammo and target codes match the positions of the AMMO_TYPES and TARGET_TYPES arrays and
 * are the values of the two name-to-id dictionaries, so a name maps to a code and a code indexes
 * back to the name. IsInitialized copies the saved ammo and target type into the non-serialized
 * wouldBe fields. The acquisition reference is not serialized and is set and cleared through
 * SetAcquired and RemoveAcquired.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(InfantryHowitzer))]
public class Gun : Weapon
{

    /// <summary>
    /// These -1 sentinels lie outside the 0–6 ammo codes and the 0–2 target codes below.
    /// </summary>
    public static int RANGE_NO_LIMIT = -1;

    public static int AMMO_NOT_USED = -1;

    public static int NO_ACQUISITION = -1;

    public static int BARREL_LENGTH_SHORT = 0;
    public static int BARREL_LENGTH_NORMAL = 1;
    public static int BARREL_LENGTH_LONG = 2;
    public static int BARREL_LENGTH_EXTRA_LONG = 3;

    public static int TARGET_SIZE_SMALL = 0;
    public static int TARGET_SIZE_NORMAL = 1;
    public static int TARGET_SIZE_LARGE = 2;

    public static int AMMO_HE = 0;
    public static int AMMO_AP = 1;
    public static int AMMO_APHE = 2;
    public static int AMMO_APCR = 3;
    public static int AMMO_APDS = 4;
    public static int AMMO_HEAT = 5;
    public static int AMMO_SMOKE = 6;

    public static int TARGET_INFANTRY = 0;
    public static int TARGET_VEHICLE = 1;
    public static int TARGET_AREA = 2;

    public static string AMMO_TYPE_HE = "HE";
    public static string AMMO_TYPE_AP = "AP";
    public static string AMMO_TYPE_APHE = "AP as HE";
    public static string AMMO_TYPE_APCR = "APCR";
    public static string AMMO_TYPE_APDS = "APDS";
    public static string AMMO_TYPE_HEAT = "HEAT";
    public static string AMMO_TYPE_SMOKE = "Smoke";

    public static string TARGET_TYPE_INFANTRY = "Infantry";
    public static string TARGET_TYPE_VEHICLE = "Vehicle";
    public static string TARGET_TYPE_AREA = "Area";

    /// <summary>
    /// Keyed by Type.ToString(), which gives the namespace-qualified type name.
    /// </summary>
    public static Dictionary<string, string> GUN_TYPES = new Dictionary<string, string>()
    {
        {typeof(InfantryHowitzer).ToString(), "INF"}
    };

    /// <summary>
    /// Indexed by the AMMO_* and TARGET_* codes: AMMO_APHE is 2, and AMMO_TYPES[2] is "AP as HE".
    /// </summary>
    public static string[] AMMO_TYPES = {AMMO_TYPE_HE, AMMO_TYPE_AP, AMMO_TYPE_APHE, AMMO_TYPE_APCR, AMMO_TYPE_APDS, AMMO_TYPE_HEAT, AMMO_TYPE_SMOKE};
    public static string[] TARGET_TYPES = {TARGET_TYPE_INFANTRY, TARGET_TYPE_VEHICLE, TARGET_TYPE_AREA};

    public float caliber;
    public float limberedCaliberSize;
    public int barrelLength;
    public bool canFireAP;
    public bool canFireHE;
    public bool isLimbered;
    public bool isEmplaced;
    public int rangeMin;
    public int rangeMax;

    public int manhandlingNumber;
    public int targetSize;
    public float ifeFP;

    public bool isQSU;

    public bool isNT;

    public bool hasIntensiveFired;
    public bool hasChangedCA;

    public int heatDepletion;
    public int smokeDepletion;
    public int apcrDepletion;
    public int apdsDepletion;

    /// <summary>
    /// Inverse of AMMO_TYPES: AMMO_NAME_TO_ID["APCR"] gives 3, and AMMO_TYPES[3] gives "APCR" back.
    /// </summary>
    public static Dictionary<string, int> AMMO_NAME_TO_ID = new Dictionary<string, int>()
    {
        {AMMO_TYPE_HE, AMMO_HE},
        {AMMO_TYPE_AP, AMMO_AP},
        {AMMO_TYPE_APHE, AMMO_APHE},
        {AMMO_TYPE_APCR, AMMO_APCR},
        {AMMO_TYPE_APDS, AMMO_APDS},
        {AMMO_TYPE_HEAT, AMMO_HEAT},
        {AMMO_TYPE_SMOKE, AMMO_SMOKE}
    };

    public static Dictionary<string, int> TARGET_NAME_TO_ID = new Dictionary<string, int>()
    {
        {TARGET_TYPE_INFANTRY, TARGET_INFANTRY},
        {TARGET_TYPE_VEHICLE, TARGET_VEHICLE},
        {TARGET_TYPE_AREA, TARGET_AREA}
    };

    public int ammo;
    public int targetType;
    public int lastAmmoUsed;

    /// <summary>
    /// Not serialized; IsInitialized sets them equal to the saved ammo and targetType.
    /// </summary>
    [XmlIgnore]
    public int wouldBeAmmo;
    [XmlIgnore]
    public int wouldBeTargetType;

    [XmlIgnore]
    public Acquired acquired;

    public Gun()
    {

    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        wouldBeAmmo = ammo;
        wouldBeTargetType = targetType;
    }

    /// <summary>
    /// A limbered gun reports limberedCaliberSize in place of its caliber.
    /// </summary>
    public float GetCaliber()
    {
        if (isLimbered)
            return limberedCaliberSize;

        return caliber;
    }

    public override bool HasCoveredArc()
    {
        return true;
    }

    /// <summary>
    /// Sets the current ammo and the last-used ammo together, so the two are equal after every
    /// call.
    /// </summary>
    public void UseAmmo(int ammo_)
    {
        ammo = ammo_;
        lastAmmoUsed = ammo;
    }

    public void SetAcquired(Acquired acquired_)
    {
        acquired = acquired_;
    }

    /// <summary>
    /// Removes the acquired counter from the scenario and reports the loss, but this method does
    /// not itself null the acquired field; RemoveAcquired does that.
    /// </summary>
    public void RemoveAcquisition()
    {
        if (HasAcquired())
        {
            ww2t.scenario.RemoveCounter(acquired);
            Report(ReportEvent.TARGET_ACQUIRED_LOST_ID);
        }
    }


    public void RemoveAcquired()
    {
        acquired = null;
    }

    public bool HasAcquired()
    {
        return (acquired != null);
    }

    public Acquired GetAcquired()
    {
        return acquired;
    }

    /// <summary>
    /// A Location acquisition matches one exact location, while HasHexAcquired matches an Area
    /// acquisition anywhere in the same hex.
    /// </summary>
    public bool HasLocationAcquired(Location l)
    {
        return (acquired != null && acquired.type == AcquiredType.Location && acquired.location == l);
    }

    public bool HasHexAcquired(Hex h)
    {
        return (acquired != null && acquired.type == AcquiredType.Area && acquired.location.hex == h);
    }

    /// <summary>
    /// The acquisition is removed before the base drop, so it is reported while the gun still has
    /// its holder.
    /// </summary>
    public override void DropFromInfantry()
    {
        RemoveAcquisition();
        base.DropFromInfantry();
    }

    public bool IsEmplaced()
    {
        return isEmplaced;
    }

    public void Emplace()
    {
        isEmplaced = true;
        Report(ReportEvent.EMPLACED_ID);
    }

    public void UnEmplace()
    {
        isEmplaced = false;
        Report(ReportEvent.UNEMPLACED_ID);
    }

    /// <summary>
    /// A gun is emplaced only when a Crew holds it on terrain that is neither Road nor Bridge; in
    /// every other case it is unemplaced. Emplace and UnEmplace run only when the state changes, so
    /// each transition is reported once. isPossessed is tested before the holder is dereferenced.
    /// </summary>
    public void UpdateEmplacementStatus()
    {
        if(!location.terrain.Is(typeof (Road))
          && !location.terrain.Is(typeof (Bridge))
          && isPossessed && isPossessedByInfantry.Is(typeof (Crew)))
        {
            if (!IsEmplaced())
                Emplace();
        }
        else
        {
            if(IsEmplaced())
                UnEmplace();
        }
    }
}
