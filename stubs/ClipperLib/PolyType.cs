// Stand-in for ClipperLib's PolyType: whether a path is the subject or the clip of a clipping operation.
namespace ClipperLib
{
	public enum PolyType { ptSubject, ptClip }
}
