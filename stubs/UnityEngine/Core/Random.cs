// Stand-in for Unity's engine (UnityEngine): Random, a seeded deterministic generator (System.Random underneath).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random(0);

        internal static void Reset() => InitState(0);

        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        /// <summary>A float in [0, 1].</summary>
        public static float value => (float)s_Rng.NextDouble();

        /// <summary>A float between min and max (both included).</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)s_Rng.NextDouble();

        /// <summary>An int from min (included) to max (excluded); min when they are equal.</summary>
        public static int Range(int min, int max) => min == max ? min : min > max ? s_Rng.Next(max + 1, min + 1) : s_Rng.Next(min, max);

        /// <summary>A point inside the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Rng.NextDouble() * Math.PI * 2.0, radius = Math.Sqrt(s_Rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        /// <summary>A point inside the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3((float)(s_Rng.NextDouble() * 2.0 - 1.0), (float)(s_Rng.NextDouble() * 2.0 - 1.0), (float)(s_Rng.NextDouble() * 2.0 - 1.0));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
