/*
 * Static 2D collision tests and penetration queries between circles, convex polygons, rays,
 * triangles and points, built on the separating-axis test. Each span is a Vector2 holding a
 * projection interval: x is its minimum and y its maximum. The check methods return false as soon
 * as one axis gives disjoint spans, and true otherwise. The overlap methods visit every axis, keep
 * the smallest value from getOverlap, and write that axis into outAxis. Shapes supply their own
 * axes and precomputed spans, plus getSpan for other axes, and the methods share the static
 * scratch vectors SPAN and DIST.
 */
using System;

namespace Collision
{
	public class CollisionAlgorithms
	{
		// SAT
		public static bool seperated(UnityEngine.Vector2 spanA, UnityEngine.Vector2 spanB)
		{
			// Touching spans do not count as separated: for A=(0,2) and B=(2,5), neither 0>5 nor
			// 2>2 holds, so the result is false.
			return spanA.x > spanB.y || spanB.x > spanA.y;
		}

		// 겹친 길이.
		public static float getOverlap(UnityEngine.Vector2 spanA, UnityEngine.Vector2 spanB)
		{
			// The smaller of the two one-sided overlaps is the depth on this axis. For A=(0,4) and
			// B=(3,6), one=6 and two=1, so the result is 1. Disjoint spans give a negative value:
			// A=(0,1) and B=(3,6) give -2.
			float one = spanB.y - spanA.x;
			float two = spanA.y - spanB.x;

			if (one < two)
				return one;

			return two;
		}

		#region check
		public static bool checkCirclePoly(CollisionCircle lhs, CollisionPoly rhs)
		{
			// axes_[i] and spans_[i] must be index-aligned. The stored spans are compared with the
			// raw dot of the circle's world position, so they must be in that same frame.
			for (int i = 0; i < rhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = rhs.axes_[i];
				UnityEngine.Vector2 span = rhs.spans_[i];

				float l = Math.Vector2Util.Dot(lhs.pos_, axis);
				// The radius is added unscaled, so the interval matches the circle only if the
				// axis has unit length.
				SPAN.x = l - lhs.r_;
				SPAN.y = l + lhs.r_;

				if (seperated(span, SPAN))
				{
					return false;
				}
			}

			// Face axes alone can report a hit for a circle lying just off a corner. The polygon
			// supplies one more axis, computed from the circle centre relative to the polygon's
			// pos_, and its span is projected on demand because it is not stored.
			UnityEngine.Vector2 _axis = rhs.getClosestVertexAxis(lhs.pos_ - rhs.pos_);
			UnityEngine.Vector2 _span = rhs.getSpan(_axis);

			float _l = Math.Vector2Util.Dot(lhs.pos_, _axis);
				SPAN.x = _l - lhs.r_;
				SPAN.y = _l + lhs.r_;

			return !seperated(_span, SPAN);
		}

		public static bool checkCircleRay(CollisionCircle lhs, CollisionRay rhs)
		{
			// The segment starts at p1_ offset by pos_, so DIST is the vector from that start to
			// the circle centre.
			DIST.x = lhs.pos_.x - rhs.p1_.x - rhs.pos_.x;
			DIST.y = lhs.pos_.y - rhs.p1_.y - rhs.pos_.y;

			// Clamping to [0, length_] picks the closest point on the segment rather than on the
			// infinite line. This treats dir_ as a unit vector.
			float pro = Math.Vector2Util.Dot(DIST, rhs.dir_);
			if (pro < 0)
				pro = 0;
			else if (pro > rhs.length_)
				pro = rhs.length_;
			DIST.x = DIST.x - rhs.dir_.x * pro;
			DIST.y = DIST.y - rhs.dir_.y * pro;

			// The comparison is strict, so a circle that only touches the segment does not hit it.
			// Example: centre (3,2), r=1, start (0,0), dir (1,0), length 5 gives pro=3,
			// DIST=(0,2), and 4 < 1 is false.
			return DIST.sqrMagnitude < lhs.r_ * lhs.r_;
		}

