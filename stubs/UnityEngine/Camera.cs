// Plain stand-in for Unity's API (no engine, no rendering): an orthographic Camera that converts between screen and
// world (its position and orthographicSize, aspect from Screen; rotation is not taken into account).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            return new Vector3(p.x + (position.x / Screen.width * 2f - 1f) * w, p.y + (position.y / Screen.height * 2f - 1f) * h, p.z + position.z);
        }

        // Where a point of the world is on the screen (Engine points at map objects through it).
        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, 0f);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            return new Vector3((position.x - p.x) / w / 2f + 0.5f, (position.y - p.y) / h / 2f + 0.5f, position.z - p.z);
        }
    }

    public class Canvas : Behaviour
    {
        public string sortingLayerName = "Default";
    }
}
