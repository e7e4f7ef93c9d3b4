// Plain stand-in for Unity's API (no engine, no rendering): Time, advanced by a fixed step each frame (never the clock).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
