/// <summary>
/// Environmental condition (EC) of the scenario
/// </summary>
public enum ECCondition {
  Moderate
}
