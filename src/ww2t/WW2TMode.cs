/// <summary>
/// The program's mode; WriteLogFileRule allows writing only in Scenario.
/// </summary>
public enum WW2TMode
{
    Undetermined,
    ScenarioPlayer,
    Scenario,
    MapEditor,
    ScenarioEditor,
    Dialog
}
