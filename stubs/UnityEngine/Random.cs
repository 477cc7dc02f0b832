// Stand-in of Unity's Random: one seeded generator; Range over ints excludes the maximum, over floats includes it.
namespace UnityEngine
{
    public static partial class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) => s_Random = new System.Random(seed);

        public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);

        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
    }
}
