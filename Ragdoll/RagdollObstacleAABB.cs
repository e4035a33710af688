namespace Ragdoll {

    using Math;
    using UnityEngine;
    using Util;

    /// <summary> This class is the AABB implementation of the RagdollObstacle interface. </summary>
    public class RagdollObstacleAABB : RagdollObstacle, IFreeable {
        /// <summary> For circular doubly-linked list, used by RagdollObjectList. </summary>
        internal RagdollObstacleAABB prev_, next_;

        internal AABBox bounds_;

        /// <summary>
        /// Unlinks this obstacle from its circular list and leaves it self-linked. Calling it again
        /// does nothing.
        /// </summary>
        internal void removeFromList() {
            // Connect surrounding objects:
            prev_.next_ = next_;
            next_.prev_ = prev_;
            // "Disconnect" this object from its surrounding objects:
            prev_ = this;
            next_ = this;
        }

        /// <summary>
        /// o should be a lone self-linked node, since its old neighbours are not updated.
        /// </summary>
        internal void addAfter(RagdollObstacleAABB o) {
            o.next_ = next_;
            o.prev_ = this;

            next_.prev_ = o;
            next_ = o;
        }

        internal void addBefore(RagdollObstacleAABB o) {
            o.next_ = this;
            o.prev_ = prev_;

            prev_.next_ = o;
            prev_ = o;
        }

        internal RagdollObstacleAABB(AABBox bounds) : this() {
            bounds_ = bounds;
        }

        /// <summary>
        /// A self-linked node is a valid one-element list and can act as a list head.
        /// </summary>
        internal RagdollObstacleAABB() {
            next_ = this;
            prev_ = this;
        }

        public void move(Vector2 dist) {
            bounds_.move(dist);
        }
        public void moveTo(Vector2 pos) {
            bounds_.moveTo(pos);
        }
        public Vector2 getPosition() {
            return bounds_.center_;
        }

        public void setScale(float scale) {
            // The scale is applied through AABBox.scale with its flag set to true.
            bounds_.scale(scale, true);
        }

        public void free() {
            removeFromList();
        }
    }
}
