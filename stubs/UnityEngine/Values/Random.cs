// Stand-in for UnityEngine.Random (Unity engine): one fixed-seed generator, so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        const int SEED = 12345;
        static System.Random generator = new System.Random(SEED);

        /// <summary>Starts the sequence over, with the engine (each test's fresh engine draws the same numbers).</summary>
        internal static void Reset()
        {
            generator = new System.Random(SEED);
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(generator.Next(0x1000001) / (double)0x1000000);
        }

        /// <summary>An int in [min, max), max excluded; in (max, min] when max is below min; min when equal.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + generator.NextInt64((long)max - min));
            }
            if (min > max)
            {
                return (int)(min - generator.NextInt64((long)min - max));
            }
            return min;
        }
    }
}
