/*
 * Contract for objects that answer shape hit tests and report a 2D position.
 */
using Loading;
using UnityEngine;

namespace Collision {
	public interface ICollidable {
		bool collidesWithShape(CollisionShape shape);
		UnityEngine.Vector2 getPosition();
	}
}
