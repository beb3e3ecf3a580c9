// Stand-in for Unity's Random: Range over ints (max exclusive).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return max + 1 + s_Rng.Next(min - max);
            return s_Rng.Next(min, max);
        }
    }
}
