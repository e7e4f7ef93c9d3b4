using System;
using System.Collections.Generic;

// Orders keys from low to high in a SortedList, allowing duplicate keys (equal keys never compare as equal)
public class DuplicateKeyComparerLowToHigh<T> : IComparer<T> where T : IComparable
{
	public int Compare(T x, T y)
	{
		int result = x.CompareTo(y);
		return result == 0 ? 1 : result;
	}
}
