/// <summary>
/// Force of the wind in the scenario's environmental conditions
/// </summary>
public enum WindForce {
  NoWind,
  MildBreeze,
  HeavyWinds
}
