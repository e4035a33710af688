/*
 * Abstract base for a spatial index of collidable objects of one type. It keeps a flat list of
 * members and the back-link on each object, and leaves the indexing and the collision queries to
 * subclasses through onAdd, onRemove and the abstract query methods. addObject calls onAdd after
 * listing the object; removeObject calls onRemove before unlisting it. Objects report their own
 * movement by calling dirty.
 */
using System;
using System.Collections.Generic;

namespace Collision {
	/// <summary>
	/// A set of collidable objects that answers collision queries; CollisionTree implements it.
	/// </summary>
	public abstract class Broadphase<ObjectType> where ObjectType : CollidableObject<ObjectType> {
		/// <summary>
		/// Set once by the constructor; this class never reads it.
		/// </summary>
		protected bool collidesWithSelf_;
		/// <summary>
		/// Kept in step with each member's broadphase_ field, in insertion order.
		/// </summary>
		List<ObjectType> objects_ = new List<ObjectType>();

		protected Broadphase(bool collidesWithSelf) {
			collidesWithSelf_ = collidesWithSelf;
		}

		/// <summary>
		/// An object sits in one broadphase at a time: adding it here removes it from any other.
		/// </summary>
		public void addObject(ObjectType obj) {
			// Adding a current member again returns here, so repeated calls never list it twice.
			if (obj.broadphase_ == this) {
				return;
			}
			// Detaches the object from its current broadphase first, which runs that one's
			// onRemove and clears its dirty flag.
			obj.removeFromBroadphase();
			obj.broadphase_ = this;
			objects_.Add(obj);
			onAdd(obj);
		}

		public void removeObject(ObjectType obj) {
			// Runs while the object is still listed and still linked to this broadphase.
			onRemove(obj);
			objects_.Remove(obj);
			obj.broadphase_ = null;
			// Clearing dirty_ lets markDirty report the object again once it joins a broadphase
			// later.
			obj.dirty_ = false;
		}

		/// <summary>
		/// Returns the live list, so callers see later adds and removes.
		/// </summary>
		public List<ObjectType> getObjects() {
			return objects_;
		}

		protected abstract void onAdd(ObjectType obj);
		protected abstract void onRemove(ObjectType obj);

		public abstract bool hasCollision(CollisionShape query);
		public abstract void onCollisions(CollisionShape query, Action<ObjectType> callback);
		public abstract void onCollisionsSelf(Action<ObjectType, ObjectType> callback);
		public abstract void onCondCollisions(CollisionShape query, Func<ObjectType, bool> callback);
		public abstract void onCondCollisionsSelf(Func<ObjectType, ObjectType, bool> callback);

		internal abstract void onCollisionsWithObjectInternal<OtherType>(OtherType rhsObj, Action<ObjectType, OtherType> callback)
			where OtherType : CollidableObject<OtherType>;
		internal abstract void onCollisionsWithObjectInternalReversed<OtherType>(OtherType lhsObj, Action<OtherType, ObjectType> callback)
			where OtherType : CollidableObject<OtherType>;
		internal abstract bool onCondCollisionsWithObjectInternal<OtherType>(OtherType rhsObj, Func<ObjectType, OtherType, bool> callback)
			where OtherType : CollidableObject<OtherType>;
		internal abstract bool onCondCollisionsWithObjectInternalReversed<OtherType>(OtherType lhsObj, Func<OtherType, ObjectType, bool> callback)
			where OtherType : CollidableObject<OtherType>;

		internal abstract void updateBroadphase();
		internal abstract void dirty(CollidableObject<ObjectType> obj);
	}
}
