/*
 * Base smoke counter whose height and strength are set by subclasses; it registers with its
 * location on initialization and is removed from the location after the base removal.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[XmlInclude(typeof(SmokeGrenade))]
[XmlInclude(typeof(SmokeShell))]
[XmlInclude(typeof(SmokeDrifted))]
public class Smoke : MapCounter
{
    public float height;
    public float strength;

    public Smoke() : base()
    {

    }

    public Smoke(int locationID_) : base()
    {
        locationID = locationID_;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();

        location.AddSmoke(this);
    }

    public override void Remove()
    {
        base.Remove();

        location.RemoveSmoke(this);
    }
}