		public static bool checkCircleTriangle(CollisionCircle lhs, CollisionTriangle rhs)
		{
			// This is the same scheme as checkCirclePoly with the triangle's three fixed edge axes
			// written out.
			float l = Math.Vector2Util.Dot(lhs.pos_, rhs.axisAB_);
			SPAN.x = l - lhs.r_;
			SPAN.y = l + lhs.r_;

			if (seperated(rhs.spanAB_, SPAN))
			{
				return false;
			}

			l = Math.Vector2Util.Dot(lhs.pos_, rhs.axisBC_);
			SPAN.x = l - lhs.r_;
			SPAN.y = l + lhs.r_;

			if (seperated(rhs.spanBC_, SPAN))
			{
				return false;
			}

			l = Math.Vector2Util.Dot(lhs.pos_, rhs.axisCA_);
			SPAN.x = l - lhs.r_;
			SPAN.y = l + lhs.r_;

			if (seperated(rhs.spanCA_, SPAN))
			{
				return false;
			}

			// The vertex axis is needed here for the same corner case as in checkCirclePoly.
			UnityEngine.Vector2 _axis = rhs.getClosestVertexAxis(lhs.pos_ - rhs.pos_);
			UnityEngine.Vector2 _span = rhs.getSpan(_axis);

			float _l = Math.Vector2Util.Dot(lhs.pos_, _axis);
			SPAN.x = _l - lhs.r_;
			SPAN.y = _l + lhs.r_;

			return !seperated(_span, SPAN);
		}

		public static bool checkPolyPoly(CollisionPoly lhs, CollisionPoly rhs)
		{
			// Each polygon's stored spans are tested against the other polygon's projection, first
			// on lhs axes and then on rhs axes. Any single separating axis ends the test.
			for (int i = 0; i < lhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = lhs.axes_[i];
				UnityEngine.Vector2 span = lhs.spans_[i];
				UnityEngine.Vector2 span2 = rhs.getSpan(axis);

				if (seperated(span, span2))
					return false;
			}

			for (int i = 0; i < rhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = rhs.axes_[i];
				UnityEngine.Vector2 span = rhs.spans_[i];
				UnityEngine.Vector2 span2 = lhs.getSpan(axis);

				if (seperated(span, span2))
					return false;
			}


			return true;
		}

		public static bool checkPolyRay(CollisionPoly lhs, CollisionRay rhs)
		{
			// The ray's own axis_ is tested first, against its stored span_. The polygon's axes
			// follow.
			UnityEngine.Vector2 rhsSpan = lhs.getSpan(rhs.axis_);
			if (seperated(rhs.span_, rhsSpan))
				return false;

			for (int i = 0; i < lhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = lhs.axes_[i];
				UnityEngine.Vector2 span = lhs.spans_[i];
				UnityEngine.Vector2 span2 = rhs.getSpan(axis);
				if (seperated(span, span2))
					return false;
			}

			return true;
		}

		public static bool checkPolyTriangle(CollisionPoly lhs, CollisionTriangle rhs)
		{
			// The triangle's three edge axes use stored spans. The polygon's axes then use the
			// triangle's getSpan.
			UnityEngine.Vector2 span2 = lhs.getSpan(rhs.axisAB_);
			if (seperated(rhs.spanAB_, span2))
				return false;

			span2 = lhs.getSpan(rhs.axisBC_);
			if (seperated(rhs.spanBC_, span2))
				return false;

			span2 = lhs.getSpan(rhs.axisCA_);
			if (seperated(rhs.spanCA_, span2))
				return false;

			for (int i = 0; i < lhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = lhs.axes_[i];
				UnityEngine.Vector2 span = lhs.spans_[i];
				UnityEngine.Vector2 span3 = rhs.getSpan(axis);
				if (seperated(span, span3))
					return false;
			}

			return true;
		}

		public static bool checkPolyPoint(CollisionPoly lhs, CollisionPoint rhs)
		{
			for (int i = 0; i < lhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = lhs.axes_[i];
				UnityEngine.Vector2 span = lhs.spans_[i];
				// A point projects to a zero-width span [d, d], so the test asks whether d lies
				// inside every stored span, endpoints included.
				SPAN.x = Math.Vector2Util.Dot(rhs.pos_, axis);
				SPAN.y = SPAN.x;

				if (seperated(span, SPAN))
					return false;
			}

			return true;
		}

