/*
 * Combines several collision shapes into one compound shape that is tested and moved as a single
 * unit. The list constructor and the loader both set the assembly's position to the plain average
 * of the member centres. Both set its radius to cover every member. That circle is a cheap
 * rejection test in collidesWith, and each real test is then handed to the members. Overlap
 * queries return the largest overlap any member reports. Transforms move, rotate or scale each
 * member about the assembly's centre. Most queries index shapes_[0] first, so they expect at least
 * one member.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Loading;
using Math;
using Util;
namespace Collision {
	/// <summary>
	/// Instances of CollisionShapeAssembly represent compound collidable objects composed of one or more other CollisionShapes.
	/// </summary>
	/// <seealso cref="CollisionShape"/>
	/// <seealso cref="CollisionCircle"/>
	/// <seealso cref="CollisionPoly"/>
	/// <seealso cref="CollisionRay"/>
	/// <seealso cref="CollisionPoint"/>
	/// <seealso cref="CollisionTriangle"/>
	public class CollisionShapeAssembly : CollisionShape {
		/// <summary>
		/// Members live in the assembly's coordinates as full world-space shapes, not as offsets
		/// from pos_.
		/// </summary>
		private List<CollisionShape> shapes_ = new List<CollisionShape>();
		/// <summary>
		/// Used when loading; the shapes are supplied later through SetShapes.
		/// </summary>
		CollisionShapeAssembly(){
		}
		/// <summary>
		/// This constructor initializes a CollisionShapeAssembly using params syntax.  It will call the <see cref="CollisionShapeAssembly(List{CollisionShape})">other constructor</see> using the elements from the argument list to initialize the CollisionShapeAssembly.
		/// </summary>
		public CollisionShapeAssembly(params CollisionShape[] shapes) : this(new List<CollisionShape>(shapes)){
		}
		/// <summary>
		/// This constructor is used to initialize a CollisionShapeAssemly from a list of CollisionShapes.
		/// </summary>
		/// <param name="shapes"> the composite shapes that will make up the returned CollisionShapeAssembly.</param>
		/// <remarks>
		/// Implementation Notes: CollisionShapes passed into listed shapes are copied not assigned during in the initialization of the CollisionShapeAssembly.  The CollisionShapeAssembly will not keep a reference to any CollisionShape passed into this constructor.
		/// </remarks>
		public CollisionShapeAssembly(List<CollisionShape> shapes){
			pos_.x = 0;
			pos_.y = 0;
			// The members' positions are summed here and divided by this count below, so an empty
			// list gives no usable centre.
			int length = shapes.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes[i];
				// The list keeps a clone, so later changes to the caller's shapes do not reach the
				// assembly.
				curShape = curShape.Clone() as CollisionShape;
				shapes_.Add(curShape);
				pos_ += curShape.pos_;
			}
			pos_ /= length;
			r_ = 0;
			// The radius is the largest of (distance from the centre to a member's centre + that
			// member's r_). For example, circles of radius 1 at (0,0) and (4,0) give pos_ (2,0)
			// and r_ = 2 + 1 = 3.
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes[i];
				// Dist is a static scratch vector, shared by every instance and by SetShapes.
				Dist.x = curShape.pos_.x - pos_.x;
				Dist.y = curShape.pos_.y - pos_.y;
				float dist = Dist.magnitude;
				dist += curShape.r_;
				if(dist > r_) r_ = dist;
			}
		}
		/// <summary>
		/// Each member is cloned again, so the copy and the source never share member shapes.
		/// </summary>
		public CollisionShapeAssembly(CollisionShapeAssembly o) : base(o){
			int length = o.shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = o.shapes_[i];
				shapes_.Add(curShape.Clone() as CollisionShape);
			}
		}
		static List<Loadable> GetLoadableParams(){
			List<Loadable> rv = new List<Loadable>();
			// Registers the "Shapes" list parameter for loading, filled in through SetShapes.
			rv.Add(LoadableList.CreateInstance<CollisionShape>("Shapes", null, SetShapes));
			return rv;
		}
		/// <summary>
		/// Computes pos_ and r_ the same way as the list constructor. The loaded shape instances
		/// are added directly, without cloning.
		/// </summary>
		static void SetShapes(object target, List<CollisionShape> shapes){
			CollisionShapeAssembly assembly = target as CollisionShapeAssembly;
			assembly.pos_ = Vector2Util.ZERO;
			foreach(CollisionShape shape in shapes){
				assembly.shapes_.Add(shape);
				assembly.pos_ += shape.pos_;
			}
			assembly.pos_ /= shapes.Count;
			assembly.r_ = 0;
			foreach(CollisionShape shape in shapes){
				Dist = shape.pos_ - assembly.pos_;
				float dist = Dist.magnitude;
				dist += shape.r_;
				if(dist > assembly.r_) assembly.r_ = dist;
			}
		}
		public List<CollisionShape> getShapes(){
			// Hands back ListUtil.Clone's result rather than shapes_ itself.
			return ListUtil.Clone(shapes_) as List<CollisionShape>;
		}
		internal override Vector2 getSpan(Vector2 axis) { // O(n), n = shapes_.Count
			// Merges the spans by keeping the lowest start and the highest end. For example, spans
			// (1,3) and (-2,2) give (-2,3).
			Vector2 minMaxSpan = shapes_[0].getSpan(axis);
			int length = shapes_.Count;
			for(int i = 1; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				Vector2 curSpan = curShape.getSpan(axis);
				if(curSpan.x < minMaxSpan.x) minMaxSpan.x = curSpan.x;
				if(curSpan.y > minMaxSpan.y) minMaxSpan.y = curSpan.y;
			}
			return minMaxSpan;
		}
		public override bool collidesWith(CollisionShape o) { // O(n), n = shapes_.Count
			// Compares squared distances against the square of the combined radii, which avoids a
			// square root. For example, r_ 3 and o.r_ 1 reject any pair whose centres are 4 or
			// more apart.
			float rp = r_+o.r_;
			float distx = pos_.x-o.pos_.x;
			float disty = pos_.y-o.pos_.y;
			float dist = distx*distx+disty*disty;
			if(dist < rp*rp){
				int length = shapes_.Count;
				for(int i = 0; i < length; ++i){
					CollisionShape curShape = shapes_[i];
					// Stops at the first member that reports a hit.
					if(curShape.collidesWith(o)) return true;
				}
			}
			return false;
		}
		internal override bool collidesWithCircle(CollisionCircle o) { // O(n), n = this.shapes_.Count
			int length = shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				// Uses the public collidesWith, so each member runs its own bounding-circle check
				// before dispatching on the circle.
				if(curShape.collidesWith(o)) return true;
			}
			return false;
		}
		internal override bool collidesWithPoly(CollisionPoly o) { // O(n*m), n = this.shapes_.Count, m = o.points_.Count
			int length = shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				// Calls the typed method directly, so no bounding-circle pre-check runs for each
				// member.
				if(curShape.collidesWithPoly(o)) return true;
			}
			return false;
		}
		internal override bool collidesWithRay(CollisionRay o) { // O(n), n = this.shapes_.Count
			int length = shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				if(curShape.collidesWithRay(o)) return true;
			}
			return false;
		}
		internal override bool collidesWithTriangle(CollisionTriangle o){
			int length = shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				if(curShape.collidesWithTriangle(o)) return true;
			}
			return false;
		}
		internal override bool collidesWithPoint(CollisionPoint o){
			int length = shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				if(curShape.collidesWith(o)) return true;
			}
			return false;
		}
		/// <summary>
		/// Scratch axis filled by members after the first. outAxis is only overwritten when a
		/// larger overlap is found.
		/// </summary>
		private Vector2 Axis = new Vector2();
		private static Vector2 Dist = new Vector2();
		public override float getOverlap(CollisionShape o, ref Vector2 outAxis){
			// The first member writes straight into outAxis, so outAxis always comes from
			// whichever member has the largest overlap. For example, overlaps 0.2, 0.5 and 0.1
			// return 0.5 with the second member's axis.
			CollisionShape s = shapes_[0];
			float maxOverlap = s.getOverlap(o,ref outAxis);
			int length = shapes_.Count;
			for(int i = 1; i < length; ++i){
				s = shapes_[i];
				float curOverlap = s.getOverlap(o,ref Axis);
				if(curOverlap > maxOverlap){
					maxOverlap = curOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return maxOverlap;
		}
		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis) {
			CollisionShape s = shapes_[0];
			float maxOverlap = s.getOverlapWithCircle(o,ref outAxis);
			int length = shapes_.Count;
			for(int i = 1; i < length; ++i){
				s = shapes_[i];
				float curOverlap = s.getOverlapWithCircle(o,ref Axis);
				if(curOverlap > maxOverlap){
					maxOverlap = curOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return maxOverlap;
		}
		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis) {
			CollisionShape s = shapes_[0];
			float maxOverlap = s.getOverlapWithPoly(o,ref outAxis);
			int length = shapes_.Count;
			for(int i = 1; i < length; ++i){
				s = shapes_[i];
				float curOverlap = s.getOverlapWithPoly(o,ref Axis);
				if(curOverlap > maxOverlap){
					maxOverlap = curOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return maxOverlap;
		}
		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis) {
			CollisionShape s = shapes_[0];
			float maxOverlap = s.getOverlapWithRay(o,ref outAxis);
			int length = shapes_.Count;
			for(int i = 1; i < length; ++i){
				s = shapes_[i];
				float curOverlap = s.getOverlapWithRay(o,ref Axis);
				if(curOverlap > maxOverlap){
					maxOverlap = curOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return maxOverlap;
		}
		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis){
			CollisionShape s = shapes_[0];
			float maxOverlap = s.getOverlapWithTriangle(o,ref outAxis);
			int length = shapes_.Count;
			for(int i = 1; i < length; ++i){
				s = shapes_[i];
				float curOverlap = s.getOverlapWithTriangle(o,ref Axis);
				if(curOverlap > maxOverlap){
					maxOverlap = curOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return maxOverlap;
		}
		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis){
			CollisionShape s = shapes_[0];
			float maxOverlap = s.getOverlapWithPoint(o,ref outAxis);
			int length = shapes_.Count;
			for(int i = 1; i < length; ++i){
				s = shapes_[i];
				float curOverlap = s.getOverlapWithPoint(o,ref Axis);
				if(curOverlap > maxOverlap){
					maxOverlap = curOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return maxOverlap;
		}
		/// <summary>
		/// r_ stays unchanged because rotation keeps every member at the same distance from pos_.
		/// </summary>
		public override void rotateRad(float angle) {
			int length = shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				// Turns the member about its own centre first. The lines below then swing its
				// centre around the assembly's centre. For example, a member at pos_ + (1,0)
				// rotated by π/2 ends up at pos_ + (0,1).
				curShape.rotateRad(angle);
				Vector2 distVec = curShape.getPosition();
				distVec -= pos_;
				distVec = Vector2Util.RotateRadCopy(distVec, angle);
				distVec += pos_;
				curShape.moveTo(distVec);
			}
			orientation_ += angle;
		}
		public override void setScale(float scale) {
			// scale_ must be nonzero. The members get the absolute scale, while their offsets are
			// multiplied by the ratio. For example, going from scale 1 to 2 moves a member 3 units
			// out to 6 units out.
			float ratio = scale/scale_;
			int length = shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				curShape.setScale(scale);
				Vector2 distVec = curShape.getPosition();
				distVec -= pos_;
				distVec *= ratio;
				distVec += pos_;
				curShape.moveTo(distVec);
			}
			r_ *= ratio;
			scale_ = scale;
		}
		public override AABBox getBounds(){
			CollisionShape s = shapes_[0];
			AABBox bounds = s.getBounds();
			// t_ is treated as the smaller y and b_ as the larger y when merging the boxes.
			float minX = bounds.l_;
			float maxX = bounds.r_;
			float minY = bounds.t_;
			float maxY = bounds.b_;
			int length = shapes_.Count;
			for(int i = 1; i < length; ++i){
				s = shapes_[i];
				bounds = s.getBounds();
				if(bounds.l_ < minX) minX = bounds.l_;
				if(bounds.r_ > maxX) maxX = bounds.r_;
				if(bounds.t_ < minY) minY = bounds.t_;
				if(bounds.b_ > maxY) maxY = bounds.b_;
			}
			return new AABBox(minX, maxX, minY, maxY);
		}
		public override void move(Vector2 dist) {
			int length = shapes_.Count;
			for(int i = 0; i < length; ++i){
				CollisionShape curShape = shapes_[i];
				curShape.move(dist);
			}
			pos_ += dist;
		}
		public override void moveTo(Vector2 pos) {
			// Turns the absolute target into a delta so that each member moves by the same amount.
			move(pos - pos_);
		}
		public override float computeMomentOfInertia(){
			float moment = 0;
			foreach(CollisionShape s in shapes_){
				// A plain sum of each member's own result.
				moment += s.computeMomentOfInertia();
			}
			return moment;
		}
		public override object Clone(){
			return new CollisionShapeAssembly(this);
		}
		public override List<Vector2> getRelativeOutlinePoints(){
			// Always throws. Callers must walk getShapes() and take outlines from each member
			// instead.
			throw new System.Exception("CollisionShapeAssemblys cannot produce outlines.  Use getShapes() and get outlines for each of it's shapes instead.  Take care that these shapes aren't Assemblies themselves.");
		}
	}
}
