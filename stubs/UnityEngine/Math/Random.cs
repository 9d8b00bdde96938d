// Engine stand-in: Random, a real generator (int max excluded, float range inclusive).
namespace UnityEngine
{
    public static class Random
    {
        static int currentSeed = System.Environment.TickCount;
        static System.Random rng = new System.Random(currentSeed);

        public static float value => rng.Next(0, 16777217) / 16777216f;

        public static int Range(int min, int max)
        {
            if (min < max) return rng.Next(min, max);
            if (min > max) return min - rng.Next(0, min - max);
            return min;
        }

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
