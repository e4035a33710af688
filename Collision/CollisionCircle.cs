/*
 * Models a circle for 2D collision tests, keeping its centre pos_ and radius r_ in the
 * CollisionShape base alongside scale_ and orientation_. Queries use double dispatch: collidesWith
 * and getOverlap call the other shape's collidesWithCircle or getOverlapWithCircle, which passes
 * both shapes to the matching CollisionAlgorithms routine. collidesWith first rejects pairs whose
 * bounding circles are apart, so the circle and point callbacks simply return true.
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
	public class CollisionCircle : CollisionShape
	{
		/// <summary>
		/// Shared instance; reset and setRadius are public, so changing it changes it for every
		/// holder.
		/// </summary>
		public static readonly CollisionCircle DUMMY_CIRCLE = new CollisionCircle(Vector2Util.ZERO, 0.0f);

		private CollisionCircle() :
			base(Vector2Util.ZERO, 0.0f)
		{
		}

		public CollisionCircle(Vector2 pos, float r) :
			base(pos, r)
		{
		}

		public CollisionCircle(CollisionCircle o) :
			base(o)
		{
		}

		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> loadables = new List<Loadable>();
			loadables.Add(LoadableVector2.CreateInstance("Position", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<CollisionCircle, Vector2>("pos_")));
			loadables.Add(LoadableFloat.CreateInstance("Radius", 0.0f, LoadableUtil.SetVarByNameCallback<CollisionCircle, float>("r_")));
			return loadables;
		}

		/// <summary>
		/// Resetting scale_ to 1 makes r the base radius that later setScale calls rescale.
		/// </summary>
		public void reset(Vector2 pos, float r)
		{
			this.pos_ = pos;
			this.r_ = r;
			this.scale_ = 1.0f;
			this.orientation_ = 0.0f;
		}

		public void reset(Vector2 pos)
		{
			this.pos_ = pos;
			this.r_ = 0.0f;
			this.scale_ = 1.0f;
			this.orientation_ = 0.0f;
		}

		public void setRadius(float radius)
		{
			r_ = radius;
		}

		/// <summary>
		/// Widens the centre's projection by r_ on each side without scaling by the axis length, so
		/// this is the circle's shadow only for a unit axis; centre (3,4), axis (1,0) and r_ 2 give
		/// (1,5).
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis)
		{
			float val = pos_.x * axis.x + pos_.y * axis.y;
			return new Vector2(val - r_, val + r_);
		}

		/// <summary>
		/// Strict test: radii 1 and 2 with centres 3 apart give 9 &lt; 9, which is false, so
		/// touching shapes do not collide.
		/// </summary>
		public override bool collidesWith(CollisionShape o)
		{
			float dist = r_ + o.r_;
			float sqrDist = (pos_.x - o.pos_.x) * (pos_.x - o.pos_.x) + (pos_.y - o.pos_.y) * (pos_.y - o.pos_.y);
			return sqrDist < dist * dist && o.collidesWithCircle(this);
		}

		internal override bool collidesWithCircle(CollisionCircle o)
		{
			return true;
		}

		internal override bool collidesWithPoly(CollisionPoly o)
		{
			return CollisionAlgorithms.checkCirclePoly(this, o);
		}

		internal override bool collidesWithRay(CollisionRay o)
		{
			return CollisionAlgorithms.checkCircleRay(this, o);
		}

		internal override bool collidesWithTriangle(CollisionTriangle o)
		{
			return CollisionAlgorithms.checkCircleTriangle(this, o);
		}

		internal override bool collidesWithPoint(CollisionPoint o)
		{
			return true;
		}

		public override float getOverlap(CollisionShape o, ref Vector2 outAxis)
		{
			return o.getOverlapWithCircle(this, ref outAxis);
		}

		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapCircleCircle(this, o, ref outAxis);
		}

		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapCirclePoly(this, o, ref outAxis);
		}

		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapCircleRay(this, o, ref outAxis);
		}

		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapCircleTriangle(this, o, ref outAxis);
		}

		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapCirclePoint(this, o, ref outAxis);
		}

		public override void rotateRad(float angle)
		{
			this.orientation_ += angle;
		}

		/// <summary>
		/// Dividing by the old scale recovers the base radius: r_ 6 at scale_ 2 is 3, so scale 3
		/// gives 9. scale_ must be non-zero.
		/// </summary>
		public override void setScale(float scale)
		{
			this.r_ = this.r_ / this.scale_ * scale;
			this.scale_ = scale;
		}

		public override void moveTo(Vector2 pos)
		{
			this.pos_ = pos;
		}

		public override AABBox getBounds()
		{
			return new AABBox(pos_.x - r_, pos_.x + r_, pos_.y - r_, pos_.y + r_);
		}

		public override float computeMomentOfInertia()
		{
			return Mathf.PI * 0.5f * MathUtil.Square(r_ * r_);
		}

		public override object Clone()
		{
			return new CollisionCircle(this);
		}

		public override List<Vector2> getRelativeOutlinePoints()
		{
			// Below radius 8 there are 16 points, otherwise 2·(int)r_+1, so r_ 20 gives 41 points
			// at steps of 360/41 ≈ 8.78; points are offsets from the centre.
			int points = r_ < 8.0f ? 16 : 2 * (int)r_ + 1;
			List<Vector2> outlinePoints = new List<Vector2>();

			for (int i = 0; i < points; i++)
			{
				float angle = 360.0f / points * i;
				Vector2 point = Vector2Util.Create(angle, r_);
				outlinePoints.Add(point);
			}

			return outlinePoints;
		}
	}
}
