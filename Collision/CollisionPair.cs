/*
 * Holds two collidable objects, which may be of different types, as one pair fixed by the internal
 * constructor.
 */
using UnityEngine;
using Math;

namespace Collision
{
	class CollisionPair<FirstType, SecondType>
		where FirstType : CollidableObject<FirstType>
		where SecondType : CollidableObject<SecondType>
		{
		internal FirstType f_;
		internal SecondType s_;
		internal CollisionPair (FirstType f, SecondType s)
		{
			f_ = f;
			s_ = s;
		}
	}
}
