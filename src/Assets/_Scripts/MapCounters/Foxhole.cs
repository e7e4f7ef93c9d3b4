/*
 * Foxhole entrenchment that starts at the smallest capacity and grows one preset per call,
 * stopping at the largest.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class Foxhole : Entrenchment
{

    public Foxhole() : base()
    {

    }

    public Foxhole(int locationID_) : base(locationID_)
    {
        capacity = CAPACITY_1S;
    }

    public void IncreaseCapacity()
    {
        if (capacity.Equals(CAPACITY_1S))
        {
            capacity = CAPACITY_2S;
        }
        else if (capacity.Equals(CAPACITY_2S))
        {
            capacity = CAPACITY_3S;
        }
    }

}
