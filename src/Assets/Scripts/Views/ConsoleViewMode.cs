/// <summary>
/// Whether the console view is hidden or shown.
/// </summary>
public enum ConsoleViewMode {
    Hidden,
    Visible
}
