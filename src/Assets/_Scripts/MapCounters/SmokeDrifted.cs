/*
 * Smoke that drifted from a smoke shell into another location, at strength 2 and the shell's
 * height. After loading it finds the shell by id and registers with it. It draws nothing itself;
 * the shell's drift animation moves toward it.
 */
using UnityEngine;
using System.Xml.Serialization;

public class SmokeDrifted : Smoke
{
    public int originalSmokeID;

    private SmokeShell originalSmoke;

    public SmokeDrifted() : base()
    {

    }

    public SmokeDrifted(int locationID_, SmokeShell originalSmoke_) : base()
    {
        originalSmoke = originalSmoke_;
        originalSmokeID = originalSmoke.id;

        locationID = locationID_;

        strength = 2;
        height = originalSmoke.height;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();

        if (originalSmoke == null)
        {
            originalSmoke = (SmokeShell)ww2t.scenario.GetCounterByID(originalSmokeID);
        }
        originalSmoke.AddDriftedSmoke(this);
    }

    public override void Refresh()
    {
        // don't display the smoke!
    }
}
