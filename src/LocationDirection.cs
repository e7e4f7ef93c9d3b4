// direction from one location to another: the six hex directions (same values as Direction), or within the same hex
public enum LocationDirection
{
    North,
    NorthEast,
    SouthEast,
    South,
    SouthWest,
    NorthWest,
    /// <summary>
    /// Values from Same onward have no Direction counterpart.
    /// </summary>
    Same,
    Up,
    Down
}
