/*
 * Represents a collidable region that reacts to the mouse through seven optional callbacks. Each
 * object carries a scene type whose viewports decide where the mouse is tested, plus a z group, z
 * index and tie-break counter that set its ordering, a propagate flag and an input-group bitmask.
 * CompareInteractiveObjects orders objects front-first by those three keys, collidesWithMouse
 * tests a screen position against the shape, and removal from the broadphase also notifies the
 * input manager.
 */
using System;
using System.Collections.Generic;
using Collision;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Input {
    public class InteractiveObject : CollidableObject<InteractiveObject> {
        internal ZGroup zGroup_;
        internal int z_;
        /// <summary>
        /// Tie-break counter: the constructors leave it at 0, and only setZIndex and setZGroup set
        /// it from NextTIndex, so the most recently reordered object holds the largest value.
        /// </summary>
        internal int t_;
        internal SceneType sType_;
        internal Action onClick_;
        internal Action onHover_;
        internal Action onHoverOut_;
        internal Action onDown_;
        internal Action onDownOut_;
        internal Action onReleased_;
        internal Action onReleasedOut_;
        internal bool propagate_;
        internal uint inputGroups_;

        /// <summary>
        /// Shared by all instances and only ever incremented; each reorder takes the next value.
        /// </summary>
        internal static int NextTIndex = 0;
        /// <summary>
        /// One point shape reused by every mouse test; collidesWithMouse moves it before each
        /// check, so it keeps the last position tested.
        /// </summary>
        private static readonly CollisionPoint MouseZone = new CollisionPoint(Vector2Util.ZERO);

        /// <summary>
        /// Returns a positive value when rhs should come first, so a sort puts the higher ZGroup
        /// index first, then the higher z, then the higher t. Example: same group, lhs z 3 and rhs
        /// z 5 gives 5 - 3 = 2, placing the z-5 object ahead; with equal z, t 4 comes before t 1.
        /// </summary>
        internal static int CompareInteractiveObjects(InteractiveObject lhs, InteractiveObject rhs) {
            if (lhs.zGroup_ == rhs.zGroup_) {
                if (lhs.z_ == rhs.z_) {
                    // Compares decreasing in t
                    return rhs.t_ - lhs.t_;
                } else {
                    // Compares decreasing in z
                    return rhs.z_ - lhs.z_;
                }
            } else {
                // Compares decreasing in ZGroup index
                return (int) rhs.zGroup_ - (int) lhs.zGroup_;
            }
        }

        /// <summary>
        /// Each shorter constructor forwards to the full one, filling the callbacks it does not
        /// take with null.
        /// </summary>
        public InteractiveObject(
            CollisionShape shape, SceneType sceneType, ZGroup zGroup, int z,
            uint inputGroups, bool propagate, Action onClick)
                : this(shape, sceneType, zGroup, z,
                inputGroups, propagate, onClick,
                null, null, null, null, null, null) {
        }

        public InteractiveObject(
            CollisionShape shape, SceneType sceneType, ZGroup zGroup, int z,
            uint inputGroups, bool propagate, Action onClick, Action onHover)
                : this(shape, sceneType, zGroup, z,
                inputGroups, propagate, onClick, onHover,
                null, null, null, null, null) {
        }

        public InteractiveObject(
            CollisionShape shape, SceneType sceneType, ZGroup zGroup, int z,
            uint inputGroups, bool propagate, Action onClick, Action onHover,
            Action onHoverOut)
                : this(shape, sceneType, zGroup, z,
                inputGroups, propagate, onClick, onHover, onHoverOut,
                null, null, null, null) {
        }

        public InteractiveObject(
            CollisionShape shape, SceneType sceneType, ZGroup zGroup, int z,
            uint inputGroups, bool propagate, Action onClick, Action onHover,
            Action onHoverOut, Action onDown)
                : this(shape, sceneType, zGroup, z,
                inputGroups, propagate, onClick, onHover, onHoverOut, onDown,
                null, null, null) {
        }

        public InteractiveObject(
            CollisionShape shape, SceneType sceneType, ZGroup zGroup, int z,
            uint inputGroups, bool propagate, Action onClick, Action onHover,
            Action onHoverOut, Action onDown, Action onDownOut)
                : this(shape, sceneType, zGroup, z,
                inputGroups, propagate, onClick, onHover, onHoverOut, onDown, onDownOut,
                null, null) {
        }

        public InteractiveObject(
            CollisionShape shape, SceneType sceneType, ZGroup zGroup, int z, 
            uint inputGroups, bool propagate, Action onClick, Action onHover,
            Action onHoverOut, Action onDown, Action onDownOut, Action onReleased)
                : this(shape, sceneType, zGroup, z,
                inputGroups, propagate, onClick, onHover, onHoverOut, onDown, onDownOut, onReleased,
                null) {
        }
        
        /// <summary>
        /// t_ is not assigned here, so a newly built object ties at t 0 with every object that was
        /// never reordered.
        /// </summary>
        public InteractiveObject(
            CollisionShape shape, SceneType sceneType, ZGroup zGroup, int z, 
            uint inputGroups, bool propagate, Action onClick, Action onHover,
            Action onHoverOut, Action onDown, Action onDownOut, Action onReleased,
            Action onReleasedOut) : base(shape) {
            this.zGroup_ = zGroup;
            this.z_ = z;
            this.sType_ = sceneType;
            this.propagate_ = propagate;
            this.onClick_ = onClick;
            this.onHover_ = onHover;
            this.onHoverOut_ = onHoverOut;
            this.onDown_ = onDown;
            this.onDownOut_ = onDownOut;
            this.onReleased_ = onReleased;
            this.onReleasedOut_ = onReleasedOut;
            this.inputGroups_ = inputGroups;
        }

        /// <summary>
        /// Tries each viewport of the scene type in turn, skipping those that do not contain
        /// mousePos. For the others it converts the position into that viewport's space and tests
        /// the shared point against this shape. It stops at the first hit and returns false if the
        /// list is empty or nothing collides.
        /// </summary>
        internal bool collidesWithMouse(Vector2 mousePos) {
            bool collided = false;
            List<ViewportType> vpTypes = sType_.getViewportTypes();
            int numVPTypes = vpTypes.Count;
            for (int i = 0; i < numVPTypes; i++) {
                ViewportType vpType = vpTypes[i];
                if (SceneMgr.Instance.isInsideViewport(mousePos, vpType)) {
                    Vector2 vpPos = SceneMgr.Instance.toViewportSpace(mousePos, vpType);
                    // The shared point must be moved first because it still holds the position
                    // from the previous test.
                    MouseZone.moveTo(vpPos);
                    collided = base.collidesWithShape(MouseZone);
                    if (collided) {
                        break;
                    }
                }
            }
            return collided;
        }

        public void setPropagate(bool propagate) {
            propagate_ = propagate;
        }

        public void setOnClick(Action callback) {
            onClick_ = callback;
        }

        public void setOnHover(Action callback) {
            onHover_ = callback;
        }

        public void setOnHoverOut(Action callback) {
            onHoverOut_ = callback;
        }

        public void setOnDown(Action callback) {
            onDown_ = callback;
        }

        public void setOnDownOut(Action callback) {
            onDownOut_ = callback;
        }

        public void setOnReleased(Action callback) {
            onReleased_ = callback;
        }

        public void setOnReleasedOut(Action callback) {
            onReleasedOut_ = callback;
        }

        public void setInputGroups(uint groups) {
            inputGroups_ = groups;
        }

        /// <summary>
        /// Changing z also draws a fresh t, so this object sorts ahead of others with the same
        /// group and z.
        /// </summary>
        public void setZIndex(int z) {
            z_ = z;
            t_ = NextTIndex++;
        }

        public void setZGroup(ZGroup zGroup) {
            zGroup_ = zGroup;
            t_ = NextTIndex++;
        }

        public ZGroup getZGroup() {
            return zGroup_;
        }

        public int getZIndex() {
            return z_;
        }

        public SceneType getSceneType() {
            return sType_;
        }

        /// <summary>
        /// Does nothing if the object is already out of the broadphase; otherwise the input manager
        /// is told before the base removal runs.
        /// </summary>
        public override void removeFromBroadphase() {
            if (inBroadphase()) {
                InputMgr.Instance.flagForRemoval(this);
                base.removeFromBroadphase();
            }
        }

        // Creates a copy of this object without putting it into a particular broadphase. The 
        // caller is responsible for explicitly putting it into a broadphase. 
        public object Clone() {
            // The clone receives the shape returned by getShape and the same callback delegates;
            // t_ is not copied, so the clone starts at 0.
            CollisionShape shape = getShape();
            InteractiveObject clone = new InteractiveObject(
                shape, sType_, zGroup_, z_,
                inputGroups_, propagate_,
                onClick_, onHover_, 
                onHoverOut_, onDown_, 
                onDownOut_, onReleased_, 
                onReleasedOut_);
            return clone;
        }
    }
}
