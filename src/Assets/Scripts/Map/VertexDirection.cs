// vertices of a hex, clockwise from NorthWest: vertex d is the first vertex of hexside d (Map.VERTEX_DIRECTIONS)
public enum VertexDirection
{
    NorthWest,
    NorthEast,
    East,
    SouthEast,
    SouthWest,
    West
}
