using System;
using System.Collections.Generic;

// Orders keys from high to low in a SortedList, allowing duplicate keys (equal keys never compare as equal)
public class DuplicateKeyComparerHighToLow<T> : IComparer<T> where T : IComparable
{
    public int Compare(T x, T y)
    {
        int result = y.CompareTo(x);
        // Never returns 0, so a SortedList keeps equal keys as separate entries. Lookups by key
        // then never match.
        return result == 0 ? 1 : result;
    }
}
