/*
 * Unity-based shared float constants, plus small helpers for random values, half-up rounding,
 * squaring extensions and wrapping angles into the range zero up to 360 degrees.
 */
using UnityEngine;

namespace Math
{
    public static class MathUtil
    {
        public const float PI = 3.1415927F;
        public const float TWO_PI = 6.2831855F;
        public const float HALF_PI = 1.5707964F;
        public const float QUARTER_PI = 0.7853982F;

        public const int HALF_MIN_INT = -1073741824; //int.MinValue / 2;
        public const int HALF_MAX_INT = 1073741823; //int.MaxValue / 2;

        public const float DEG_TO_RAD = 0.017453292F;
        public const float RAD_TO_DEG = 57.295776F;

        public const float EPSILON = 1e-06f;
        public const float ONE_PLUS_EPSILON = 1.000001f;
        public const float ONE_MINUS_EPSILON = 0.999999f;

        public static float Rand()
        {
            return Random.Range(0.0f, 1.0f);
        }

        /// <summary>
        /// Ties always go toward positive infinity because Floor is applied after adding 0.5, so
        /// 2.5 gives 3 and -2.5 gives -2.
        /// </summary>
        public static float Round(float val)
        {
            return Mathf.Floor(val + 0.5F);
        }

        /// <summary>
        /// Uses the same half-up rule as Round but returns an int, so -1.5 becomes -1.
        /// </summary>
        public static int RoundToInt(float val)
        {
            return Mathf.FloorToInt(val + 0.5F);
        } 

        public static int Square(this int value) { return value * value; }
        public static float Square(this float value) { return value * value; }
        public static double Square(this double value) { return value * value; }  

        public static readonly float SQRT1_2 = Mathf.Sqrt(0.5f);
        public static readonly float SQRT_2 = Mathf.Sqrt(2);
        public static readonly float SQRT_1_2 = Mathf.Sqrt(0.5F);
        public static readonly float SQRT_3 = Mathf.Sqrt(3);
        public static readonly float HALF_SQRT_3 = SQRT_3 / 2;

        /// <summary>
        /// The C# remainder keeps the dividend's sign, so -30 stays -30 after the modulo and adding
        /// 360 yields 330, while 720 gives 0.
        /// </summary>
        public static float PositiveAngle(this float angle)
        {
            angle %= 360f;
            if (angle < 0) return angle + 360f;
            else return angle;
        }
    } 
}
