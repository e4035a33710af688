/*
 * Models a polygon or box for 2D collision tests, storing vertex offsets from the centre pos_,
 * unit edge normals, and per-normal intervals that CollisionAlgorithms routines read. Constructors
 * and reset overloads build these from a point list or a rectangle. Every change to position,
 * rotation or scale has to refresh projs_ and spans_, which the mutators do through
 * computeProjections and computeSpans. pivot_ separates the reported position from the centre, and
 * rotation turns the shape about that reported position. Collision queries use the same double
 * dispatch and bounding-circle prefilter as the other shapes.
 */
#region INCLUDES

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;

using Math;

using Util;

using Loading;

using Rand = UnityEngine.Random;

#endregion

namespace Collision
{
	public class CollisionPoly : CollisionShape
	{
		/// <summary>
		/// Built from float.MinValue to float.MaxValue: the centre is 0, but MaxValue - MinValue
		/// overflows to positive infinity, so the extents, r_ and corners are infinite and the
		/// spans run from -∞ to +∞. Because it is shared and mutable, moving it affects every
		/// holder.
		/// </summary>
		public static readonly CollisionPoly UNLIMITED = new CollisionPoly(float.MinValue, float.MaxValue, float.MinValue, float.MaxValue);

		/// <summary>
		/// Offset from the reported position (getPosition) to the centre pos_; moveTo, getPosition,
		/// rotateRad and getRelativeOutlinePoints all go through it.
		/// </summary>
		private Vector2 pivot_;
		/// <summary>
		/// Vertex offsets from pos_, so moving the shape only changes pos_.
		/// </summary>
		internal List<Vector2> points_ = new List<Vector2>();
		/// <summary>
		/// Unit edge normals; index i in axes_, projs_ and spans_ refers to the same axis.
		/// </summary>
		internal List<Vector2> axes_ = new List<Vector2>();
		/// <summary>
		/// Per axis, the min (x) and max (y) of the vertex offsets projected onto it, independent
		/// of pos_.
		/// </summary>
		internal List<Vector2> projs_ = new List<Vector2>();
		/// <summary>
		/// Per axis, projs_ shifted by the projection of pos_, giving the world interval.
		/// </summary>
		internal List<Vector2> spans_ = new List<Vector2>();

		private CollisionPoly() :
			base(Vector2Util.ZERO, 0.0f)
		{
		}

		/// <summary>
		/// pivot_ is set to the centre, so getPosition starts at (0,0) and moveTo(p) places the
		/// input points offset by p. r_ is the largest vertex distance from the centre: for a 2×2
		/// square centred at (1,1) every squared offset is 2, giving √2.
		/// </summary>
		public CollisionPoly(List<Vector2> points)
		{
			this.orientation_ = 0.0f;

			this.pos_ = PolygonUtil.ComputeCentroid(points);
			this.pivot_ = this.pos_;

			this.r_ = 0.0f;
			float lenSqr = 0.0f;

			int sz = points.Count;
			Vector2 last = ListUtil.Last(points);

			for (int i = 0; i < sz; ++i)
			{
				Vector2 cur = points[i];
				// diff uses last, so points_[i] holds input i-1 (points_[0] is the final input
				// point) and is the start of the edge whose normal goes into axes_[i].
				Vector2 diff = last - this.pos_;

				lenSqr = diff.sqrMagnitude;
				if (this.r_ < lenSqr)
					this.r_ = lenSqr;

				this.points_.Add(diff);

				var axis = Vector2Util.PerpCopy(cur - last);
				// Repeated consecutive points give a zero-length edge, which Unity's Normalize
				// turns into a zero axis.
				axis.Normalize();
				axes_.Add(axis);
				spans_.Add(new Vector2());

				last = cur;
			}

			this.r_ = Mathf.Sqrt(this.r_);

			computeProjections();
			computeSpans();
		}

		/// <summary>
		/// The representing rectangle is centered at "pos" with width of extents.x * 2 and length of extents.y * 2.
		/// </summary>
		public CollisionPoly(Vector2 pos, Vector2 extents)
			: this(pos, extents, true)
		{ }

