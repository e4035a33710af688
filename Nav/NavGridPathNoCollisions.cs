/*
 * Moves an agent in straight lines from one goal cell's position to the next, ignoring cells, move
 * weights, teleport links and obstacles. goal_ caches the cell for goalLayer_ and is fetched again
 * from the grid whenever the layer changes, and the number of layers is read from that cell's
 * pathInfos_ count. The path lists no route: getPathDots and getPathPoints return empty lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nav {

    /// <summary>
    /// Implementation of NavGridPath that doesn't keep in account collision.
    /// </summary>
    public class NavGridPathNoCollisions : NavGridPath {

        // PRIVATE FIELDS

        private Vector2 pos_;
        private NavGridCell goal_;
        private NavGrid grid_;
        private float orientation_;
        private int goalLayer_;
        
        /// <summary>
        /// Scratch vector shared by every instance; move overwrites it before each use.
        /// </summary>
        private static Vector2 Dir;

        // INTERNAL CONSTRUCTORS


        internal NavGridPathNoCollisions(Vector2 startPos, int startLayer, NavGrid grid) {
            pos_.x = startPos.x;
            pos_.y = startPos.y;
            goalLayer_ = startLayer;
            grid_ = grid;
            orientation_ = 0;
            // Caches the goal cell for the starting layer.
            goal_ = grid.getGoalCell(goalLayer_);
        }


        // PUBLIC METHODS


        // INHERITED FROM NavGridPath

        public override void setPosition(Vector2 pos) {
            pos_ = pos;
            getOrientation();
        }


        // INHERITED FROM NavGridPath

        public override Vector2 getPosition() {
            return pos_;
        }


        // INHERITED FROM NavGridPath

        public override int getCurrentGoal() {
            return goalLayer_;
        }


        // INHERITED FROM NavGridPath

        public override float getOrientation() {
            float x = goal_.pos_.x - pos_.x;
            float y = goal_.pos_.y - pos_.y;
            // A zero vector keeps the previous heading; negative angles are shifted into [0, 360).
            if (x != 0 || y != 0) {
                orientation_ = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
                if (orientation_ < 0) {
                    orientation_ += 360;
                }
            }
            return orientation_;
        }


        // INHERITED FROM NavGridPath

        public override bool move(float distance, ref bool teleported) {

            // Past the last goal: returns true without moving.
            if (goalLayer_ >= goal_.pathInfos_.Count) {
                return true;
            }

            float d = distance;

            // A distance of zero or less moves nothing and returns false; teleported is never
            // changed by this path.
            while (d > 0) {

                Dir.x = goal_.pos_.x - pos_.x;
                Dir.y = goal_.pos_.y - pos_.y;

                // Standing on the goal advances to the next goal without spending distance.
                if (Dir.x == 0 && Dir.y == 0) {
                    ++goalLayer_;
                    if (goalLayer_ >= goal_.pathInfos_.Count) {
                        return true;
                    }
                    goal_ = grid_.getGoalCell(goalLayer_);
                    continue;
                }

                float distMagnitude = Dir.magnitude;
                Dir.Normalize();

                // Enough distance left: the agent snaps onto the goal, moves on to the next one
                // and spends only the straight-line length, e.g. from (0,0) to (3,4) with distance
                // 7, 5 is spent and 2 remains.
                if (d > distMagnitude) {
                    pos_.x = goal_.pos_.x;
                    pos_.y = goal_.pos_.y;
                    ++goalLayer_;
                    if (goalLayer_ >= goal_.pathInfos_.Count) {
                        return true;
                    }
                    goal_ = grid_.getGoalCell(goalLayer_);
                    d -= distMagnitude;
                } else {
                    // The distance runs out short of the goal, so the agent steps partway and the
                    // move ends.
                    pos_.x += Dir.x * d;
                    pos_.y += Dir.y * d;
                    return false;
                }

            }

            return false;
        }


        // INHERITED FROM NavGridPath

        public override void getPathDots(int numberOfDotsPerCell, out List<Vector2> positions,
            out List<Util.Pair<Vector2, Vector2>> teleportLinks) {

            positions = new List<Vector2>();
            teleportLinks = new List<Util.Pair<Vector2, Vector2>>();

        }


        // INHERITED FROM NavGridPath

        public override List<NavPathPoint> getPathPoints() {
            return new List<NavPathPoint>();
        }


        // INHERITED FROM NavGridPath

        internal override void addGoal(int goalLayer) {
            // Unlike the collision path, an equal index also refetches goal_, because the cell at
            // that index may have changed.
            if (goalLayer_ >= goalLayer) {
                goalLayer_ = goalLayer;
                goal_ = grid_.getGoalCell(goalLayer_);
            }
        }


        // INHERITED FROM NavGridPath

        internal override void removeGoal(int goalLayer) {
            if (goalLayer_ == goalLayer) {
                if (grid_.layers_ == goalLayer_) {
                    --goalLayer_;
                }
                // The index falls to -1 when grid_.layers_ is zero, and goal_ is then left as it
                // was.
                if (goalLayer_ >= 0) {
                    goal_ = grid_.getGoalCell(goalLayer_);
                }
            } else if (goalLayer_ > goalLayer) {
                --goalLayer_;
            }
        }


        // INHERITED FROM NavGridPath

        public override void free() {

        }


    }

}
