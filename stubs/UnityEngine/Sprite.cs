// Plain stand-in for Unity's API (no engine, no rendering): Sprite and Material, blank placeholders for the art.
namespace UnityEngine
{
    public class Sprite : Object
    {
        // A blank sprite is one unit square around its centre.
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); } }
    }

    public class Material : Object
    {
    }
}
