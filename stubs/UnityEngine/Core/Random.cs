// Stand-in for Unity's Random (UnityEngine): one generator, seeded by InitState (and with a fixed seed
// at start and on Engine.Reset, so runs repeat). Range(int, int) excludes max; Range(float, float)
// includes both ends.
namespace UnityEngine
{
    public static class Random
    {
        const int DefaultSeed = 12345;

        static System.Random s_random = new System.Random(DefaultSeed);

        public static void InitState(int seed) => s_random = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return s_random.Next(minInclusive, maxExclusive);
            // Reversed bounds: a value in (max, min], as Unity gives.
            return s_random.Next(maxExclusive + 1, minInclusive + 1);
        }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value => s_random.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        internal static void ResetState() => s_random = new System.Random(DefaultSeed);
    }
}