		public static bool checkRayRay(CollisionRay lhs, CollisionRay rhs)
		{
			// Two segments need only their two axes, one from each ray.
			UnityEngine.Vector2 span = rhs.getSpan(lhs.axis_);
			if (seperated(lhs.span_, span))
				return false;

			span = lhs.getSpan(rhs.axis_);
			if (seperated(rhs.span_, span))
				return false;

			return true;
		}

		public static bool checkRayTriangle(CollisionRay lhs, CollisionTriangle rhs)
		{
			// The ray projects to an interval centred on cA with half-width |cB|, where cB is
			// dot(dir_, axis) scaled by r_. Projections are written inline instead of calling
			// getSpan.
			float cA = lhs.pos_.x * rhs.axisAB_.x + lhs.pos_.y * rhs.axisAB_.y;
			float cB = lhs.dir_.x * rhs.axisAB_.x + lhs.dir_.y * rhs.axisAB_.y;
			cB *= lhs.r_;
			// The branch on the sign of cB puts the interval ends in order. For cA=5 and cB=-2 the
			// interval is [3,7], so cA-cB is the upper end.
			if (cB < 0)
			{
				if (rhs.spanAB_.x > cA - cB || cA + cB > rhs.spanAB_.y)
					return false;
			}
			else
			{
				if (rhs.spanAB_.x > cA + cB || cA - cB > rhs.spanAB_.y)
					return false;
			}

            cA = lhs.pos_.x * rhs.axisBC_.x + lhs.pos_.y * rhs.axisBC_.y;
			cB = lhs.dir_.x * rhs.axisBC_.x + lhs.dir_.y * rhs.axisBC_.y;
			cB *= lhs.r_;
			if (cB < 0)
			{
				if (rhs.spanBC_.x > cA - cB || cA + cB > rhs.spanBC_.y)
					return false;
			}
			else
			{
				if (rhs.spanBC_.x > cA + cB || cA - cB > rhs.spanBC_.y)
					return false;
			}

            cA = lhs.pos_.x * rhs.axisCA_.x + lhs.pos_.y * rhs.axisCA_.y;
			cB = lhs.dir_.x * rhs.axisCA_.x + lhs.dir_.y * rhs.axisCA_.y;
			cB *= lhs.r_;
			if (cB < 0)
			{
				if (rhs.spanCA_.x > cA - cB || cA + cB > rhs.spanCA_.y)
					return false;
			}
			else
			{
				if (rhs.spanCA_.x > cA + cB || cA - cB > rhs.spanCA_.y)
					return false;
			}



			// The triangle vertices are projected onto the ray's axis_ as a min/max pair.
			// Projecting pos_ and adding it shifts that interval by the triangle's position.
			float span1 = rhs.pointA_.x * lhs.axis_.x + rhs.pointA_.y * lhs.axis_.y;
			float span2 = span1;
			float l = rhs.pointB_.x * lhs.axis_.x + rhs.pointB_.y * lhs.axis_.y;
			if (l < span1)
				span1 = l;
			else if (l > span2)
				span2 = l;

			l = rhs.pointC_.x * lhs.axis_.x + rhs.pointC_.y * lhs.axis_.y;
			if (l < span1)
				span1 = l;
			else if (l > span2)
				span2 = l;

			float localPro = rhs.pos_.x * lhs.axis_.x + rhs.pos_.y * lhs.axis_.y;
			span1 += localPro;
			span2 += localPro;

			// Ending inclusive like seperated, the interval is compared with the ray's stored
			// span_.
			if (span2 < lhs.span_.x || lhs.span_.y < span1)
				return false;

			return true;
		}

