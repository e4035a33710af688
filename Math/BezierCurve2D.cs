using System;
using UnityEngine;

namespace Math
{
    /// <summary>
    /// Quadratic curve through start, ctrl and end; the two control-leg deltas are cached at
    /// construction, so fields are never changed afterwards.
    /// </summary>
    public class BezierCurve2D : ICurve2D, ICloneable
    {
        Vector2 start_;
        Vector2 ctrl_;
        Vector2 end_;
        Vector2 dist1_;
        Vector2 dist2_;

        public BezierCurve2D (Vector2 start, Vector2 ctrl, Vector2 end)
        {
            start_ = start;
            ctrl_ = ctrl;
            end_ = end;
            dist1_ = ctrl - start;
            dist2_ = end - ctrl;
        }

        public Vector2 getValue (float t)
        {
            t = Mathf.Clamp (t, 0f, 1f);
            Vector2 val1 = start_ + dist1_ * t;
            Vector2 val2 = ctrl_ + dist2_ * t;
            // Interpolates between the two leg points; t=0.5 with start (0,0), ctrl (1,2), end
            // (2,0) gives (1,1).
            return val1 + (val2 - val1) * t;
        }

        public float getApproxLength ()
        {
            return getApproxLength (15U);
        }

        public float getApproxLength (uint precision)
        {
            float length = 0f;
            var prevPoint = start_;
            // Samples t = 0, 1/n, ..., (n-1)/n; the first sample equals start, adding zero length,
            // so precision 15 gives 15 real segments including the closing one.
            for (uint i = 0; i < precision; ++i) {
                var currPoint = getValue ((float)i / precision);
                length += (currPoint - prevPoint).magnitude;
                prevPoint = currPoint;
            }
            // The loop never reaches t=1, so the last segment to the end point is added here;
            // precision 0 returns the straight start-to-end distance.
            length += (end_ - prevPoint).magnitude;
            return length;
        }

        public object Clone ()
        {
            return new BezierCurve2D (start_, ctrl_, end_);
        }
    }
}
