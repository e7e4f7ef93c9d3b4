// Plain stand-in for Unity's API (no engine, no rendering): Screen, of a fixed size.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }

        public static int height { get { return 1080; } }
    }
}
