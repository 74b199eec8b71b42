// Stand-in for UnityEngine.Random (Unity engine): random numbers from one shared System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>A float between minInclusive and maxInclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }

        /// <summary>
        /// An int from minInclusive up to but not including maxExclusive; minInclusive when the two are
        /// equal. When maxExclusive is below minInclusive the range runs the other way: above
        /// maxExclusive, up to and including minInclusive.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return generator.Next(minInclusive, maxExclusive);
            }
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return maxExclusive + 1 + generator.Next(minInclusive - maxExclusive);
        }
    }
}