        public static bool checkRayTriangleExclusive(CollisionRay lhs, CollisionTriangle rhs)
        {
            float cA = lhs.pos_.x * rhs.axisAB_.x + lhs.pos_.y * rhs.axisAB_.y;
            float cB = lhs.dir_.x * rhs.axisAB_.x + lhs.dir_.y * rhs.axisAB_.y;
            cB *= lhs.r_;
            if (cB < 0)
            {
                // Unlike checkRayTriangle, each interval must overlap by more than 1e-09, so
                // touching counts as a miss. Triangle span (0,2) and cA=2.5, cB=-0.5 give
                // 2.5-0.5-2=0 >= -1e-09, so the method returns false. The double literal promotes
                // each float expression to double.
                if (rhs.spanAB_.x - cA + cB >= -1e-09 || cA + cB - rhs.spanAB_.y >= -1e-09)
                    return false;
            }
            else
            {
                if (rhs.spanAB_.x - cA - cB >= -1e-09 || cA - cB - rhs.spanAB_.y >= -1e-09)
                    return false;
            }

            cA = lhs.pos_.x * rhs.axisBC_.x + lhs.pos_.y * rhs.axisBC_.y;
            cB = lhs.dir_.x * rhs.axisBC_.x + lhs.dir_.y * rhs.axisBC_.y;
            cB *= lhs.r_;
            if (cB < 0)
            {
                if (rhs.spanBC_.x - cA + cB >= -1e-09 || cA + cB - rhs.spanBC_.y >= -1e-09)
                    return false;
            }
            else
            {
                if (rhs.spanBC_.x - cA - cB >= -1e-09 || cA - cB - rhs.spanBC_.y >= -1e-09)
                    return false;
            }

            cA = lhs.pos_.x * rhs.axisCA_.x + lhs.pos_.y * rhs.axisCA_.y;
            cB = lhs.dir_.x * rhs.axisCA_.x + lhs.dir_.y * rhs.axisCA_.y;
            cB *= lhs.r_;
            if (cB < 0)
            {
                if (rhs.spanCA_.x - cA + cB >= -1e-09 || cA + cB - rhs.spanCA_.y >= -1e-09)
                    return false;
            }
            else
            {
                if (rhs.spanCA_.x - cA - cB >= -1e-09 || cA - cB - rhs.spanCA_.y >= -1e-09)
                    return false;
            }



            float span1 = rhs.pointA_.x * lhs.axis_.x + rhs.pointA_.y * lhs.axis_.y;
            float span2 = span1;
            float l = rhs.pointB_.x * lhs.axis_.x + rhs.pointB_.y * lhs.axis_.y;
            if (l < span1)
                span1 = l;
            else if (l > span2)
                span2 = l;

            l = rhs.pointC_.x * lhs.axis_.x + rhs.pointC_.y * lhs.axis_.y;
            if (l < span1)
                span1 = l;
            else if (l > span2)
                span2 = l;

            float localPro = rhs.pos_.x * lhs.axis_.x + rhs.pos_.y * lhs.axis_.y;
            span1 += localPro;
            span2 += localPro;

            // The same margin applies on the ray's own axis.
            if (lhs.span_.x - span2 >= -1e-09 || span1 - lhs.span_.y >= -1e-09)
                return false;

            return true;
        }

		public static bool checkRayPoint(CollisionRay lhs, CollisionPoint rhs)
		{
			// Exact float equality means the point must lie on the ray's line to the last bit. Any
			// rounding in the point's position fails this test.
			float dot = Math.Vector2Util.Dot(rhs.pos_, lhs.axis_);
			if (dot != lhs.span_.x)
				return false;

			DIST.x = rhs.pos_.x - lhs.p1_.x - lhs.pos_.x;
			DIST.y = rhs.pos_.y - lhs.p1_.y - lhs.pos_.y;
			dot = Math.Vector2Util.Dot(DIST, lhs.dir_);
			// Both ends are excluded, so a point exactly at the start or at length_ is not on the
			// ray.
			return dot > 0 && dot < lhs.length_;
		}

		public static bool checkTriangleTriangle(CollisionTriangle lhs, CollisionTriangle rhs)
		{
			// Six axes are tested: each triangle's stored edge spans against the other triangle's
			// projection.
			UnityEngine.Vector2 span = lhs.getSpan(rhs.axisAB_);
			if (seperated(rhs.spanAB_, span))
				return false;

            span = lhs.getSpan(rhs.axisBC_);
			if (seperated(rhs.spanBC_, span))
				return false;

            span = lhs.getSpan(rhs.axisCA_);
			if (seperated(rhs.spanCA_, span))
				return false;

            span = rhs.getSpan(lhs.axisAB_);
			if (seperated(lhs.spanAB_, span))
				return false;

            span = rhs.getSpan(lhs.axisBC_);
			if (seperated(lhs.spanBC_, span))
				return false;

            span = rhs.getSpan(lhs.axisCA_);
			if (seperated(lhs.spanCA_, span))
				return false;

			return true;
		}


