using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Victory condition of a scenario, Test is true if the Scenario Attacker wins
/// </summary>
[XmlInclude(typeof(VictoryConditionControlLocations))]
public abstract class AVictoryConditionBool {

  public abstract bool Test(WW2T ww2t);

  /// <summary>
  /// Locations the victory condition refers to, shown on the map as objectives
  /// </summary>
  public abstract List<Location> GetLocations(WW2T ww2t);
}
