// Stand-in for ClipperLib's Clipper: collects subject and clip paths and hands the clipping on to the NuGet
// package Clipper2 (Clipper2Lib.Clipper64).
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
	public class Clipper
	{
		private Paths64 subjects = new Paths64();
		private Paths64 clips = new Paths64();

		public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
		{
			Path64 p = new Path64(path.Count);
			foreach (IntPoint ip in path)
			{
				p.Add(new Point64(ip.X, ip.Y));
			}
			(polyType == PolyType.ptSubject ? subjects : clips).Add(p);
			return true;
		}

		public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
		{
			Clipper64 clipper = new Clipper64();
			clipper.AddSubject(subjects);
			clipper.AddClip(clips);
			Paths64 result = new Paths64();
			// Always intersects, ignoring clipType, unlike ClipperLib, which applies the clip
			// operation that clipType names.
			bool ok = clipper.Execute(Clipper2Lib.ClipType.Intersection, FillRule.EvenOdd, result);
			solution.Clear();
			foreach (Path64 p in result)
			{
				List<IntPoint> path = new List<IntPoint>(p.Count);
				foreach (Point64 pt in p)
				{
					path.Add(new IntPoint(pt.X, pt.Y));
				}
				solution.Add(path);
			}
			return ok;
		}
	}
}
