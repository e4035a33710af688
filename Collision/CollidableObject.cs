using Util;
using UnityEngine;

namespace Collision {
	/// <summary>
	/// An object that owns a collision shape and may sit in a broadphase. Moving or scaling it marks
	/// it dirty there, so the broadphase refits it before its next query.
	/// </summary>
	public class CollidableObject<T> : ICollidable, IFreeable where T : CollidableObject<T> {
		internal CollisionShape shape_;
		internal bool dirty_;
		internal CollisionTreeNode<T> broadphaseNode_;
		internal Broadphase<T> broadphase_;

		protected CollidableObject() {}

		/// <summary>
		/// The shape is shared, not copied.
		/// </summary>
		public CollidableObject(CollisionShape shape) {
			shape_ = shape;
		}

		public CollisionShape getShape() {
			return shape_;
		}

		public bool inBroadphase() {
			return broadphase_ != null;
		}

		public virtual void removeFromBroadphase() {
			if (broadphase_ != null) {
				broadphase_.removeObject((T)this);
			}
		}

		public bool collidesWithShape(CollisionShape shape) {
			return shape_.collidesWith(shape);
		}

		public float getOverlapWithShape(CollisionShape shape, out Vector2 axis) {
			axis = Vector2.zero;
			return shape_.getOverlap(shape, ref axis);
		}

		public Vector2 getPosition() {
			return shape_.getPosition();
		}

		public virtual void move(Vector2 dist) {
			shape_.move(dist);
			markDirty();
		}

		public virtual void moveTo(Vector2 pos) {
			shape_.moveTo(pos);
			markDirty();
		}

		public void setScale(float scale) {
			shape_.setScale(scale);
			markDirty();
		}

		public virtual void free() {
			removeFromBroadphase();
		}

		void markDirty() {
			if (broadphase_ != null && !dirty_) {
				dirty_ = true;
				broadphase_.dirty(this);
			}
		}
	}
}
