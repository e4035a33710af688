using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Math
{
    /// <summary>
    /// Stores start and signed difference, so end is derived and reversed ranges (start greater
    /// than end) are allowed.
    /// </summary>
    public struct Range : ITweener
    {
        public float start_, diff_;

        public static Range ZERO { get { return new Range (0, 0); } }
        public static Range ONE { get { return new Range (1, 1); } }
        public static Range GROW { get { return new Range (0, 1); } }
        public static Range SHRINK { get { return new Range (1, 0); } }
        public static Range ANGLE_RANGE_DEG { get { return new Range (0, 360); } }
        public static Range ANGLE_RANGE_RAD { get { return new Range (0, 2 * Mathf.PI); } }

        public float end_ {
            get { return start_ + diff_; }
            // Setting end keeps start fixed and only changes the difference.
            set { diff_ = value - start_; }
        }
        public Range (float start, float end) { start_ = start; diff_ = end - start; }
        
        public void reset (float start, float end) { start_ = start; diff_ = end - start; }
        public float getValue (float ratio) { return start_ + ratio * diff_; }
        public float getInvValue (float ratio) { return start_ + (1 - ratio) * diff_; }
        public float getBoundedValue (float ratio)
        { return ratio < 0 ? start_ : ratio > 1 ? start_ + diff_ : start_ + ratio * diff_; }
        public float clamp (float number)
        { Range r = this; r.order (); return number < r.start_ ? r.start_ : number > r.end_ ? r.end_ : number; }

        /// <summary>
        /// Makes diff non-negative while keeping both end points; (5, 2) becomes (2, 5).
        /// </summary>
        public void order () {
            if (diff_ < 0) {
                start_ += diff_;
                diff_ = -diff_;
            }
        }

        public override string ToString ()
        {
            return ToString (-1);
        }
        public string ToString (int precision)
        {
            // Negative precision uses default float formatting; otherwise fixed-point with that
            // many decimals, e.g. 2 gives "[0.50, 1.00]".
            if (precision < 0)
                return "[" + start_ + ", " + end_ + "]";
            else {
                string precisionStr = "F" + precision;
                return "[" + start_.ToString (precisionStr) + ", " + end_.ToString (precisionStr) + "]";
            }
        }
        public static Range Parse (string data)
        {
            // Expects exactly the ToString layout "[a, b]"; fewer than two parts throws, and
            // float.Parse follows the current culture.
            string[] strs = Regex.Split (data, ", ");
            string strStart = strs [0];
            string strEnd = strs [1];
            // remove '[' 
            strStart = strStart.Substring (1);
            // remove ']' 
            strEnd = strEnd.Substring (0, strEnd.Length - 1);
            return new Range (float.Parse (strStart), float.Parse (strEnd));
        }
    }
}
