// Plain stand-in for Unity's API (no engine, no rendering): RectTransform. Every object's transform is one.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchoredPosition;

        // Corners of the rectangle (sizeDelta around the pivot) in world space: bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            float x0 = -pivot.x * sizeDelta.x, y0 = -pivot.y * sizeDelta.y, x1 = x0 + sizeDelta.x, y1 = y0 + sizeDelta.y;
            fourCornersArray[0] = TransformPoint(new Vector3(x0, y0, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(x0, y1, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(x1, y1, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(x1, y0, 0));
        }
    }
}
