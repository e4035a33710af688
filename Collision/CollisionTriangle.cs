/*
 * Represents a triangle as a collision shape. The vertices are stored relative to their centroid
 * pos_, along with a unit normal for each edge and the min/max range the vertices project to on
 * each normal. Each range is kept both locally (proj) and shifted by pos_ into world space (span).
 * The constructor or reset derives all of these from three world points, and moves, rotation and
 * scaling each end up recomputing spans. collidesWith first rejects pairs by bounding radius, then
 * dispatches on the other shape's type to a shared algorithm class. pivot_ is the offset from the
 * reported position to the centroid, and rotation turns about that position.
 */
using UnityEngine;
using Math;
using Loading;
using System;
using System.Collections.Generic;
namespace Collision {
	public class CollisionTriangle : CollisionShape {
		//point of triangle
		internal Vector2 pointA_;
		/// <summary>
		/// Once built, each point holds its offset from the centroid pos_ rather than a world
		/// position, so a world vertex is pos_ plus the point.
		/// </summary>
		internal Vector2 pointB_;
		internal Vector2 pointC_;
		//projection ranges
		internal Vector2 axisAB_ = new Vector2();
		/// <summary>
		/// Unit normals of edges AB, BC and CA: an edge (dx, dy) gives (-dy, dx), so A(0,0), B(3,0)
		/// yields (0,3), normalized to (0,1).
		/// </summary>
		internal Vector2 axisBC_ = new Vector2();
		internal Vector2 axisCA_ = new Vector2();
		/// <summary>
		/// Local projection ranges of the three vertices on each axis, stored as min in x and max
		/// in y.
		/// </summary>
		internal Vector2 projAB_ = new Vector2();
		internal Vector2 projBC_ = new Vector2();
		internal Vector2 projCA_ = new Vector2();
		/// <summary>
		/// The same ranges offset by pos_ dotted with each axis, giving world-space intervals that
		/// computeSpans keeps current.
		/// </summary>
		internal Vector2 spanAB_ = new Vector2();
		internal Vector2 spanBC_ = new Vector2();
		internal Vector2 spanCA_ = new Vector2();
		/// <summary>
		/// Offset from the reported position (getPosition) to pos_; it starts equal to the
		/// centroid, so the initial reported position is the world origin.
		/// </summary>
		internal Vector2 pivot_;

		/// <summary>
		/// Leaves vertices and axes zeroed until reset assigns them.
		/// </summary>
		private CollisionTriangle () : base(Vector2Util.ZERO, 0) {
		}
		
		public CollisionTriangle(Vector2 pointA, Vector2 pointB, Vector2 pointC)
		{
			// The centroid becomes pos_, and r_ below ends as the largest vertex distance from it:
			// A(0,0), B(3,0), C(0,3) gives centroid (1,1), squared distances 2, 5 and 5, and r_ =
			// √5 ≈ 2.24.
			pos_ = (pointA + pointB + pointC) / 3;
			pivot_ = pos_;
			pointA_ = pointA;
			pointB_ = pointB;
			pointC_ = pointC;

			// Axes are taken from the world points before they are shifted; translation does not
			// change edge directions.
			axisAB_.x = pointA_.y - pointB_.y;
			axisAB_.y = pointB_.x - pointA_.x;
			axisAB_.Normalize();

			axisBC_.x = pointB_.y - pointC_.y;
			axisBC_.y = pointC_.x - pointB_.x;
			axisBC_.Normalize();

			axisCA_.x = pointC_.y - pointA_.y;
			axisCA_.y = pointA_.x - pointC_.x;
			axisCA_.Normalize();

			pointA_.x -= pos_.x;
			pointA_.y -= pos_.y;
			// r_ holds squared distances while comparing, and the square root is taken once at the
			// end.
			r_ = pointA_.x * pointA_.x + pointA_.y * pointA_.y;

			pointB_.x -= pos_.x;
			pointB_.y -= pos_.y;
			float dist = pointB_.x * pointB_.x + pointB_.y * pointB_.y;
			if (r_ < dist) r_ = dist;

			pointC_.x -= pos_.x;
			pointC_.y -= pos_.y;
			dist = pointC_.x * pointC_.x + pointC_.y * pointC_.y;
			if (r_ < dist) r_ = dist;

			r_ = Mathf.Sqrt(r_);

			// Projections need the centroid-relative points and spans need the projections, so
			// this order matters.
			computeProjections();
			computeSpans();
		}

		public CollisionTriangle (CollisionTriangle o) : base(o) {	
			// Vector2 is a struct, so each of these fields is copied by value and the clone shares
			// no vertex or axis data with o.
			pointA_ = o.pointA_;
			pointB_ = o.pointB_;
			pointC_ = o.pointC_;
			
			axisAB_ = o.axisAB_;
			axisBC_ = o.axisBC_;
			axisCA_ = o.axisCA_;
			
			projAB_ = o.projAB_;
			projBC_ = o.projBC_;
			projCA_ = o.projCA_;
			
			spanAB_ = o.spanAB_;
			spanBC_ = o.spanBC_;
			spanCA_ = o.spanCA_;

			pivot_ = o.pivot_;
		}

