/*
 * Abstract base for 2D collision shapes. It stores a position, a radius, an orientation in radians
 * and a scale. Subclasses supply movement, rotation, scaling, bounds and the type-specific
 * collision and overlap tests. containsPos first rejects points outside the radius, then hands the
 * exact test to collidesWithPoint. Degree-based orientation calls convert to radians and funnel
 * into rotateRad.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Collision
{

	public abstract class CollisionShape : Math.IArea, ICloneable
	{
		protected CollisionShape ()
		{ }

		public CollisionShape (Vector2 pos, float r)
		{
			pos_ = pos;
			r_ = r;
		}

		/// <summary>
		/// Copies the position and radius through the main constructor, then the scale and
		/// orientation.
		/// </summary>
		public CollisionShape (CollisionShape o) : this (o.pos_, o.r_)
		{
			scale_ = o.scale_;
			orientation_ = o.orientation_;
		}

		public virtual Vector2 getPosition ()
		{
			return pos_;
		}

		internal Vector2 pos_;

		internal float r_ = 0f;

		/// <summary>
		/// Kept in radians; the degree getters and setters convert at the boundary.
		/// </summary>
		internal float orientation_ = 0f;

		internal float scale_ = 1f;

		public float getRadius ()
		{
			return r_;
		}

		public abstract void moveTo (Vector2 pos);

		public virtual void move (Vector2 dist)
		{
			moveTo (pos_ + dist);
		}

		internal abstract Vector2 getSpan (Vector2 axis);

		#region collision detection
		// collision detection.
		// 2-dimensional - we do not care about exact collisions in 3D space (e.g. sphere in y > 0).
		
		public bool containsPos (Vector2 pos)
		{
			// circle? circle contains pos iff |this.pos - pos|^2 < r^2 
			float distX = pos_.x - pos.x;
			float distY = pos_.y - pos.y;
			float distR = distX * distX + distY * distY;
			// Compares squared values to skip a square root. For pos_ (0,0), r_ 2 and point (1,1),
			// distR is 2 < 4, so the exact test runs. Point (3,0) gives 9 and returns false at
			// once. Points exactly on the radius are rejected.
			if (distR < r_ * r_)//hit?
			{
				// Reuses the shared point object instead of allocating, resetting it to pos before
				// each test.
				CollisionAlgorithms.IAREA_POINT.reset (pos);
				return collidesWithPoint (CollisionAlgorithms.IAREA_POINT);
			}
			return false;
		}
		
		public abstract bool collidesWith (CollisionShape o);

		internal abstract bool collidesWithCircle (CollisionCircle o);
		
		internal abstract bool collidesWithPoly (CollisionPoly o);
		
		internal abstract bool collidesWithRay (CollisionRay o);
		
		internal abstract bool collidesWithTriangle (CollisionTriangle o);
		
		internal abstract bool collidesWithPoint (CollisionPoint o);

		// overlap retrieval
		public abstract float getOverlap (CollisionShape o, ref Vector2 outAxis);

		internal abstract float getOverlapWithCircle (CollisionCircle o, ref Vector2 outAxis);
		internal abstract float getOverlapWithPoly (CollisionPoly o, ref Vector2 outAxis);
		internal abstract float getOverlapWithRay (CollisionRay o, ref Vector2 outAxis);
		internal abstract float getOverlapWithTriangle (CollisionTriangle o, ref Vector2 outAxis);
		internal abstract float getOverlapWithPoint (CollisionPoint o, ref Vector2 outAxis);
		#endregion

		public void rotate (float angle)
		{
			rotateRad (angle * Mathf.Deg2Rad);
		}
		
		public abstract void rotateRad (float angle);

		public void setOrientationRad (float angle)
		{
			// rotateRad takes a change of angle, so target minus current is the turn needed:
			// current 1 rad, target 1.5 rotates by 0.5.
			rotateRad (angle - orientation_);
		}

		public void setOrientation (float angle)
		{
			// Converts the degree input to radians before subtracting, because orientation_ is
			// stored in radians.
			rotateRad (angle * Mathf.Deg2Rad - orientation_);
		}

		public float getOrientation ()
		{
			return orientation_ * Mathf.Rad2Deg;
		}

		public float getOrientationRad ()
		{
			return orientation_;
		}

		public abstract void setScale (float scale);

		public float getScale ()
		{
			return scale_;
		}

		public abstract Math.AABBox getBounds ();

		public abstract float computeMomentOfInertia ();

		public abstract object Clone ();

		// SAT compatibility
		public abstract List<Vector2> getRelativeOutlinePoints ();
	}
}
