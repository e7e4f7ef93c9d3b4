/// <summary>
/// Whether the hex builder view has a location selected.
/// </summary>
public enum HexBuilderViewMode {
	None,
	LocationSelected
}