		/// <summary>
		/// PointA and PointB are written straight into fields by name, while PointC runs
		/// SetLastPoint to rebuild the whole triangle.
		/// </summary>
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> parameters = new List<Loadable>();
			parameters.Add(LoadableVector2.CreateInstance("PointA", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<CollisionTriangle, Vector2>("pointA_")));
			parameters.Add(LoadableVector2.CreateInstance("PointB", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<CollisionTriangle, Vector2>("pointB_")));
			parameters.Add(LoadableVector2.CreateInstance("PointC", Vector2Util.ZERO, SetLastPoint));

			return parameters;
		}

		private static void SetLastPoint(object target, Vector2 pos) {
			CollisionTriangle ct = target as CollisionTriangle;
			// reset reads pointA_ and pointB_ as currently stored, so the loaded A and B must
			// already be in place when PointC is applied.
			ct.reset(ct.pointA_, ct.pointB_, pos);
		}

		public void reset(Vector2 pointA, Vector2 pointB, Vector2 pointC) {
			// Any earlier scale and rotation are discarded because the new points define the shape
			// afresh.
			scale_ = 1;
			orientation_ = 0;
			pos_ = (pointA + pointB + pointC) / 3;
			pivot_ = pos_;

			pointA_ = pointA;
			pointB_ = pointB;
			pointC_ = pointC;

			axisAB_.x = pointA_.y - pointB_.y;
			axisAB_.y = pointB_.x - pointA_.x;
			axisAB_.Normalize();

			axisBC_.x = pointB_.y - pointC_.y;
			axisBC_.y = pointC_.x - pointB_.x;
			axisBC_.Normalize();

			axisCA_.x = pointC_.y - pointA_.y;
			axisCA_.y = pointA_.x - pointC_.x;
			axisCA_.Normalize();

			pointA_ -= pos_;
			r_ = pointA_.x * pointA_.x + pointA_.y * pointA_.y;

			pointB_ -= pos_;
			float dist = pointB_.x * pointB_.x + pointB_.y * pointB_.y;
			if (r_ < dist) r_ = dist;

			pointC_ -= pos_;
			dist = pointC_.x * pointC_.x + pointC_.y * pointC_.y;
			if (r_ < dist) r_ = dist;

			r_ = Mathf.Sqrt(r_);

			computeProjections();
			computeSpans();
		}

		/// <summary>
		/// Each range starts at vertex A's dot product and widens with B and C; else-if suffices
		/// because min ≤ max holds after the first value. A and B share a projection on their own
		/// edge normal, so projAB_'s width is C's distance from line AB.
		/// </summary>
		private void computeProjections() {
			projAB_.x = pointA_.x * axisAB_.x + pointA_.y * axisAB_.y;
			projAB_.y = projAB_.x;
			float temp = pointB_.x * axisAB_.x + pointB_.y * axisAB_.y;
			if (temp < projAB_.x) {
				projAB_.x = temp;
			} else if (temp > projAB_.y) {
				projAB_.y = temp;
			}
			temp = pointC_.x * axisAB_.x + pointC_.y * axisAB_.y;
			if (temp < projAB_.x) {
				projAB_.x = temp;
			} else if (temp > projAB_.y) {
				projAB_.y = temp;
			}

			projBC_.x = pointA_.x * axisBC_.x + pointA_.y * axisBC_.y;
			projBC_.y = projBC_.x;
			temp = pointB_.x * axisBC_.x + pointB_.y * axisBC_.y;
			if (temp < projBC_.x) {
				projBC_.x = temp;
			} else if (temp > projBC_.y) {
				projBC_.y = temp;
			}
			temp = pointC_.x * axisBC_.x + pointC_.y * axisBC_.y;
			if (temp < projBC_.x) {
				projBC_.x = temp;
			} else if (temp > projBC_.y) {
				projBC_.y = temp;
			}

			projCA_.x = pointA_.x * axisCA_.x + pointA_.y * axisCA_.y;
			projCA_.y = projCA_.x;
			temp = pointB_.x * axisCA_.x + pointB_.y * axisCA_.y;
			if (temp < projCA_.x) {
				projCA_.x = temp;
			} else if (temp > projCA_.y) {
				projCA_.y = temp;
			}
			temp = pointC_.x * axisCA_.x + pointC_.y * axisCA_.y;
			if (temp < projCA_.x) {
				projCA_.x = temp;
			} else if (temp > projCA_.y) {
				projCA_.y = temp;
			}
		}
		
