/*
 * Counts how many of the configured location IDs exist on the map and are controlled by the
 * scenario attacker, and wins when that count reaches numberOfLocations. GetLocations skips IDs
 * missing from the map, so they never count. With numberOfLocations 0, Test is always true.
 */
using System.Collections.Generic;

/// <summary>
/// Scenario Attacker wins if it controls at least numberOfLocations of the given locations
/// </summary>
public class VictoryConditionControlLocations: AVictoryConditionBool {

  public List<int> locationIDs;
  public int numberOfLocations;

  public VictoryConditionControlLocations() {
    locationIDs = new List<int>();
  }

  public override bool Test(WW2T ww2t) {
    int controlled = 0;
    foreach (Location l in GetLocations(ww2t)) {
      if (l.IsControlledBy(Scenario.SCENARIO_ATTACKER)) {
        controlled++;
      }
    }
    return controlled >= numberOfLocations;
  }

  public override List<Location> GetLocations(WW2T ww2t) {
    List<Location> locations = new List<Location>();
    foreach (int locationID in locationIDs) {
      Location l = ww2t.map.GetLocationByID(locationID);
      if (l != null) {
        locations.Add(l);
      }
    }
    return locations;
  }
}
