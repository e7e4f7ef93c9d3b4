/*
 * Base type for counters placed on the map; the XmlInclude list lets the XML serializer handle
 * each listed subclass through this type.
 */
using UnityEngine;
using System.Xml.Serialization;

[XmlInclude(typeof(Rubble))]
[XmlInclude(typeof(Acquired))]
[XmlInclude(typeof(SetupArea))]
[XmlInclude(typeof(Entrenchment))]
[XmlInclude(typeof(Smoke))]
[XmlInclude(typeof(FireLaneResidualFirepower))]
[XmlInclude(typeof(ResidualFirepower))]
public class MapCounter : Counter
{

    public MapCounter() : base()
    {
        
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

}