		/// <summary>
		/// If pivotOnCenter is true then the rectangle is pivoted at its center.
		/// </summary>
		public CollisionPoly(Vector2 pos, Vector2 extents, bool pivotOnCenter)
		{
			this.pos_ = pos;

			this.r_ = extents.magnitude;
			// With false, pivot_ equals pos_, so getPosition returns (0,0) until the box is moved,
			// and rotation turns the box about that reported position rather than its centre.
			if (pivotOnCenter)
			{
				pivot_.x = 0.0f;
				pivot_.y = 0.0f;
			}
			else
			{
				pivot_.x = this.pos_.x;
				pivot_.y = this.pos_.y;
			}

			this.points_.Add(new Vector2(extents.x, extents.y));
			this.points_.Add(new Vector2(extents.x, -extents.y));
			this.points_.Add(new Vector2(-extents.x, -extents.y));
			this.points_.Add(new Vector2(-extents.x, extents.y));

			// Opposite box edges share a normal, so two axes are enough, and their projs_ are set
			// directly as (-extent, +extent) instead of through computeProjections.
			this.axes_.Add(Vector2Util.UNIT_X);
			this.axes_.Add(Vector2Util.UNIT_Y);

			this.projs_.Add(new Vector2(-extents.x, extents.x));
			this.projs_.Add(new Vector2(-extents.y, extents.y));

			this.spans_.Add(new Vector2());
			this.spans_.Add(new Vector2());

			computeSpans();
		}

		public CollisionPoly(float left, float right, float top, float bottom)
			: this(left, right, top, bottom, true)
		{ }

		/// <summary>
		/// Left 0, right 4, top 0, bottom 2 give centre (2,1) and extents (2,1); right &lt; left or
		/// bottom &lt; top would give projs_ whose minimum exceeds the maximum.
		/// </summary>
		public CollisionPoly(float left, float right, float top, float bottom, bool pivotOnCenter)
			: this(new Vector2((left + right) * 0.5f, (top + bottom) * 0.5f), new Vector2((right - left) * 0.5f, (bottom - top) * 0.5f), pivotOnCenter)
		{ }

		public CollisionPoly(Rect aabb)
			: this(aabb.xMin, aabb.xMax, aabb.yMin, aabb.yMax)
		{ }

		public CollisionPoly(AABBox aabb)
			: this(aabb.l_, aabb.r_, aabb.t_, aabb.b_)
		{ }

		/// <summary>
		/// The lists receive copies of the elements, so later changes to one polygon do not reach
		/// the other.
		/// </summary>
		public CollisionPoly(CollisionPoly o)
			: base(o)
		{
			this.pivot_ = o.pivot_;
			this.points_.AddRange(o.points_);
			this.axes_.AddRange(o.axes_);
			this.projs_.AddRange(o.projs_);
			this.spans_.AddRange(o.spans_);
		}

		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> loadables = new List<Loadable>();
			loadables.Add(LoadableList.CreateInstance<Vector2>("Points", null, SetPoints));
			return loadables;
		}

		/// <summary>
		/// target must be a CollisionPoly; otherwise me is null and reset throws.
		/// </summary>
		private static void SetPoints(object target, List<Vector2> points)
		{
			var me = target as CollisionPoly;
			me.reset(points);
		}

		/// <summary>
		/// Same build as the list constructor, but it clears the lists first so the per-axis lists
		/// stay aligned when the vertex count changes, and it resets scale_ and orientation_.
		/// </summary>
		public void reset(List<Vector2> points)
		{
			this.axes_.Clear();
			this.projs_.Clear();
			this.spans_.Clear();
			this.points_.Clear();
			this.scale_ = 1.0f;
			this.orientation_ = 0.0f;

			this.pos_ = PolygonUtil.ComputeCentroid(points);
			this.pivot_ = this.pos_;

			this.r_ = 0.0f;
			float lenSqr = 0.0f;

			int sz = points.Count;
			Vector2 last = ListUtil.Last(points);

			for (int i = 0; i < sz; ++i)
			{
				Vector2 cur = points[i];
				Vector2 diff = last - this.pos_;

				lenSqr = diff.sqrMagnitude;
				if (this.r_ < lenSqr)
					this.r_ = lenSqr;

				this.points_.Add(diff);

				var axis = Vector2Util.PerpCopy(cur - last);
				axis.Normalize();
				axes_.Add(axis);
				spans_.Add(new Vector2());

				last = cur;
			}

			this.r_ = Mathf.Sqrt(this.r_);

			computeProjections();
			computeSpans();
		}