		private void computeSpans() {
			// pos_ · axis shifts each local range into world coordinates, so this must rerun
			// whenever pos_ or the axes change.
			float temp = pos_.x * axisAB_.x + pos_.y * axisAB_.y;
			spanAB_.x = temp + projAB_.x;
			spanAB_.y = temp + projAB_.y;
			temp = pos_.x * axisBC_.x + pos_.y * axisBC_.y;
			spanBC_.x = temp + projBC_.x;
			spanBC_.y = temp + projBC_.y;
			temp = pos_.x * axisCA_.x + pos_.y * axisCA_.y;
			spanCA_.x = temp + projCA_.x;
			spanCA_.y = temp + projCA_.y;
		}
		/// <summary>
		/// Builds a world-space interval on any axis the way computeProjections plus computeSpans
		/// do, without caching; the result is (min, max).
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis) {
			Vector2 span = new Vector2();
			span.x = pointA_.x * axis.x + pointA_.y * axis.y;
			span.y = span.x;
			float temp = pointB_.x * axis.x + pointB_.y * axis.y;
			if (temp < span.x) {
				span.x = temp;
			} else if (temp > span.y) {
				span.y = temp;
			}
			temp = pointC_.x * axis.x + pointC_.y * axis.y;
			if (temp < span.x) {
				span.x = temp;
			} else if (temp > span.y) {
				span.y = temp;
			}
			temp = pos_.x * axis.x + pos_.y * axis.y;
			span.x += temp;
			span.y += temp;
			return span;
		}
		
		/// <summary>
		/// pos is compared with the stored centroid-relative vertices. A wins only when strictly
		/// closest, and a tie between B and C goes to C. The result is the unit direction from pos
		/// toward the chosen vertex.
		/// </summary>
		internal Vector2 getClosestVertexAxis(Vector2 pos) {
			float distA = Vector2Util.DistSqrd(pointA_, pos);
			float distB = Vector2Util.DistSqrd(pointB_, pos);
			float distC = Vector2Util.DistSqrd(pointC_, pos);
			Vector2 axis = new Vector2();
			if (distA < distB && distA < distC) {
				axis.x = pointA_.x - pos.x;
				axis.y = pointA_.y - pos.y;
			} else if (distB < distC) {
				axis.x = pointB_.x - pos.x;
				axis.y = pointB_.y - pos.y;
			} else {
				axis.x = pointC_.x - pos.x;
				axis.y = pointC_.y - pos.y;
			}
			axis.Normalize();
			return axis;
		}

		public override bool collidesWith(CollisionShape o) {
			// Broad phase: with r_ 2 and o.r_ 1 and centers 3 apart, 9 < 9 is false, so bounding
			// circles that only touch are rejected.
			float sumr = r_ + o.r_;
			float xd = pos_.x - o.pos_.x;
			float yd = pos_.y - o.pos_.y;
			
			if (xd * xd + yd * yd < sumr * sumr) {
				// Double dispatch: o picks the algorithm for its own type paired with a triangle.
				return o.collidesWithTriangle(this);
			}
			return false;
		}
		
		internal override bool collidesWithCircle(CollisionCircle o) {
			return CollisionAlgorithms.checkCircleTriangle(o, this);
		}
		
		internal override bool collidesWithPoly(CollisionPoly o) {
			return CollisionAlgorithms.checkPolyTriangle(o, this);
		}
		
		internal override bool collidesWithRay(CollisionRay o) {
			return CollisionAlgorithms.checkRayTriangle(o, this);
		}
		
		internal override bool collidesWithTriangle(CollisionTriangle o) {
			return CollisionAlgorithms.checkTriangleTriangle(o, this);
		}
		
		internal override bool collidesWithPoint(CollisionPoint o) {
			return CollisionAlgorithms.checkTrianglePoint(this, o);
		}

		public override float getOverlap(CollisionShape o, ref Vector2 outAxis) {
			// No radius check here; the other shape dispatches straight to its triangle overlap
			// routine.
			return o.getOverlapWithTriangle(this, ref outAxis);
		}
		
		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapCircleTriangle(o, this, ref outAxis);
		}
		
		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPolyTriangle(o, this, ref outAxis);
		}
		
		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapRayTriangle(o, this, ref outAxis);
		}
		
		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapTriangleTriangle(this, o, ref outAxis);
		}
		
		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapTrianglePoint(this, o, ref outAxis);
		}

		public override void rotateRad(float angle) {
			orientation_ += angle;
			// Points and axes turn by the same angle, so their dot products, and hence the proj
			// ranges, stay unchanged and only spans need recomputing.
			float sin = Mathf.Sin(angle);
			float cos = Mathf.Cos(angle);
			// temp holds the new x so that y is computed from the old x; an angle of π/2 turns
			// (1,0) into (0,1).
			float temp = pointA_.x * cos - pointA_.y * sin;
			pointA_.y = pointA_.x * sin + pointA_.y * cos;
			pointA_.x = temp;
			temp = pointB_.x * cos - pointB_.y * sin;
			pointB_.y = pointB_.x * sin + pointB_.y * cos;
			pointB_.x = temp;
			temp = pointC_.x * cos - pointC_.y * sin;
			pointC_.y = pointC_.x * sin + pointC_.y * cos;
			pointC_.x = temp;
			temp = axisAB_.x * cos - axisAB_.y * sin;
			axisAB_.y = axisAB_.x * sin + axisAB_.y * cos;
			axisAB_.x = temp;
			temp = axisBC_.x * cos - axisBC_.y * sin;
			axisBC_.y = axisBC_.x * sin + axisBC_.y * cos;
			axisBC_.x = temp;
			temp = axisCA_.x * cos - axisCA_.y * sin;
			axisCA_.y = axisCA_.x * sin + axisCA_.y * cos;
			axisCA_.x = temp;
			// pos_ minus pivot_ is the reported position; rotating pivot_ and adding it back
			// swings the centroid around that position instead of spinning it in place.
			pos_ -= pivot_;
			temp = pivot_.x * cos - pivot_.y * sin;
			pivot_.y = pivot_.x * sin + pivot_.y * cos;
			pivot_.x = temp;
			pos_ += pivot_;
			computeSpans();
		}

		public override void setScale(float scale) {
			// The ratio is taken against the current scale, so going from 1 to 2 doubles the
			// points and r_. Axes keep their direction, but projections scale, so they are
			// recomputed.
			float scaleRatio = scale / scale_;
			pointA_ *= scaleRatio;
			pointB_ *= scaleRatio;
			pointC_ *= scaleRatio;
			computeProjections();
			computeSpans();
			r_ *= scaleRatio;
			scale_ = scale;
		}

		public override void moveTo(Vector2 pos) {
			// pos is the reported position, and the centroid sits pivot_ away from it.
			pos_.x = pos.x + pivot_.x;
			pos_.y = pos.y + pivot_.y;
			computeSpans();
		}

		public override void move(Vector2 dist) {
			pos_.x += dist.x;
			pos_.y += dist.y;
			computeSpans();
		}

		public override Vector2 getPosition() {
			return new Vector2(pos_.x - pivot_.x, pos_.y - pivot_.y);
		}

		/// <summary>
		/// Built from the centroid-relative points, offset by pos_ into world space.
		/// </summary>
		public override AABBox getBounds() {
			float minX, maxX, minY, maxY;
			if(pointB_.x < pointA_.x) {
				minX = pointB_.x;
				maxX = pointA_.x;
			} else {
				minX = pointA_.x;
				maxX = pointB_.x;
			}
			if(pointB_.y < pointA_.y) {
				minY = pointB_.y;
				maxY = pointA_.y;
			} else {
				minY = pointA_.y;
				maxY = pointB_.y;
			}
			
			// min ≤ max already holds from A and B, so C can extend only one side per axis.
			if (pointC_.x < minX) {
				minX = pointC_.x;
			} else if (pointC_.x > maxX) {
				maxX = pointC_.x;
			}
			if (pointC_.y < minY) {
				minY = pointC_.y;
			} else if (pointC_.y > maxY) {
				maxY = pointC_.y;
			}
			return new AABBox(pos_.x + minX, pos_.x + maxX, pos_.y + minY, pos_.y + maxY);
		}

		/*
		 * Compute the moment of inertia of this triangle.
		 * This assumes uniform density.
		 */
		public override float computeMomentOfInertia() {
			// a is the width of the AB-normal range, i.e. C's distance from line AB. b is the
			// length of AB, and h is the dot product of AC with a direction built from the AB
			// normal.
			float a = projAB_.y - projAB_.x;
			float b = Vector2Util.Dist(pointA_, pointB_);
			Vector2 v = pointC_ - pointA_;
			Vector2 oppAxis = -Vector2Util.PerpCopy(axisAB_);
			float h = Vector2Util.Dot(v, oppAxis);
			// Expands to (b³a − b²ah + bah² + ba³)/36 with no mass factor; b = 3, a = 3, h = 0
			// gives 3*3*(9 + 9)/36 = 4.5.
			return b * a * (b*b - h*b + h*h + a*a) / 36;
		}

		public override object Clone() {
			return new CollisionTriangle(this);
		}

		public override List<Vector2> getRelativeOutlinePoints() {
			List<Vector2> pointList = new List<Vector2> ();
			// Adding pivot_ gives each vertex relative to the reported position rather than to the
			// centroid.
			pointList.Add (pointA_ + pivot_);
			pointList.Add (pointB_ + pivot_);
			pointList.Add (pointC_ + pivot_);
			return pointList;
		}
	}
}
