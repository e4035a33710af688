/*
 * Models a zero-radius point for 2D collision tests, using the same double dispatch as the other
 * shapes: collidesWith and getOverlap call the other shape's collidesWithPoint or
 * getOverlapWithPoint, which hands both shapes to a CollisionAlgorithms routine. Scaling and
 * rotation only record values, since a point has no extent, and its bounds, span and moment of
 * inertia are all degenerate.
 */
#region INCLUDES

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;

using Math;

using Loading;

using Rand = UnityEngine.Random;

#endregion

namespace Collision
{
	public class CollisionPoint : CollisionShape
	{
		/// <summary>
		/// Shared instance; moveTo and reset are public, so changes reach every holder.
		/// </summary>
		public static readonly CollisionPoint ZERO = new CollisionPoint(Vector2Util.ZERO);

		private CollisionPoint() :
			base(Vector2Util.ZERO, 0.0f)
		{
		}

		public CollisionPoint(Vector2 pos) :
			base(pos, 0.0f)
		{
		}

		public CollisionPoint(CollisionPoint o) :
			base(o)
		{
		}

		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> loadables = new List<Loadable>();
			loadables.Add(LoadableVector2.CreateInstance("Position", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<CollisionPoint, Vector2>("pos_")));
			return loadables;
		}

		/// <summary>
		/// A point has no extent, so the interval collapses to its projection.
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis)
		{
			float val = pos_.x * axis.x + pos_.y * axis.y;
			return new Vector2(val, val);
		}

		/// <summary>
		/// Only o's radius counts, since the point's own is 0; when o is another point this becomes
		/// sqrDist &lt; 0, which never holds, so two points never collide here. A point exactly on
		/// a circle's edge also fails the strict test.
		/// </summary>
		public override bool collidesWith(CollisionShape o)
		{
			float sqrDist = (pos_.x - o.pos_.x) * (pos_.x - o.pos_.x) + (pos_.y - o.pos_.y) * (pos_.y - o.pos_.y);
			return sqrDist < o.r_ * o.r_ && o.collidesWithPoint(this);
		}

		internal override bool collidesWithCircle(CollisionCircle o)
		{
			return true;
		}

		internal override bool collidesWithPoly(CollisionPoly o)
		{
			// These routines take the point second, so the other shape is passed first.
			return CollisionAlgorithms.checkPolyPoint(o, this);
		}

		internal override bool collidesWithRay(CollisionRay o)
		{
			return CollisionAlgorithms.checkRayPoint(o, this);
		}

		internal override bool collidesWithTriangle(CollisionTriangle o)
		{
			return CollisionAlgorithms.checkTrianglePoint(o, this);
		}

		internal override bool collidesWithPoint(CollisionPoint o)
		{
			return true;
		}

		public override float getOverlap(CollisionShape o, ref Vector2 outAxis)
		{
			return o.getOverlapWithPoint(this, ref outAxis);
		}

		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapCirclePoint(o, this, ref outAxis);
		}

		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapPolyPoint(o, this, ref outAxis);
		}

		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapRayPoint(o, this, ref outAxis);
		}

		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapTrianglePoint(o, this, ref outAxis);
		}

		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapPointPoint(this, o, ref outAxis);
		}

		public override void rotateRad(float angle)
		{
			this.orientation_ += angle;
		}

		public override void setScale(float scale)
		{
			this.scale_ = scale;
		}

		public override void moveTo(Vector2 pos)
		{
			this.pos_ = pos;
		}

		/// <summary>
		/// r_ is not touched, so it keeps the 0 set by the constructors.
		/// </summary>
		public void reset(Vector2 pos)
		{
			this.pos_.x = pos.x;
			this.pos_.y = pos.y;
			this.scale_ = 1.0f;
			this.orientation_ = 0.0f;
		}

		/// <summary>
		/// Zero-size box at the point, in the same (x-min, x-max, y-min, y-max) order that
		/// CollisionCircle.getBounds uses.
		/// </summary>
		public override AABBox getBounds()
		{
			return new AABBox(pos_.x, pos_.x, pos_.y, pos_.y);
		}

		public override float computeMomentOfInertia()
		{
			return 0.0f;
		}

		public override object Clone()
		{
			return new CollisionPoint(this);
		}

		/// <summary>
		/// Returns the origin twice, a zero-length outline relative to pos_.
		/// </summary>
		public override List<Vector2> getRelativeOutlinePoints()
		{
			List<Vector2> outlinePoints = new List<Vector2>();

			outlinePoints.Add(Vector2Util.ZERO);
			outlinePoints.Add(Vector2Util.ZERO);
			return outlinePoints;
		}
	}
}
