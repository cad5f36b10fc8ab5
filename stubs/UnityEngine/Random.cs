// Stand-in for Unity's Random: one seeded generator (seed 0 at Engine.Reset), so runs repeat exactly.
namespace UnityEngine
{
    public class Random
    {
        private static System.Random s_Generator = new System.Random(0);

        public static void InitState(int seed) => s_Generator = new System.Random(seed);

        public static float value => (float)s_Generator.NextDouble();

        // min inclusive, max exclusive; a reversed range gives (max, min].
        public static int Range(int min, int max) =>
            min < max ? s_Generator.Next(min, max) : min > max ? max + 1 + s_Generator.Next(min - max) : min;

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
