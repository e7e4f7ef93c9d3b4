// covered arc of a weapon: the six hex directions (same values as Direction), or up/down a stairwell
public enum CADirection
{
    North,
    NorthEast,
    SouthEast,
    South,
    SouthWest,
    NorthWest,
    /// <summary>
    /// Up and Down follow the six hex directions, so their values are 6 and 7.
    /// </summary>
    Up,
    Down
}
