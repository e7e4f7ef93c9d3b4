// Plain stand-in for Unity's API (no engine, no rendering): Random, deterministic from its seed.
namespace UnityEngine
{
    public static class Random
    {
        static int seedValue;
        static System.Random generator = new System.Random(0);

        public static int seed
        {
            get { return seedValue; }
            set { seedValue = value; generator = new System.Random(value); }
        }

        public static float value { get { return (float)generator.NextDouble(); } }

        public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }
    }
}
