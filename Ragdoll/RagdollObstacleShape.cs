namespace Ragdoll {

    using Collision;
    using UnityEngine;
    using Util;

    /// <summary> This class is the collision shape implementation of the RagdollObstacle interface. </summary>
    public class RagdollObstacleShape : CollidableObject<RagdollObstacleShape>, RagdollObstacle, IFreeable {
        /// <summary> Reference to shapes position. Faster access speed than GetPosition. </summary>
        internal Vector2 pos_;

        internal RagdollObstacleShape(CollisionShape shape) : base(shape) {
            pos_ = shape.getPosition();
        }

        /// <summary>
        /// pos_ is a cached copy, so every movement has to refresh it after calling the base class.
        /// </summary>
        public override void move(Vector2 dist) {
            base.move(dist);
            pos_ = getPosition();
        }

        public override void moveTo(Vector2 pos) {
            base.moveTo(pos);
            pos_ = getPosition();
        }

        /// <summary>
        /// Explicit implementation, so the interface call goes to the CollidableObject scale
        /// method.
        /// </summary>
        void RagdollObstacle.setScale(float scale) => base.setScale(scale);
    }
}
