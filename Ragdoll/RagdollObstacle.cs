namespace Ragdoll {
    using UnityEngine;
    using Util;

    /// <summary> This interface provides a common way to access the obstacle.
    /// Classes that implement this interface will be the ones that the user will use to instantiate. </summary>
    public interface RagdollObstacle : IFreeable {
        /// <summary>
        /// Moves the obstacle by an offset, where moveTo places it at an absolute position.
        /// </summary>
        void move(Vector2 dist);

        void moveTo(Vector2 pos);
        Vector2 getPosition();

        void setScale(float scale);
    }
}
