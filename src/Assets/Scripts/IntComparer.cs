using System.Collections.Generic;

// Orders int keys ascending (e.g. the counters of a hex by their ID)
public class IntComparer : IComparer<int>
{
    public int Compare(int x, int y)
    {
        return x.CompareTo(y);
    }
}
