/// <summary>
/// Environmental conditions of a scenario: EC, wind force and the direction the wind blows to
/// </summary>
public class EnvironmentalConditions: AbstractFact {

  public ECCondition condition;
  public Direction windDirection;
  public WindForce windForce;
  public bool hasWindGusts;

  public EnvironmentalConditions() {
  }

  public EnvironmentalConditions(ECCondition condition_, Direction windDirection_, WindForce windForce_) {
    condition = condition_;
    windDirection = windDirection_;
    windForce = windForce_;
  }

  /// <summary>
  /// True if the wind blows in the given direction
  /// </summary>
  public bool IsDownwindDirection(Direction direction) {
    return windForce != WindForce.NoWind && direction == windDirection;
  }

  /// <summary>
  /// Wind change DR at the start of a Rally Phase: an original 12 raises the wind force by one (heavy winds gust instead),
  /// an original 2 lowers it, other doubles bring gusts while the wind blows. A rising wind gets its direction by dr.
  /// </summary>
  public void ProbeWindChange() {
    DiceRoll dr = ww2t.dice.Roll(2, 1, 6);
    if (dr.sum == 12) {
      if (windForce == WindForce.HeavyWinds) {
        hasWindGusts = true;
      } else {
        if (windForce == WindForce.NoWind) {
          windDirection = (Direction)(ww2t.dice.Roll(1, 1, 6).sum - 1);
        }
        windForce++;
      }
    } else if (dr.sum == 2 && windForce != WindForce.NoWind) {
      windForce--;
    } else if (dr.isDoubles && windForce != WindForce.NoWind) {
      hasWindGusts = true;
    }
    vM.Log("Wind change DR " + dr.sum + ": " + windForce + (windForce == WindForce.NoWind ? "" : "->" + windDirection) + (hasWindGusts ? ", gusts" : ""));
  }
}
