// hexside directions of a hex, clockwise from North (Map.ALL_DIRECTIONS, Map.ROTATIONS in steps of 60 degrees)
public enum Direction
{
    North,
    NorthEast,
    SouthEast,
    South,
    SouthWest,
    NorthWest
}
