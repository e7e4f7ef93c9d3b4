/// <summary>
/// Whether the inspector hex view shows properties, off or on.
/// </summary>
public enum InspectorHexViewMode {
	PropertiesOff,
	PropertiesOn
}