		public static bool checkTrianglePoint(CollisionTriangle lhs, CollisionPoint rhs)
		{
			// These are inclusive bounds, so a point on an edge line counts as inside.
			float dot = Math.Vector2Util.Dot(rhs.pos_, lhs.axisAB_);
			if (lhs.spanAB_.x > dot || dot > lhs.spanAB_.y)
				return false;

			dot = Math.Vector2Util.Dot(rhs.pos_, lhs.axisBC_);
			if (lhs.spanBC_.x > dot || dot > lhs.spanBC_.y)
				return false;

			dot = Math.Vector2Util.Dot(rhs.pos_, lhs.axisCA_);
			if (lhs.spanCA_.x > dot || dot > lhs.spanCA_.y)
				return false;

			return true;
		}
		#endregion

		#region overlap
		/// <summary>
		/// outAxis points from rhs toward lhs. The result is the radius sum minus the distance:
		/// radii 1 and 2 with centres 2 apart give 1, and a negative value means a gap.
		/// </summary>
		public static float overlapCircleCircle(CollisionCircle lhs, CollisionCircle rhs, ref UnityEngine.Vector2 outAxis)
		{
			outAxis.x = lhs.pos_.x - rhs.pos_.x;
			outAxis.y = lhs.pos_.y - rhs.pos_.y;
			float dist = outAxis.magnitude;
			// When the centres coincide, Unity's Normalize leaves a zero vector, and the result is
			// the full radius sum.
			outAxis.Normalize();

			float minDist = lhs.r_ + rhs.r_;
			return minDist - dist;
		}

		public static float overlapCirclePoly(CollisionCircle lhs, CollisionPoly rhs, ref UnityEngine.Vector2 outAxis)
		{
			// Index 0 seeds the minimum, so axes_ must not be empty. Unlike checkCirclePoly, only
			// the polygon's stored axes are considered here.
			UnityEngine.Vector2 _axis = rhs.axes_[0];
			UnityEngine.Vector2 _span = rhs.spans_[0];

			float l = Math.Vector2Util.Dot(lhs.pos_, _axis);
			SPAN.x = l - lhs.r_;
			SPAN.y = l + lhs.r_;

			float minOverlap = getOverlap(_span, SPAN);

			outAxis.x = _axis.x;
			outAxis.y = _axis.y;

			for (int i = 1; i < rhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = rhs.axes_[i];
				UnityEngine.Vector2 span = rhs.spans_[i];
				l = Math.Vector2Util.Dot(lhs.pos_, axis);
				SPAN.x = l - lhs.r_;
				SPAN.y = l + lhs.r_;

				float o = getOverlap(span, SPAN);
				if (o < minOverlap)
				{
					minOverlap = o;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}
			}

			return minOverlap;
		}

		public static float overlapCircleRay(CollisionCircle lhs, CollisionRay rhs, ref UnityEngine.Vector2 outAxis)
		{
			// The projection of DIST onto dir_ is not clamped here, so depth is measured to the
			// infinite line, not to the segment.
			DIST.x = lhs.pos_.x - rhs.pos_.x - rhs.p1_.x;
			DIST.y = lhs.pos_.y - rhs.pos_.y - rhs.p1_.y;

            float dot = Math.Vector2Util.Dot(DIST, rhs.dir_);

            // outAxis is the vector from the circle centre to its foot on the line. Centre (3,2),
            // start (0,0) and dir (1,0) give dot=3 and outAxis=(0,-2), and with r=3 the result is
            // 3-2=1.
            outAxis.x = rhs.dir_.x * dot - DIST.x;
            outAxis.y = rhs.dir_.y * dot - DIST.y;

			float dist = outAxis.magnitude;
			outAxis.Normalize();
			return lhs.r_ - dist;
		}

