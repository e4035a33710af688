using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Math
{
    /// <summary>
    /// Top-down coordinates: t_ is the smaller y and b_ the larger, so height is b_ minus t_; l_
    /// not above r_ and t_ not above b_ is expected but not enforced.
    /// </summary>
    public struct AABBox : IArea, ICloneable
    {
        public float l_, r_, t_, b_;

        public static AABBox ZERO { get { return new AABBox (0, 0, 0, 0); } }
        /// <summary>
        /// Represents non collidable AABB. The left coordinate is greater than the right one, and top is greater than
        ///  bottom so no operations can be applicable.
        /// </summary>
        public static AABBox UNCOLLIDABLE {
            get {
                // Left above right and top above bottom make every collidesWith and containsPos
                // test fail.
                return new AABBox (float.MaxValue, float.MinValue, float.MaxValue, float.MinValue);
            }
        }
        /// <summary>
        /// used for top - down games, where an object can only collide with others on ground level.
        /// </summary>
        public static AABBox UNLIMITED { get { return new AABBox (float.MinValue, float.MaxValue, float.MinValue, float.MaxValue); } }

        public Vector2 center_ {
            get {
                return new Vector2 ((l_ + r_) * 0.5f, (t_ + b_) * 0.5f);
            }
            set {
                float oldCenterX = (l_ + r_) * 0.5f;
                float oldCenterY = (t_ + b_) * 0.5f;
                // Shifts all edges by the same amount, so size is kept; center (5, 5) set to (0,
                // 0) moves each edge by -5.
                float distX = oldCenterX - value.x;
                float distY = oldCenterY - value.y;
                l_ -= distX;
                r_ -= distX;
                t_ -= distY;
                b_ -= distY;
            }
        }
        public Vector2 topLeft_ { get { return new Vector2 (l_, t_); } }
        public Vector2 topRight_ { get { return new Vector2 (r_, t_); } }
        public Vector2 bottomLeft_ { get { return new Vector2 (l_, b_); } }
        public Vector2 bottomRight_ { get { return new Vector2 (r_, b_); } }
        public float width_ {
            get { return r_ - l_; }
            // Resizes around the current center; width 4 at center 10 gives l_ 8 and r_ 12.
            set {
                var halfWidth = value * 0.5f;
                var pivotX = (l_ + r_) * 0.5f;
                l_ = pivotX - halfWidth;
                r_ = pivotX + halfWidth;
            }
        }
        public float height_ {
            get { return b_ - t_; }
            set {
                var halfHeight = value * 0.5f;
                var pivotY = (t_ + b_) * 0.5f;
                t_ = pivotY - halfHeight;
                b_ = pivotY + halfHeight;
            }
        }
        public AABBox (float left, float right, float top, float bottom)
        {
            l_ = left;
            r_ = right;
            t_ = top;
            b_ = bottom;
        }
        public AABBox (float width, float height, bool centeredOnZero)
        {
            if (centeredOnZero) {
                width *= 0.5f;
                height *= 0.5f;
                l_ = -width;
                r_ = width;
                t_ = -height;
                b_ = height;
            } else {
                l_ = 0f;
                r_ = width;
                t_ = 0f;
                b_ = height;
            }
        }
        public AABBox (float width, float height)
            : this (width, height, false)
        {
        }
        /// <summary>
        /// Extents are half-sizes: center (0, 0), extents (1, 2) gives a 2 by 4 box.
        /// </summary>
        public AABBox (Vector2 center, Vector2 extents)
        {
            l_ = center.x - extents.x;
            r_ = center.x + extents.x;
            t_ = center.y - extents.y;
            b_ = center.y + extents.y;
        }
        /// <summary>
        /// Creates user defined AABB from a rectangle.
        /// </summary>
        /// <param name="rect">The rect that AABB will be based off of.</param>
        public AABBox (Rect rect)
            : this (rect.xMin, rect.xMax, rect.yMin, rect.yMax)
        {
        }
        /// <summary>
        /// Creates user defined AABB from a bounds object.
        /// </summary>
        /// <param name="bounds">The Bounds object. 
        /// Yes, Bounds have min and max values, but this doesn't mean that the AABB is created out of them.</param>
        public AABBox (Bounds bounds)
            : this ((Vector2)bounds.center, (Vector2)bounds.extents)
        {
        }

        public static AABBox CreateIntAABBox (float left, float right, float top, float bottom)
        {
            return new AABBox (Mathf.Round (left), Mathf.Round (right), Mathf.Round (top), Mathf.Round (bottom));
        }
        /// <summary>
        /// Creates the user defined AABB from 2 vectors. 
        /// It can be used on advanced collisions, when a 'point' is treated as a tiny AABB.
        /// </summary>
        /// <returns>The AAB box.</returns>
        /// <param name="vert1">Vert1.</param>
        /// <param name="vert2">Vert2.</param>
        public static AABBox CreateAABBox (Vector2 vert1, Vector2 vert2)
        {
            // Every field is assigned below, so the uninitialised local is valid; edges are
            // ordered regardless of argument order.
            AABBox res;
            if (vert1.x < vert2.x) {
                res.l_ = vert1.x;
                res.r_ = vert2.x;
            } else {
                res.l_ = vert2.x;
                res.r_ = vert1.x;
            }
            if (vert1.y < vert2.y) {
                res.t_ = vert1.y;
                res.b_ = vert2.y;
            } else {
                res.t_ = vert2.y;
                res.b_ = vert1.y;
            }
            return res;
        }

        public static implicit operator Rect (AABBox aabb)
        {
            // Rect takes x, y, width, height, so the top-left corner and size are converted here.
            return new Rect (aabb.l_, aabb.t_, aabb.width_, aabb.height_);
        }

        public void reset (float left, float right, float top, float bottom)
        {
            l_ = left;
            r_ = right;
            t_ = top;
            b_ = bottom;
        }

        public void reset (Vector2 center, Vector2 extents)
        {
            l_ = center.x - extents.x;
            r_ = center.x + extents.x;
            t_ = center.y - extents.y;
            b_ = center.y + extents.y;
        }


        public bool collidesWith (AABBox o)
        {
            // Strict comparisons, so boxes that only share an edge do not collide.
            return l_ < o.r_ && r_ > o.l_ && t_ < o.b_ && b_ > o.t_;
        }

        public bool contains (AABBox o)
        {
            // Strict on all sides: a box does not contain itself or one touching its border.
            return l_ < o.l_ && r_ > o.r_ && t_ < o.t_ && b_ > o.b_;
        }

        public bool containsPos (Vector2 pos)
        {
            return pos.x > l_ && pos.x < r_ && pos.y > t_ && pos.y < b_;
        }
        public bool containsPosWithEdge (Vector2 pos)
        {
            return pos.x >= l_ && pos.x <= r_ && pos.y >= t_ && pos.y <= b_;
        }

        /// <summary>
        /// Contains the position with left and top edges.
        /// Useful for collision detection.
        /// </summary>
        public bool containsPosPartialEdges (Vector2 pos)
        {
            // Half-open test: a point on the shared edge of two tiled boxes belongs to exactly one
            // of them.
            return pos.x >= l_ && pos.x < r_ && pos.y >= t_ && pos.y < b_;
        }

        public float getRadius ()
        {
            // Half diagonal, the radius of the circle circumscribing the box; a 6 by 8 box gives
            // 5.
            float halfWidth = (r_ - l_) * 0.5f;
            float halfHeight = (b_ - t_) * 0.5f;
            float lengthSqrd = halfWidth * halfWidth + halfHeight * halfHeight;
            return Mathf.Sqrt (lengthSqrd);
        }

        /// <summary>
        /// Clamps the position. If it is outside the AABB, sets it on the edge.
        /// </summary>
        /// <param name="pos">Position.</param>
        public void clampPos (ref Vector2 pos)
        {
            if (pos.x < l_)
                pos.x = l_;
            else if (pos.x > r_)
                pos.x = r_;
            if (pos.y < t_)
                pos.y = t_;
            else if (pos.y > b_)
                pos.y = b_;
        }
        /// <summary>
        /// Clamps the position. If it is outside the AABB, sets it on the edge.
        /// </summary>
        /// <returns>The new value of pos param</returns>
        /// <param name="pos">Position.</param>
        public Vector2 clampPosCopy (Vector2 pos)
        {
            if (pos.x < l_)
                pos.x = l_;
            else if (pos.x > r_)
                pos.x = r_;
            if (pos.y < t_)
                pos.y = t_;
            else if (pos.y > b_)
                pos.y = b_;
            return pos;
        }
        /// <summary>
        /// Clamps the position. If it is outside the AABB or even at the edge, sets it closer to the center the AABB.
        /// </summary>
        /// <param name="pos">Position.</param>
        public void clampPosInside (ref Vector2 pos)
        {
            var center = center_;
            // Shrinks the half size by a millionth so the result stays strictly inside for
            // containsPos; width 10 gives a limit of about 4.999995 from center.
            float halfWidth = width_ * MathUtil.ONE_MINUS_EPSILON * 0.5f;
            float x1 = center.x - halfWidth;
            if (pos.x < x1)
                pos.x = x1;
            else {
                float x2 = center.x + halfWidth;
                if (pos.x > x2)
                    pos.x = x2;
            }

            float halfHeight = height_ * MathUtil.ONE_MINUS_EPSILON * 0.5f;
            float y1 = center.y - halfHeight;
            if (pos.y < y1)
                pos.y = y1;
            else {
                float y2 = center.y + halfHeight;
                if (pos.y > y2)
                    pos.y = y2;
            }
        }
        /// <summary>
        /// Clamps the position. If it is outside the AABB or even at the edge, sets it closer to the center the AABB.
        /// </summary>
        /// <returns>The new value of pos param</returns>
        /// <param name="pos">Position.</param>
        public Vector2 clampPosInsideCopy (Vector2 pos)
        {
            var center = center_;
            float halfWidth = width_ * MathUtil.ONE_MINUS_EPSILON * 0.5f;
            float x1 = center.x - halfWidth;
            if (pos.x < x1)
                pos.x = x1;
            else {
                float x2 = center.x + halfWidth;
                if (pos.x > x2)
                    pos.x = x2;
            }

            float halfHeight = height_ * MathUtil.ONE_MINUS_EPSILON * 0.5f;
            float y1 = center.y - halfHeight;
            if (pos.y < y1)
                pos.y = y1;
            else {
                float y2 = center.y + halfHeight;
                if (pos.y > y2)
                    pos.y = y2;
            }
            return pos;
        }

        /// <summary>
        /// Merge with the specified o, using min / max comparers for all 4 edges.
        /// </summary>
        /// <param name="o">The other AABB.</param>
        public void merge (AABBox o)
        {
            // Grows to the union of both boxes; merging with UNCOLLIDABLE leaves this box
            // unchanged.
            if (l_ > o.l_)
                l_ = o.l_;
            if (r_ < o.r_)
                r_ = o.r_;
            if (t_ > o.t_)
                t_ = o.t_;
            if (b_ < o.b_)
                b_ = o.b_;
        }

        /// <summary>
        /// Move this AABB with the specified vector distance.
        /// </summary>
        /// <param name="dist">The vector that contains movement over both X and Y axes.</param>
        public void move (Vector2 dist)
        {
            l_ += dist.x;
            r_ += dist.x;
            t_ += dist.y;
            b_ += dist.y;
        }

        /// <summary>
        /// Moves the center of this AABB to the specified position. 
        /// It's the same as subtracting and setting center position for both X and Y
        /// </summary>
        /// <param name="pos">Position.</param>
        public void moveTo (Vector2 pos)
        {
            float distX = (l_ + r_) * 0.5f - pos.x;
            float distY = (t_ + b_) * 0.5f - pos.y;
            l_ -= distX;
            r_ -= distX;
            t_ -= distY;
            b_ -= distY;
        }

        public Vector2 getPosition ()
        {
            return center_;
        }

        /// <summary>
        /// Resizes the AABB.
        /// </summary>
        /// <param name="val">Positive value or 0 to resize. Meaning, erodes with the specified value.</param>
        public void erode (float val)
        {
            // A value larger than half the size flips edges, leaving an empty, reversed box.
            l_ += val;
            r_ -= val;
            t_ += val;
            b_ -= val;
        }
        /// <summary>
        /// Resizes the rect.
        /// </summary>
        /// <param name="val">Positive value or 0 to resize. Meaning, dialates with the specified value.</param>
        public void dialate (float val)
        {
            l_ -= val;
            r_ += val;
            t_ -= val;
            b_ += val;
        }

        /// <summary>
        /// Scale the AABB with a specified coefficient. 
        /// It is centered on the center of the AABB.
        /// </summary>
        /// <param name="ratio">The scaling coefficient.</param>
        public void scale (float ratio)
        {
            // Translates to the center, scales, and translates back so the center stays fixed;
            // ratio 2 on l_ 0, r_ 2 gives -1 and 3.
            var center = center_;
            l_ -= center.x;
            r_ -= center.x;
            t_ -= center.y;
            b_ -= center.y;
            l_ *= ratio;
            r_ *= ratio;
            t_ *= ratio;
            b_ *= ratio;
            l_ += center.x;
            r_ += center.x;
            t_ += center.y;
            b_ += center.y;
        }
        /// <summary>
        /// Scale the AABB with a specified coefficient. 
        /// It is centered on the center of the AABB, unless 'centered' is unselected.
        /// </summary>
        /// <param name="ratio">The scaling coefficient.</param>
        /// <param name="centered">False: scale from (0,0). True: scale from center.</param>
        public void scale (float ratio, bool centered)
        {
            if (centered) {
                var center = center_;
                l_ -= center.x;
                r_ -= center.x;
                t_ -= center.y;
                b_ -= center.y;
                l_ *= ratio;
                r_ *= ratio;
                t_ *= ratio;
                b_ *= ratio;
                l_ += center.x;
                r_ += center.x;
                t_ += center.y;
                b_ += center.y;
            } else {
                // Scales about the origin, so the center also moves: l_ 1, r_ 3 with ratio 2 gives
                // 2 and 6.
                l_ *= ratio;
                r_ *= ratio;
                t_ *= ratio;
                b_ *= ratio;
            }
        }
        /// <summary>
        /// Scale from (0,0)
        /// </summary>
        /// <param name="ratio">Ratio.</param>
        public void scaleFromOrigin (float ratio)
        {
            l_ *= ratio;
            r_ *= ratio;
            t_ *= ratio;
            b_ *= ratio;
        }

        /// <summary>
        /// Floor all edges
        /// </summary>
        public void floor ()
        {
            // Flooring every edge can change width by up to one unit; it is not a grow or shrink.
            l_ = Mathf.Floor (l_);
            r_ = Mathf.Floor (r_);
            b_ = Mathf.Floor (b_);
            t_ = Mathf.Floor (t_);
        }
        public void ceil ()
        {
            l_ = Mathf.Ceil (l_);
            r_ = Mathf.Ceil (r_);
            b_ = Mathf.Ceil (b_);
            t_ = Mathf.Ceil (t_);
        }
        public object Clone ()
        {
            // Returns a boxed copy of this struct, so later changes to either do not affect the
            // other.
            return this;
        }
        public override string ToString ()
        {
            return ToString (-1);
        }
        public string ToString (int precision)
        {
            if (precision < 0)
                return "[(" + l_ + ", " + t_ + ") - (" + r_ + ", " + b_ + ")]";
            else {
                string precisionStr = "F" + precision;
                return "[(" + l_.ToString (precisionStr) + ", " + t_.ToString (precisionStr) + ") - (" 
                    + r_.ToString (precisionStr) + ", " + b_.ToString (precisionStr) + ")]";
            }

        }
        public static AABBox FromString (string data)
        {
            // Splits the "[(l, t) - (r, b)]" layout from ToString; the outer brackets are stripped
            // before each half is parsed as a vector.
            string[] strs = Regex.Split (data, " - ");
            string left = strs [0];
            string right = strs [1];
            //remove brackets first 
            left = left.Substring (1);
            right = right.Substring (0, right.Length - 1);
            var topLeft = Vector2Util.FromString (left);
            var bottomRight = Vector2Util.FromString (right);
            return new AABBox (topLeft.x, bottomRight.x, topLeft.y, bottomRight.y);
        }
        public static AABBox Parse(string data) {
            return FromString(data);
        }
    }
}
