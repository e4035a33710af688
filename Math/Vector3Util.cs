using UnityEngine;
using System;
using System.Text.RegularExpressions;

namespace Math
{
    public static class Vector3Util
    {
        public static Vector3 ZERO { get { return new Vector3 (0, 0, 0); } }
        public static Vector3 UNIT_X { get { return new Vector3 (1, 0, 0); } }
        public static Vector3 UNIT_Y { get { return new Vector3 (0, 1, 0); } }
        public static Vector3 UNIT_Z { get { return new Vector3 (0, 0, 1); } }
        public static Vector3 NEG_UNIT_X { get { return new Vector3 (-1, 0, 0); } }
        public static Vector3 NEG_UNIT_Y { get { return new Vector3 (0, -1, 0); } }
        public static Vector3 NEG_UNIT_Z { get { return new Vector3 (0, 0, -1); } }
        public static Vector3 ONE { get { return new Vector3 (1, 1, 1); } }

        public static Vector3 Create(float XandYandZ) {
            return new Vector3 (XandYandZ, XandYandZ, XandYandZ);
        }

        /// <summary>
        /// Absolutes the vector. Inverts the negative coordinates. Basically does Mathf.Abs(vect) for all 3 coordinates.
        /// </summary>
        public static Vector3 AbsCopy(this Vector3 vect) {
            if (vect.x < 0)
                vect.x = -vect.x;
            if (vect.y < 0)
                vect.y = -vect.y;
            if (vect.z < 0)
                vect.z = -vect.z;
            return vect;
        }

        public static float DistSqrd(this Vector3 v1, Vector3 v2) {
            // Avoids the square root; use it to compare distances.
            return (v2 - v1).sqrMagnitude;
        }
        public static float Dist(this Vector3 v1, Vector3 v2) {
            return (v2 - v1).magnitude;
        }

        public static float Dot(this Vector3 v1, Vector3 v2) {
            return v1.x * v2.x + v1.y * v2.y + v1.z * v2.z;
        }
        public static Vector3 Cross(this Vector3 v1, Vector3 v2) {
            // Right-handed formula; UNIT_X crossed with UNIT_Y gives UNIT_Z.
            return new Vector3 (v1.y * v2.z - v2.y * v1.z, v1.z * v2.x - v2.z * v1.x, v1.x * v2.y - v2.x * v1.y);
        }

        public static Vector3 FloorCopy(this Vector3 vect) {
            return new Vector3 (Mathf.Floor (vect.x), Mathf.Floor (vect.y), Mathf.Floor (vect.z));
        }
        public static Vector3 CeilCopy(this Vector3 vect) {
            return new Vector3 (Mathf.Ceil (vect.x), Mathf.Ceil (vect.y), Mathf.Ceil (vect.z));
        }
        public static Vector3 RoundCopy(this Vector3 vect) {
            return new Vector3 (Mathf.Round (vect.x), Mathf.Round (vect.y), Mathf.Round (vect.z));
        }
        /// <summary>
        /// Vector3 has its own ToString, so this extension is only reached by a static call.
        /// </summary>
        public static string ToString(this Vector3 vect) {
            return ToString (vect, -1);
        }
        public static string ToString(this Vector3 vect, int precision) {
            if (precision < 0)
                return "(" + vect.x + ", " + vect.y + ", " + vect.z + ")";
            else {
                string precisionStr = "F" + precision;
                return "(" 
                    + vect.x.ToString (precisionStr) + ", " 
                    + vect.y.ToString (precisionStr) + ", " 
                    + vect.z.ToString (precisionStr) + ")";
            }
        }
        public static Vector3 FromString(string data) {
            // Expects the "(x, y, z)" layout from ToString; parentheses are trimmed only from the
            // first and last parts, and float.Parse follows the current culture.
            string[] strs = Regex.Split (data, ", ");
            string strX = strs [0];
            string strY = strs [1];
            string strZ = strs [2];
            strX = strX.Substring (1);
            strZ = strZ.Substring (0, strZ.Length - 1);
            return new Vector3 (float.Parse (strX), float.Parse (strY), float.Parse (strZ));
        }

        public static Vector3 Parse(string data) {
            return FromString (data);
        }
    }
}
