using UnityEngine;
using System;
using System.Text.RegularExpressions;

namespace Math
{
    public static class Vector2Util
    {
        public static Vector2 ZERO { get { return new Vector2 (0, 0); } }
        public static Vector2 UNIT_X { get { return new Vector2 (1, 0); } }
        public static Vector2 UNIT_Y { get { return new Vector2 (0, 1); } }
        public static Vector2 NEG_UNIT_X { get { return new Vector2 (-1, 0); } }
        public static Vector2 NEG_UNIT_Y { get { return new Vector2 (0, -1); } }
        public static Vector2 ONE { get { return new Vector2 (1, 1); } }
        public static Vector2 NEG_ONE { get { return new Vector2 (-1, -1); } }
        /// <summary>
        /// Mixed-sign unit vector (1, -1), used as a sign pattern.
        /// </summary>
        public static Vector2 XOR { get { return new Vector2 (1, -1); } }
        public static Vector2 NEG_XOR { get { return new Vector2 (-1, 1); } }

        public static Vector2 Create (float XandY)
        {
            return new Vector2 (XandY, XandY);
        }

        /// <summary>
        /// Builds a vector from polar form; angle 90 and length 2 give roughly (0, 2).
        /// </summary>
        public static Vector2 Create (float angleDeg, float length)
        {
            float angleRad = angleDeg * Mathf.Deg2Rad;
            return new Vector2 (Mathf.Cos (angleRad) * length, Mathf.Sin (angleRad) * length);
        }

        /// <summary>
        /// shortcut function to get rotated vector and not alter the initial one
        /// </summary>
        public static Vector2 RotateRadCopy (this Vector2 vect, float angleRad)
        {
            float cos = Mathf.Cos (angleRad);
            float sin = Mathf.Sin (angleRad);
            // The new y is computed before x is overwritten, because it needs the original x.
            float y1 = vect.x * sin + vect.y * cos;
            vect.x = vect.x * cos - vect.y * sin;
            vect.y = y1;
            return vect;
        }

        /// <summary>
        /// shortcut function to get rotated vector and not alter the initial one
        /// </summary>
        public static Vector2 RotateCopy (this Vector2 vect, float angleDeg)
        {
            float angleRad = angleDeg * Mathf.Deg2Rad;
            float cos = Mathf.Cos (angleRad);
            float sin = Mathf.Sin (angleRad);
            // Standard counter-clockwise rotation; 90 degrees turns (1, 0) into about (0, 1).
            float x = vect.x * cos - vect.y * sin;
            float y = vect.x * sin + vect.y * cos;
            vect.x = x;
            vect.y = y;
            return vect;
        }

        public static float GetOrientationRad (this Vector2 vect)
        {
            // Result is in radians within -PI..PI; a zero vector gives 0.
            return Mathf.Atan2 (vect.y, vect.x);
        }
        public static float GetOrientation (this Vector2 vect)
        {
            return Mathf.Atan2 (vect.y, vect.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Absolutes the vector. Inverts the negative coordinates. Basically does Mathf.Abs(vect) for both x and y.
        /// It's basically transforming into first quadrant.
        /// </summary>
        public static Vector2 AbsCopy (this Vector2 vect)
        {
            if (vect.x < 0)
                vect.x = -vect.x;
            if (vect.y < 0)
                vect.y = -vect.y;
            return vect;
        }

        /// <summary>
        /// Rotates 90 degrees counter-clockwise: (1, 0) becomes (0, 1).
        /// </summary>
        public static Vector2 PerpCopy (this Vector2 vect)
        {
            return new Vector2 (-vect.y, vect.x);
        }

        public static float Dist (this Vector2 v1, Vector2 v2)
        {
            var dx = v2.x - v1.x;
            var dy = v2.y - v1.y;
            return Mathf.Sqrt (dx * dx + dy * dy);
        }

        public static float DistSqrd (this Vector2 v1, Vector2 v2)
        {
            var dx = v2.x - v1.x;
            var dy = v2.y - v1.y;
            return dx * dx + dy * dy;
        }


        public static float Dot (this Vector2 v1, Vector2 v2)
        {
            return v1.x * v2.x + v1.y * v2.y;
        }
        public static float Cross (this Vector2 v1, Vector2 v2)
        {
            // Scalar z of the 3D cross product; positive when v2 is counter-clockwise from v1,
            // zero when parallel.
            return v1.x * v2.y - v1.y * v2.x;
        }

        public static Vector2 FloorCopy (this Vector2 vect)
        {
            return new Vector2 (Mathf.Floor (vect.x), Mathf.Floor (vect.y));
        }
        public static Vector2 CeilCopy (this Vector2 vect)
        {
            return new Vector2 (Mathf.Ceil (vect.x), Mathf.Ceil (vect.y));
        }
        public static Vector2 RoundCopy (this Vector2 vect)
        {
            return new Vector2 (Mathf.Round (vect.x), Mathf.Round (vect.y));
        }

        public static bool InLine (this Vector2 vect, Vector2 first, Vector2 second)
        {
            // Collinear when the triangle's doubled signed area is near zero; the tolerance is
            // absolute, so large coordinates need much closer alignment.
            return Mathf.Abs (Cross (first - vect, second - vect)) < MathUtil.EPSILON;
        }

        /// <summary>
        /// Lerp between this vector and other.
        /// </summary>
        /// <returns>The lerp.</returns>
        /// <param name="vect">Vector.</param>
        /// <param name="other">Other.</param>
        /// <param name="ratio">Ratio.</param>
        public static Vector2 Lerp (this Vector2 vect, Vector2 other, float ratio)
        {
            // Ratio is not clamped, so values outside 0..1 extrapolate.
            return vect + (other - vect) * ratio;
        }

        /// <summary>
        /// Instance ToString on Vector2 takes precedence over this extension when called as a
        /// method, so this is only reached by a static call.
        /// </summary>
        public static string ToString (this Vector2 vect)
        {
            return ToString (vect, -1);
        }
        public static string ToString (this Vector2 vect, int precision)
        {
            if (precision < 0)
                return "(" + vect.x + ", " + vect.y + ")";
            else {
                string precisionStr = "F" + precision;
                return "(" + vect.x.ToString (precisionStr) + ", " + vect.y.ToString (precisionStr) + ")";
            }
        }
        public static Vector2 FromString (string data)
        {
            // Expects the "(x, y)" layout written by ToString; float.Parse follows the current
            // culture, so a culture with comma decimals breaks the split.
            string[] strs = Regex.Split (data, ", ");
            string strX = strs [0];
            string strY = strs [1];
            // remove '(' 
            strX = strX.Substring (1);
            // remove ')' 
            strY = strY.Substring (0, strY.Length - 1);
            return new Vector2 (float.Parse (strX), float.Parse (strY));
        }
        public static Vector2 Parse (string data)
        {
            return FromString(data);
        }
    }
}
