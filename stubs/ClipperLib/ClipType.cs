// Stand-in for ClipperLib's ClipType: the clipping operation (only the intersection is used by the game).
namespace ClipperLib
{
	/// <summary>
	/// Clipper's ClipType also has ctUnion, ctDifference and ctXor.
	/// </summary>
	public enum ClipType { ctIntersection }
}
