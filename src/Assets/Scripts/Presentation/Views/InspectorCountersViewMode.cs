/// <summary>
/// Four inspector modes; Off is value 0, the enum's default.
/// </summary>
public enum InspectorCountersViewMode {
	Off,
	Counters,
	Properties,
	Report
}