		public void reset(float left, float right, float top, float bottom)
		{
			reset(left, right, top, bottom, true);
		}

		public void reset(float left, float right, float top, float bottom, bool pivotOnCenter)
		{
			this.axes_.Clear();
			this.projs_.Clear();
			this.spans_.Clear();
			this.points_.Clear();
			this.scale_ = 1.0f;
			this.orientation_ = 0.0f;

			this.pos_.x = (left + right) * 0.5f;
			this.pos_.y = (top + bottom) * 0.5f;

			if (pivotOnCenter)
			{
				pivot_.x = 0.0f;
				pivot_.y = 0.0f;
			}
			else
			{
				pivot_.x = this.pos_.x;
				pivot_.y = this.pos_.y;
			}

			// Makes the bounds centre-relative: 0, 4, 0, 2 become -2, 2, -1, 1, so halfW is 2,
			// halfH is 1 and r_ = √5 ≈ 2.24.
			left -= this.pos_.x;
			right -= this.pos_.x;
			top -= this.pos_.y;
			bottom -= this.pos_.y;

			this.points_.Add(new Vector2(left, top));
			this.points_.Add(new Vector2(left, bottom));
			this.points_.Add(new Vector2(right, bottom));
			this.points_.Add(new Vector2(right, top));

			this.axes_.Add(Vector2Util.UNIT_X);
			this.axes_.Add(Vector2Util.UNIT_Y);

			float halfW = (right - left) * 0.5f;
			float halfH = (bottom - top) * 0.5f;
			this.r_ = halfW * halfW + halfH * halfH;
			this.r_ = Mathf.Sqrt(this.r_);

			this.projs_.Add(new Vector2(-halfW, halfW));
			this.projs_.Add(new Vector2(-halfH, halfH));

			this.spans_.Add(new Vector2());
			this.spans_.Add(new Vector2());

			computeSpans();
		}

		public void reset(Vector2 pos, Vector2 extents)
		{
			reset(pos, extents, true);
		}

		public void reset(Vector2 pos, Vector2 extents, bool pivotOnCenter)
		{
			this.axes_.Clear();
			this.projs_.Clear();
			this.spans_.Clear();
			this.points_.Clear();
			this.scale_ = 1.0f;
			this.orientation_ = 0.0f;

			this.pos_ = pos;
			this.r_ = extents.magnitude;

			if (pivotOnCenter)
			{
				pivot_.x = 0.0f;
				pivot_.y = 0.0f;
			}
			else
			{
				pivot_.x = this.pos_.x;
				pivot_.y = this.pos_.y;
			}

			this.points_.Add(new Vector2(extents.x, extents.y));
			this.points_.Add(new Vector2(extents.x, -extents.y));
			this.points_.Add(new Vector2(-extents.x, -extents.y));
			this.points_.Add(new Vector2(-extents.x, extents.y));

			this.axes_.Add(Vector2Util.UNIT_X);
			this.axes_.Add(Vector2Util.UNIT_Y);

			this.projs_.Add(new Vector2(-extents.x, extents.x));
			this.projs_.Add(new Vector2(-extents.y, extents.y));

			this.spans_.Add(new Vector2());
			this.spans_.Add(new Vector2());

			computeSpans();
		}

		/// <summary>
		/// Needs at least one point. The else-if is enough because a value below the current
		/// minimum cannot also exceed the maximum.
		/// </summary>
		private void computeProjections()
		{
			this.projs_.Clear();

			int axesCount = this.axes_.Count;
			int pointsCount = this.points_.Count;
			for (int i = 0; i < axesCount; ++i)
			{
				Vector2 axis = axes_[i];
				Vector2 point = points_[0];
				float val = Vector2Util.Dot(point, axis);
				Vector2 proj = new Vector2(val, val);
				for (int j = 1; j < pointsCount; ++j)
				{
					point = this.points_[j];
					val = Vector2Util.Dot(point, axis);
					if (val < proj.x)
						proj.x = val;
					else if (val > proj.y)
						proj.y = val;
				}
				this.projs_.Add(proj);
			}
		}