		public static float overlapCircleTriangle(CollisionCircle lhs, CollisionTriangle rhs, ref UnityEngine.Vector2 outAxis)
		{
			float l = Math.Vector2Util.Dot(lhs.pos_, rhs.axisAB_);
			SPAN.x = l - lhs.r_;
			SPAN.y = l + lhs.r_;

			// The AB axis seeds the minimum, and BC and CA replace it only when strictly smaller,
			// so on a tie the earlier axis is kept.
			float minOverlap = getOverlap(rhs.spanAB_, SPAN);
			outAxis.x = rhs.axisAB_.x;
			outAxis.y = rhs.axisAB_.y;

			l = Math.Vector2Util.Dot(lhs.pos_, rhs.axisBC_);
			SPAN.x = l - lhs.r_;
			SPAN.y = l + lhs.r_;

			float o = getOverlap(rhs.spanBC_, SPAN);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = rhs.axisBC_.x;
				outAxis.y = rhs.axisBC_.y;
			}

			l = Math.Vector2Util.Dot(lhs.pos_, rhs.axisCA_);
			SPAN.x = l - lhs.r_;
			SPAN.y = l + lhs.r_;

			o = getOverlap(rhs.spanCA_, SPAN);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = rhs.axisCA_.x;
				outAxis.y = rhs.axisCA_.y;
			}

