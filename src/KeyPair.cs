// a pair of ints (ids, row/column, x/y) compared by value, e.g. as dictionary key or in List.Contains
public class KeyPair
{
    public int x;
    public int y;

    public KeyPair()
    {
    }

    public KeyPair(int x_, int y_)
    {
        x = x_;
        y = y_;
    }

    public override bool Equals(object obj)
    {
        KeyPair k = obj as KeyPair;
        return k != null && k.x == x && k.y == y;
    }

    /// <summary>
    /// Multiplying x by 397 before the xor keeps (1,2) and (2,1) apart: 399 versus 795. The fields
    /// are public, so changing x or y while an instance is a dictionary key makes it unfindable.
    /// </summary>
    public override int GetHashCode()
    {
        return (x * 397) ^ y;
    }
}
