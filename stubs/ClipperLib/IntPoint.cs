// Stand-in for ClipperLib's IntPoint (the C# Clipper library the game was built with): a point in integer
// coordinates, as MapView hands it to the clipper. The clipping itself is done by the NuGet package Clipper2.
namespace ClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(double x, double y)
		{
			this.X = (long)x;
			this.Y = (long)y;
		}
	}
}