		/// <summary>
		/// pos (2,1), axis (1,0) and proj (-2,2) give (0,4). Loops over spans_, so axes_ and projs_
		/// need at least as many entries.
		/// </summary>
		private void computeSpans()
		{
			int count = this.spans_.Count;
			for (int i = 0; i < count; ++i)
			{
				Vector2 axis = axes_[i];
				Vector2 proj = projs_[i];
				float val = Vector2Util.Dot(pos_, axis);
				this.spans_[i] = new Vector2(val + proj.x, val + proj.y);
			}
		}

		/// <summary>
		/// Recomputes the interval for any axis from the offsets, without reading or updating the
		/// cached lists.
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis)
		{
			Vector2 point = points_[0];
			float val = Vector2Util.Dot(point, axis);
			Vector2 proj = new Vector2(val, val);
			int count = this.points_.Count;
			for (int i = 1; i < count; ++i)
			{
				point = points_[i];
				val = Vector2Util.Dot(point, axis);
				if (val < proj.x)
					proj.x = val;
				else if (val > proj.y)
					proj.y = val;
			}

			val = Vector2Util.Dot(pos_, axis);
			proj.x = proj.x + val;
			proj.y = proj.y + val;

			return proj;
		}

		/// <summary>
		/// pos is compared with points_, which are offsets from pos_, so it must be given in that
		/// frame. Returns the unit direction from pos to the nearest vertex; ties keep the lowest
		/// index, and a pos lying on a vertex yields a zero vector.
		/// </summary>
		internal Vector2 getClosestVertexAxis(Vector2 pos)
		{
			Vector2 point;
			float dist = float.MaxValue;
			int index = 0;
			int count = this.points_.Count;
			for (int i = 0; i < count; ++i)
			{
				point = this.points_[i];
				float curDist = (point - pos).sqrMagnitude;
				if (curDist < dist)
				{
					dist = curDist;
					index = i;
				}
			}

			point = points_[index];
			Vector2 axis = point - pos;
			axis.Normalize();
			return axis;
		}

		public override bool collidesWith(CollisionShape o)
		{
			float dist = r_ + o.r_;
			float sqrDist = (pos_.x - o.pos_.x) * (pos_.x - o.pos_.x) + (pos_.y - o.pos_.y) * (pos_.y - o.pos_.y);
			return sqrDist < dist * dist && o.collidesWithPoly(this);
		}

		internal override bool collidesWithCircle(CollisionCircle o)
		{
			return CollisionAlgorithms.checkCirclePoly(o, this);
		}

		internal override bool collidesWithPoly(CollisionPoly o)
		{
			return CollisionAlgorithms.checkPolyPoly(this, o);
		}

		internal override bool collidesWithRay(CollisionRay o)
		{
			return CollisionAlgorithms.checkPolyRay(this, o);
		}

		internal override bool collidesWithTriangle(CollisionTriangle o)
		{
			return CollisionAlgorithms.checkPolyTriangle(this, o);
		}

		internal override bool collidesWithPoint(CollisionPoint o)
		{
			return CollisionAlgorithms.checkPolyPoint(this, o);
		}

		public override float getOverlap(CollisionShape o, ref Vector2 outAxis)
		{
			return o.getOverlapWithPoly(this, ref outAxis);
		}

		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapCirclePoly(o, this, ref outAxis);
		}

		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapPolyPoly(this, o, ref outAxis);
		}

		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapPolyRay(this, o, ref outAxis);
		}

		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapPolyTriangle(this, o, ref outAxis);
		}

		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapPolyPoint(this, o, ref outAxis);
		}

		/// <summary>
		/// projs_ stay valid because offsets and axes turn together, leaving each dot product
		/// unchanged; spans_ are refreshed because the centre's projection onto the turned axes
		/// changes.
		/// </summary>
		public override void rotateRad(float angle)
		{
			this.orientation_ += angle;
			float sin = Mathf.Sin(angle);
			float cos = Mathf.Cos(angle);
			Vector2 val = new Vector2();
			Vector2 point;
			int count = this.points_.Count;
			for (int i = 0; i < count; ++i)
			{
				point = points_[i];
				val.x = point.x * cos - point.y * sin;
				val.y = point.x * sin + point.y * cos;
				this.points_[i] = val;
			}

			count = this.axes_.Count;
			for (int i = 0; i < count; ++i)
			{
				point = axes_[i];
				val.x = point.x * cos - point.y * sin;
				val.y = point.x * sin + point.y * cos;
				this.axes_[i] = val;
			}

			// Turns the centre about the reported position P: pivot (5,0) turned by π/2 becomes
			// (0,5), moving pos_ from P+(5,0) to P+(0,5).
			this.pos_ -= this.pivot_;
			val.x = this.pivot_.x * cos - this.pivot_.y * sin;
			val.y = this.pivot_.x * sin + this.pivot_.y * cos;
			this.pivot_ = val;
			this.pos_ += this.pivot_;

			this.computeSpans();
		}

		/// <summary>
		/// Uniform scaling leaves normal directions alone, so axes_ are kept, and pivot_ is not
		/// scaled. Going from scale_ 1 to 2 gives factor 2, doubling the offsets, projs_ and r_.
		/// </summary>
		public override void setScale(float scale)
		{
			if (scale != this.scale_)
			{
				float factor = scale / this.scale_;
				int count = points_.Count;
				for (int i = 0; i < count; ++i)
					points_[i] *= factor;
				this.computeProjections();
				this.computeSpans();
				this.r_ *= factor;
				this.scale_ = scale;
			}
		}

		public override void moveTo(Vector2 pos)
		{
			this.pos_ = pos + this.pivot_;
			this.computeSpans();
		}

		public override void move(Vector2 dist)
		{
			pos_ += dist;
			this.computeSpans();
		}

		public override Vector2 getPosition()
		{
			return this.pos_ - this.pivot_;
		}

		public override AABBox getBounds()
		{
			Vector2 point = points_[0];
			float xMin = point.x, xMax = point.x, yMin = point.y, yMax = point.y;

			int sz = points_.Count;
			for (int i = 1; i < sz; ++i)
			{
				point = points_[i];
				if (point.x < xMin)
					xMin = point.x;
				else if (point.x > xMax)
					xMax = point.x;

				if (point.y < yMin)
					yMin = point.y;
				else if (point.y > yMax)
					yMax = point.y;
			}

			return new AABBox(pos_.x + xMin, pos_.x + xMax, pos_.y + yMin, pos_.y + yMax);
		}

		/// <summary>
		/// Sums (x_i² + x_i·x_j + x_j² + y_i² + y_i·y_j + y_j²)·Cross(point, prev) over all edges
		/// and divides by 12; the offsets are about pos_, and the sign follows the vertex winding.
		/// </summary>
		public override float computeMomentOfInertia()
		{
			float som = 0f;

			Vector2 prev = this.points_[this.points_.Count - 1];
			foreach (Vector2 point in this.points_)
			{
				som += (point.x * (point.x + prev.x) + prev.x * prev.x + point.y * (point.y + prev.y) + prev.y * prev.y) * Vector2Util.Cross(point, prev);

				prev = point;
			}

			return som / 12f;

		}

		public override object Clone()
		{
			return new CollisionPoly(this);
		}

		/// <summary>
		/// For an unscaled polygon built from a point list, this returns the input points, starting
		/// with the final one.
		/// </summary>
		public override List<Vector2> getRelativeOutlinePoints()
		{
			List<Vector2> outlinePoints = new List<Vector2>();

			int count = points_.Count;
			// Re-add pivot to points
			for (int i = 0; i < count; ++i)
			{
				outlinePoints.Add(points_[i] + pivot_);
			}

			return outlinePoints;
		}
	}
}