			return minOverlap;
		}

		internal static CollisionPoint IAREA_POINT = new CollisionPoint(Math.Vector2Util.ZERO);

		public static float overlapCirclePoint(CollisionCircle lhs, CollisionPoint rhs, ref UnityEngine.Vector2 outAxis)
		{
			outAxis.x = lhs.pos_.x - rhs.pos_.x;
			outAxis.y = lhs.pos_.y - rhs.pos_.y;
			float dist = outAxis.magnitude;
			outAxis.Normalize();

			return lhs.r_ - dist;
		}

		public static float overlapPolyPoly(CollisionPoly lhs, CollisionPoly rhs, ref UnityEngine.Vector2 outAxis)
		{
			// The first lhs axis seeds the search and the loop starts at 1. Both axis lists are
			// then scanned for the smallest overlap.
			UnityEngine.Vector2 _axis = lhs.axes_[0];
			UnityEngine.Vector2 _span = lhs.spans_[0];
			UnityEngine.Vector2 _span2 = rhs.getSpan(_axis);
			float minOverlap = getOverlap(_span, _span2);

			outAxis.x = _axis.x;
			outAxis.y = _axis.y;

			for (int i = 1; i < lhs.axes_.Count; ++i)
			{
				_axis = lhs.axes_[i];
				_span = lhs.spans_[i];
				_span2 = rhs.getSpan(_axis);
				float o = getOverlap(_span, _span2);

				if (o < minOverlap)
				{
					minOverlap = o;
					outAxis.x = _axis.x;
					outAxis.y = _axis.y;
				}
			}

			for (int i = 0; i < rhs.axes_.Count; ++i)
			{
				_axis = rhs.axes_[i];
				_span = rhs.spans_[i];
				_span2 = lhs.getSpan(_axis);
				float o = getOverlap(_span, _span2);

				if (o < minOverlap)
				{
					minOverlap = o;
					outAxis.x = _axis.x;
					outAxis.y = _axis.y;
				}
			}

			return minOverlap;
		}

		public static float overlapPolyRay(CollisionPoly lhs, CollisionRay rhs, ref UnityEngine.Vector2 outAxis)
		{
			// The ray's own axis seeds the minimum before the polygon's axes are checked.
			UnityEngine.Vector2 rhsSpan = lhs.getSpan(rhs.axis_);
			float minOverlap = getOverlap(rhs.span_, rhsSpan);
			outAxis.x = rhs.axis_.x;
			outAxis.y = rhs.axis_.y;

			for (int i = 0; i < lhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = lhs.axes_[i];
				UnityEngine.Vector2 span = lhs.spans_[i];
				rhsSpan = rhs.getSpan(axis);
				float o = getOverlap(span, rhsSpan);

				if (o < minOverlap)
				{
					minOverlap = o;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}
			}

			return minOverlap;
		}

		public static float overlapPolyTriangle(CollisionPoly lhs, CollisionTriangle rhs, ref UnityEngine.Vector2 outAxis)
		{
			// Triangle edge axes come first, then polygon axes. A strictly smaller overlap
			// replaces the current axis.
			UnityEngine.Vector2 _span = lhs.getSpan(rhs.axisAB_);
			float minOverlap = getOverlap(rhs.spanAB_, _span);
			outAxis.x = rhs.axisAB_.x;
			outAxis.y = rhs.axisAB_.y;

			_span = lhs.getSpan(rhs.axisBC_);
			float o = getOverlap(rhs.spanBC_, _span);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = rhs.axisBC_.x;
				outAxis.y = rhs.axisBC_.y;
			}

			_span = lhs.getSpan(rhs.axisCA_);
			o = getOverlap(rhs.spanCA_, _span);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = rhs.axisCA_.x;
				outAxis.y = rhs.axisCA_.y;
			}

			for (int i = 0; i < lhs.axes_.Count; ++i)
			{
				UnityEngine.Vector2 axis = lhs.axes_[i];
				UnityEngine.Vector2 span = lhs.spans_[i];
				_span = rhs.getSpan(axis);
				o = getOverlap(span, _span);

				if (o < minOverlap)
				{
					minOverlap = o;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}
			}

			return minOverlap;
		}

		public static float overlapPolyPoint(CollisionPoly lhs, CollisionPoint rhs, ref UnityEngine.Vector2 outAxis)
		{
			// With a zero-width span [d, d], getOverlap returns the distance from d to the nearer
			// end of the polygon's span, which is negative when the point is outside on that axis.
			UnityEngine.Vector2 _axis = lhs.axes_[0];
			UnityEngine.Vector2 _span = lhs.spans_[0];
			SPAN.x = Math.Vector2Util.Dot(rhs.pos_, _axis);
			SPAN.y = SPAN.x;
			float minOverlap = getOverlap(_span, SPAN);

			outAxis.x = _axis.x;
			outAxis.y = _axis.y;

			for (int i = 1; i < lhs.axes_.Count; ++i)
			{
				_axis = lhs.axes_[i];
				_span = lhs.spans_[i];
				SPAN.x = Math.Vector2Util.Dot(rhs.pos_, _axis);
				SPAN.y = SPAN.x;
				float o = getOverlap(_span, SPAN);

				if (o < minOverlap)
				{
					minOverlap = o;
					outAxis.x = _axis.x;
					outAxis.y = _axis.y;
				}
			}

			return minOverlap;
		}

		public static float overlapRayRay(CollisionRay lhs, CollisionRay rhs, ref UnityEngine.Vector2 outAxis)
		{
			UnityEngine.Vector2 span = rhs.getSpan(lhs.axis_);
			float o1 = getOverlap(lhs.span_, span);
			span = lhs.getSpan(rhs.axis_);
			float o2 = getOverlap(rhs.span_, span);

			// On equal overlaps the rhs axis is returned.
			if (o1 < o2)
			{
				outAxis.x = lhs.axis_.x;
				outAxis.y = lhs.axis_.y;
				return o1;
			}
			else
			{
				outAxis.x = rhs.axis_.x;
				outAxis.y = rhs.axis_.y;
				return o2;
			}
		}

		public static float overlapRayTriangle(CollisionRay lhs, CollisionTriangle rhs, ref UnityEngine.Vector2 outAxis)
		{
			UnityEngine.Vector2 _span = rhs.getSpan(lhs.axis_);
			// The ray's own axis sets the starting minimum, but outAxis is first written only
			// after the AB comparison. The else branch assigns lhs.axis_ when AB is not smaller.
			float minOverlap = getOverlap(lhs.span_, _span);
			_span = lhs.getSpan(rhs.axisAB_);
			float o = getOverlap(rhs.spanAB_, _span);

			if (o < minOverlap)
			{
                minOverlap = o;
				outAxis.x = rhs.axisAB_.x;
				outAxis.y = rhs.axisAB_.y;
			}
			else
			{
				outAxis.x = lhs.axis_.x;
				outAxis.y = lhs.axis_.y;
			}

			_span = lhs.getSpan(rhs.axisBC_);
			o = getOverlap(rhs.spanBC_, _span);

			if (o < minOverlap)
			{
                minOverlap = o;
				outAxis.x = rhs.axisBC_.x;
				outAxis.y = rhs.axisBC_.y;
			}

			_span = lhs.getSpan(rhs.axisCA_);
			o = getOverlap(rhs.spanCA_, _span);

			// The last candidate returns directly instead of updating minOverlap, which gives the
			// same result as the pattern above.
			if (o < minOverlap)
			{
				outAxis.x = rhs.axisCA_.x;
				outAxis.y = rhs.axisCA_.y;
				return o;
			}

			return minOverlap;
		}

		/// <summary>
		/// This returns zero depth along the ray's axis_ for any input, without looking at the
		/// point.
		/// </summary>
		public static float overlapRayPoint(CollisionRay lhs, CollisionPoint rhs, ref UnityEngine.Vector2 outAxis)
		{
			outAxis.x = lhs.axis_.x;
			outAxis.y = lhs.axis_.y;

			return 0;
		}

		public static float overlapTriangleTriangle(CollisionTriangle lhs, CollisionTriangle rhs, ref UnityEngine.Vector2 outAxis)
		{
			// lhs edges seed the search, with the AB/BC comparison setting the first outAxis, and
			// rhs edges follow.
			UnityEngine.Vector2 _span = rhs.getSpan(lhs.axisAB_);
			float minOverlap = getOverlap(lhs.spanAB_, _span);
			_span = rhs.getSpan(lhs.axisBC_);
			float o = getOverlap(lhs.spanBC_, _span);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = lhs.axisBC_.x;
				outAxis.y = lhs.axisBC_.y;
			}
			else
			{
				outAxis.x = lhs.axisAB_.x;
				outAxis.y = lhs.axisAB_.y;
			}

			_span = rhs.getSpan(lhs.axisCA_);
			o = getOverlap(lhs.spanCA_, _span);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = lhs.axisCA_.x;
				outAxis.y = lhs.axisCA_.y;
			}

			_span = lhs.getSpan(rhs.axisAB_);
			o = getOverlap(rhs.spanAB_, _span);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = rhs.axisAB_.x;
				outAxis.y = rhs.axisAB_.y;
			}

			_span = lhs.getSpan(rhs.axisBC_);
			o = getOverlap(rhs.spanBC_, _span);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = rhs.axisBC_.x;
				outAxis.y = rhs.axisBC_.y;
			}

			_span = lhs.getSpan(rhs.axisCA_);
			o = getOverlap(rhs.spanCA_, _span);
			if (o < minOverlap)
			{
				outAxis.x = rhs.axisCA_.x;
				outAxis.y = rhs.axisCA_.y;
				return o;
			}

			return minOverlap;
		}

		public static float overlapTrianglePoint(CollisionTriangle lhs, CollisionPoint rhs, ref UnityEngine.Vector2 outAxis)
		{
			// The point's projection on each edge axis is compared as a zero-width span, so the
			// result is the distance to the nearest edge along those axes.
			SPAN.x = (Math.Vector2Util.Dot(rhs.pos_, lhs.axisAB_));
			SPAN.y = SPAN.x;
			float minOverlap = getOverlap(lhs.spanAB_, SPAN);
			SPAN.x = (Math.Vector2Util.Dot(rhs.pos_, lhs.axisBC_));
			SPAN.y = SPAN.x;
			float o = getOverlap(lhs.spanBC_, SPAN);
			if (o < minOverlap)
			{
				minOverlap = o;
				outAxis.x = lhs.axisBC_.x;
				outAxis.y = lhs.axisBC_.y;
			}
			else
			{
				outAxis.x = lhs.axisAB_.x;
				outAxis.y = lhs.axisAB_.y;
			}

			SPAN.x = (Math.Vector2Util.Dot(rhs.pos_, lhs.axisCA_));
			SPAN.y = SPAN.x;
			o = getOverlap(lhs.spanCA_, SPAN);
			if (o < minOverlap)
			{
				outAxis.x = lhs.axisCA_.x;
				outAxis.y = lhs.axisCA_.y;
				return o;
			}

			return minOverlap;
		}

		/// <summary>
		/// Scratch vectors are shared by every method in the class. Each method writes them before
		/// reading, so no value carries between calls. Calls running at the same time would
		/// overwrite each other's values.
		/// </summary>
		private static UnityEngine.Vector2 SPAN;
		private static UnityEngine.Vector2 DIST;

		/// <summary>
		/// This returns zero depth with a fixed x-axis for any two points, without reading their
		/// positions.
		/// </summary>
		public static float overlapPointPoint(CollisionPoint lhs, CollisionPoint rhs, ref UnityEngine.Vector2 outAxis)
		{
			outAxis.x = 1;
			outAxis.y = 0;

			return 0;
		}

		#endregion
	}
}
