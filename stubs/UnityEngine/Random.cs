// Stand-in for Unity's Random: Range (int: max exclusive, float: max inclusive) and value, seedable.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        public static int seed { set { s_Rng = new System.Random(value); } }

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return max + 1 + s_Rng.Next(min - max);
            return s_Rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)s_Rng.NextDouble() * (max - min);
        }

        public static float value { get { return (float)s_Rng.NextDouble(); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
    }
}
