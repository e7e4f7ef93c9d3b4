using System.Collections.Generic;

// cube coordinates of a hex: x is the column, z the row shifted by half the column (odd columns are shifted down), x + y + z = 0
public class HexCubeCoord
{
    public int x, y, z;

    // offsets to the adjacent hex, indexed by Direction
    public static HexCubeCoord[] CUBE_DIRECTIONS = new HexCubeCoord[]
    {
        new HexCubeCoord(0, 1, -1),
        new HexCubeCoord(1, 0, -1),
        new HexCubeCoord(1, -1, 0),
        new HexCubeCoord(0, -1, 1),
        new HexCubeCoord(-1, 0, 1),
        new HexCubeCoord(-1, 1, 0)
    };

    public static Dictionary<HexCubeCoord, Direction> DIRECTIONS = new Dictionary<HexCubeCoord, Direction>()
    {
        { CUBE_DIRECTIONS[(int)Direction.North], Direction.North },
        { CUBE_DIRECTIONS[(int)Direction.NorthEast], Direction.NorthEast },
        { CUBE_DIRECTIONS[(int)Direction.SouthEast], Direction.SouthEast },
        { CUBE_DIRECTIONS[(int)Direction.South], Direction.South },
        { CUBE_DIRECTIONS[(int)Direction.SouthWest], Direction.SouthWest },
        { CUBE_DIRECTIONS[(int)Direction.NorthWest], Direction.NorthWest }
    };

    // from the map's column and row
    public HexCubeCoord(int col, int row)
    {
        x = col;
        z = row - (col - (col & 1)) / 2;
        y = -x - z;
    }

    public HexCubeCoord(int x_, int y_, int z_)
    {
        x = x_;
        y = y_;
        z = z_;
    }

    public static KeyPair GetXYCoords(HexCubeCoord c)
    {
        return new KeyPair(c.x, c.z + (c.x - (c.x & 1)) / 2);
    }

    public static HexCubeCoord ADD(HexCubeCoord a, HexCubeCoord b)
    {
        return new HexCubeCoord(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static HexCubeCoord SUBTRACT(HexCubeCoord a, HexCubeCoord b)
    {
        return new HexCubeCoord(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static HexCubeCoord SCALE(HexCubeCoord a, int k)
    {
        return new HexCubeCoord(a.x * k, a.y * k, a.z * k);
    }

    public static float DISTANCE(HexCubeCoord a, HexCubeCoord b)
    {
        return (System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y) + System.Math.Abs(a.z - b.z)) / 2f;
    }

    public static List<HexCubeCoord> NEIGHBOURS(HexCubeCoord c)
    {
        return RING(c, 1);
    }

    // all coordinates at the given distance: start at the SouthWest corner and walk clockwise along the six edges
    public static List<HexCubeCoord> RING(HexCubeCoord center, int radius)
    {
        List<HexCubeCoord> ring = new List<HexCubeCoord>();
        HexCubeCoord c = ADD(center, SCALE(CUBE_DIRECTIONS[(int)Direction.SouthWest], radius));
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < radius; j++)
            {
                ring.Add(c);
                c = ADD(c, CUBE_DIRECTIONS[i]);
            }
        }
        return ring;
    }

    public override bool Equals(object obj)
    {
        HexCubeCoord c = obj as HexCubeCoord;
        return c != null && c.x == x && c.y == y && c.z == z;
    }

    public override int GetHashCode()
    {
        return (x * 397) ^ z;
    }
}
