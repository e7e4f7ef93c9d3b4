// Plain stand-in for Unity's API (no engine, no rendering): Debug, writing to Engine.Out (standard output).
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Engine.Out.WriteLine(message); }
    }
}
