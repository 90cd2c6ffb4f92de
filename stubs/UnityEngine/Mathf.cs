// Stand-in for the engine's UnityEngine.Mathf: float maths helpers, computed with System.Math.
namespace UnityEngine
{
    /// <summary>
    /// Float helpers computed with System.Math; halves round to the even neighbour, so
    /// RoundToInt(2.5f) gives 2.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;

        public static int RoundToInt(float f)
        {
            return (int)System.Math.Round(f, System.MidpointRounding.ToEven);
        }

        public static float Round(float f)
        {
            return (float)System.Math.Round(f, System.MidpointRounding.ToEven);
        }

        public static int CeilToInt(float f)
        {
            return (int)System.Math.Ceiling(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)System.Math.Floor(f);
        }

        public static float Abs(float f)
        {
            return System.Math.Abs(f);
        }

        public static int Abs(int value)
        {
            return System.Math.Abs(value);
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static float Sin(float f)
        {
            return (float)System.Math.Sin(f);
        }

        public static float Cos(float f)
        {
            return (float)System.Math.Cos(f);
        }
    }
}
