/// <summary>
/// An on/off switch with two values, Off first (0) and On (1).
/// </summary>
public enum InspectorCloseCombatViewMode
{
    Off,
    On
}
