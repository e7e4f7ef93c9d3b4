/// <summary>
/// Modes the file explorer is opened in: which map, scenario, match or log file operation it
/// serves.
/// </summary>
public enum FileExplorerViewMode {
	LoadMap,
	SaveMapAs,
	LoadScenario,
	LoadMatch,
	SelectScenarioOffline,
	SelectScenarioOnline,
	LoadLog,
	WriteLog,
	SaveMatchAs
}
