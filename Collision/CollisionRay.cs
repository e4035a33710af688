using System.Collections.Generic;
using UnityEngine;
using Util;
using Math;
using Loading;
namespace Collision{
	/// <summary>
	/// Instances of CollisionRay represent 2-dimensional line segments that have a start and end point.
	/// </summary>
	/// <seealso cref="CollisionShape"/>
	/// <seealso cref="CollisionCircle"/>
	/// <seealso cref="CollisionPoly"/>
	/// <seealso cref="CollisionTriangle"/>
	/// <seealso cref="CollisionPoint"/>
	/// <seealso cref="CollisionShapeAssembly"/>
	public class CollisionRay : CollisionShape {
		/// <summary>
		/// The length of the CollisionRay.
		/// </summary>
		/// <value>The length.</value>
		internal float length_;
		/// <summary>
		/// The start of the CollisionRay in it's local space. You can get position in world space using getStart().
		/// </summary>
		/// <value>The p1.</value>
		internal Vector2 p1_ = new Vector2();
		/// <summary>
		/// The end of the CollisionRay in it's local space. You can get position in world space using getEnd().
		/// </summary>
		/// <value>The p2.</value>
		internal Vector2 p2_ = new Vector2();
		/// <summary>
		/// The directional vector pointing from p1_ to p2_.
		/// </summary>
		/// <value>The dir.</value>
		internal Vector2 dir_ = new Vector2();
		/// <summary>
		/// The axis perpendicular to dir_ at p1_.
		/// </summary>
		/// <value>The axis.</value>
		internal Vector2 axis_ = new Vector2();
		/// <summary>
		/// Projection of pos_ onto axis_. A segment projected onto its own normal collapses to one
		/// value, so x and y are always equal. It is recomputed whenever pos_ or axis_ changes.
		/// </summary>
		internal Vector2 span_ = new Vector2();
		/// <summary>
		/// This constuctor is only added so CollisionActors can be loaded from .xml files.
		/// </summary>
		CollisionRay() : base(Vector2Util.ZERO, 0f){
		}
		/// <param name="start">the start location of this ray in world space.</param>
		/// <param name="end">the end location of this ray in world space.</param>
		/// <seealso cref="resetRay(Vector2,Vector2)"/>
		/// <remarks>
		/// Implementation Note: This constructor makes a copy of start and end to compute the local space of the ray.  It does not retain a reference to either.
		/// </remarks>
		public CollisionRay(Vector2 start, Vector2 end){
			// pos_ is the midpoint, so p1_ == -p2_. Example: start (0,0) and end (4,2) give pos_
			// (2,1), p1_ (-2,-1), p2_ (2,1), length_ about 4.47 and r_ about 2.24.
			orientation_ = 0;
			pos_.x = (start.x+end.x)*.5f;
			pos_.y = (start.y+end.y)*.5f;
			p1_.x = start.x - pos_.x;
			p1_.y = start.y - pos_.y;
			p2_.x = end.x - pos_.x;
			p2_.y = end.y - pos_.y;
			dir_.x = p2_.x - p1_.x;
			dir_.y = p2_.y - p1_.y;
			// Length must be read before Normalize makes dir_ unit length.
			length_ = dir_.magnitude;
			dir_.Normalize();
			r_ = length_*.5f;
			// axis_ is dir_ turned +90 degrees, so dir_ (1,0) gives axis_ (0,1).
			axis_.x = -dir_.y;
			axis_.y = dir_.x;
			span_.x = pos_.x*axis_.x + pos_.y*axis_.y;
			span_.y = span_.x;
		}
		/// <summary>
		/// Vector2 is a struct, so these assignments copy values and the clone shares no state with
		/// o.
		/// </summary>
		public CollisionRay(CollisionRay o) : base(o){
			p1_ = o.p1_;
			p2_ = o.p2_;
			dir_ = o.dir_;
			axis_ = o.axis_;
			span_ = o.span_;
			length_ = o.length_;
		}
		/// <summary>
		/// SetEnd rebuilds the ray from p1_, so StartPos has to be applied before EndPos.
		/// </summary>
		static List<Loadable> GetLoadableParams(){
			List<Loadable> rv = new List<Loadable>();
			rv.Add(LoadableVector2.CreateInstance("StartPos", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<CollisionRay,Vector2>("p1_")));
			rv.Add(LoadableVector2.CreateInstance("EndPos", Vector2Util.ZERO, SetEnd));
			return rv;
		}
		static void SetEnd(object target, Vector2 pos){
			CollisionRay ray = target as CollisionRay;
			ray.resetRay(ray.p1_, pos);
		}
		/// <summary>
		/// Resets this CollisionRay to have the specified start and end points.  More efficient than allocating a new CollisionRay.
		/// </summary>
		/// <param name="start">the start location of this ray in world space.</param>
		/// <param name="end">the end location of this ray in world space.</param>
		/// <seealso cref="CollisionRay(Vector2,Vector2)"/>
		public void resetRay(Vector2 start, Vector2 end){
			// p1_ and p2_ are rebuilt at full size, so scale_ returns to 1. Otherwise setScale
			// would divide by a stale scale_.
			scale_ = 1;
			orientation_ = 0;
			pos_.x = (start.x+end.x)*.5f;
			pos_.y = (start.y+end.y)*.5f;
			p1_.x = start.x - pos_.x;
			p1_.y = start.y - pos_.y;
			p2_.x = end.x - pos_.x;
			p2_.y = end.y - pos_.y;
			dir_.x = p2_.x - p1_.x;
			dir_.y = p2_.y - p1_.y;
			length_ = dir_.magnitude;
			dir_.Normalize();
			r_ = length_*.5f;
			axis_.x = -dir_.y;
			axis_.y = dir_.x;
			span_.x = pos_.x*axis_.x + pos_.y*axis_.y;
			span_.y = span_.x;
		}
		internal override Vector2 getSpan(Vector2 axis){ // (O(1))
			// A Ray reprsents a line segment.  You can get the span of a line segment
			// along a projection axis by finding the projection of it's midpoint (pos_)
			// and extending it by the absolute value of the projection of
			// it's direction (dir_) scaled by it's half length (r_).
			// In this way the SPAn is right, but the shape isn't completely represented.
			float center = (pos_.x*axis.x + pos_.y*axis.y);
			// |dir_ . axis| * r_ is the half extent. Example: pos_ (2,1), dir_ (1,0), r_ 2 and
			// axis (1,0) give the span (0,4).
			float radial = (dir_.x*axis.x + dir_.y*axis.y);
			radial *= r_;
			// Keeps x as the minimum and y as the maximum whatever the sign of the projection.
			if(radial < 0){
				return new Vector2(center+radial, center-radial);
			}
			return new Vector2(center-radial, center+radial);
		}
		/// <summary>
		/// Broad phase compares squared distances to avoid a square root. The test is strict, so
		/// bounding circles that only touch count as no collision. Only then does o pick the exact
		/// test for its own type.
		/// </summary>
		public override bool collidesWith(CollisionShape o){ // (O(mn))
			float rp = r_+o.r_;
			float distx = pos_.x-o.pos_.x;
			float disty = pos_.y-o.pos_.y;
			float dist = distx*distx+disty*disty;
			return (dist < rp*rp) && o.collidesWithRay(this);
		}
		internal override bool collidesWithCircle(CollisionCircle o){
			return CollisionAlgorithms.checkCircleRay(o,this);
		}
		internal override bool collidesWithPoly(CollisionPoly o){ // (O(mn))
			return CollisionAlgorithms.checkPolyRay(o,this);
		}
		internal override bool collidesWithRay(CollisionRay o){
			return CollisionAlgorithms.checkRayRay(this,o);
		}
		internal override bool collidesWithTriangle(CollisionTriangle o){
			return CollisionAlgorithms.checkRayTriangle(this,o);
		}
		internal override bool collidesWithPoint(CollisionPoint o){
			return CollisionAlgorithms.checkRayPoint(this,o);
		}
		public override float getOverlap(CollisionShape o, ref Vector2 outAxis){
			return o.getOverlapWithRay(this, ref outAxis);
		}
		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapCircleRay(o,this,ref outAxis);
		}
		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPolyRay(o,this,ref outAxis);
		}
		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapRayRay(this,o,ref outAxis);
		}
		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis){
			return CollisionAlgorithms.overlapRayTriangle(this,o,ref outAxis);
		}
		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis){
			return CollisionAlgorithms.overlapRayPoint(this,o,ref outAxis);
		}
		/// <summary>
		/// Rotates about pos_, which stays fixed. Every vector uses the same matrix, so axis_ stays
		/// perpendicular to dir_.
		/// </summary>
		public override void rotateRad(float angle){
			orientation_ += angle;
			float sin = Mathf.Sin(angle);
			float cos = Mathf.Cos(angle);
			Vector2 rotated = new Vector2();
			rotated.x = p1_.x*cos - p1_.y*sin;
			rotated.y = p1_.x*sin + p1_.y*cos;
			p1_ = rotated;
			rotated.x = p2_.x*cos - p2_.y*sin;
			rotated.y = p2_.x*sin + p2_.y*cos;
			p2_ = rotated;
			rotated.x = dir_.x*cos - dir_.y*sin;
			rotated.y = dir_.x*sin + dir_.y*cos;
			dir_ = rotated;
			rotated.x = axis_.x*cos - axis_.y*sin;
			rotated.y = axis_.x*sin + axis_.y*cos;
			axis_ = rotated;
			float proj = (Vector2Util.Dot(pos_,axis_));
			span_.x = proj;
			span_.y = proj;
		}
		public override void setScale(float scale){
			// The ratio is relative to the current scale_. A scale_ of zero makes it infinite or
			// NaN.
			float ratio = scale/scale_;
			p1_.x *= ratio;
			p1_.y *= ratio;
			p2_.x *= ratio;
			p2_.y *= ratio;
			r_ *= ratio;
			length_ *= ratio;
			scale_ = scale;
		}
		public override void moveTo(Vector2 pos){
			pos_ = pos;
			// span_ depends on pos_, so it must follow every move.
			float proj = (Vector2Util.Dot(pos_,axis_));
			span_.x = proj;
			span_.y = proj;
		}
		/// <summary>
		/// Built from the local endpoints, offset by pos_ into world space.
		/// </summary>
		public override AABBox getBounds(){
			float minX;
			float maxX;
			float minY;
			float maxY;
			if(p1_.x < p2_.x){
				minX = p1_.x;
				maxX = p2_.x;
			} else{
				minX = p2_.x;
				maxX = p1_.x;
			}
			if(p1_.y < p2_.y){
				minY = p1_.y;
				maxY = p2_.y;
			} else{
				minY = p2_.y;
				maxY = p1_.y;
			}
			return new AABBox(pos_.x + minX, pos_.x + maxX, pos_.y + minY, pos_.y + maxY);
		}
		public override float computeMomentOfInertia(){
			return 0f;
		}
		public override object Clone(){
			return new CollisionRay(this);
		}
		public override List<Vector2> getRelativeOutlinePoints(){
			List<Vector2> pts = new List<Vector2>();
			pts.Add(p1_);
			pts.Add(p2_);
			return pts;
		}
		/// <summary>
		/// Solves a + s*dir_ = a2 + t*o.dir_ for t. td is zero for parallel rays.
		/// </summary>
		public Vector2 getIntersectionOfCollidingRays(CollisionRay o){
			Vector2 a = pos_ + p1_;
			Vector2 a2 = o.pos_ + o.p1_;
			Vector2 A1A2 = a2-a;
			float tn =  Vector2Util.Cross(A1A2, dir_);
			float td = Vector2Util.Cross(dir_, o.dir_);
			float t = tn/td;
			return a2 + t*o.dir_;
		}
	}
}
