/*
 * Trench entrenchment created at the largest capacity preset.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Trench : Entrenchment
{

    public Trench() : base()
    {

    }

    public Trench(int locationID_) : base(locationID_)
    {
        capacity = CAPACITY_3S;
    }

}
