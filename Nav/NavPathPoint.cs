/*
 * One point of a listed route, with a type telling ordinary points apart from teleport link ends.
 */
using UnityEngine;

namespace Nav {
    /// <summary>
    /// Point of a path.
    /// </summary>
    public class NavPathPoint {

        internal NavPathPointType type_;

        /// <summary>
        /// Internal and writable, so route building can move the last point when it merges a
        /// straight run.
        /// </summary>
        internal Vector2 pos_;

        public NavPathPoint(Vector2 pos, NavPathPointType type) {
            pos_ = pos;
            type_ = type;
        }

        public NavPathPointType getType() {
            return type_;
        }

        public Vector2 getPosition() {
            return pos_;
        }

    }

}
