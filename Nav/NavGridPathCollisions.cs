/*
 * Moves an agent cell by cell along the grid's precomputed paths, one goal layer at a time, and
 * can list the route ahead. Each cell holds one path info per goal layer, and that info's toGoal_
 * is the next cell. The agent steers to the sum of the halfPos_ of its current cell and of that
 * next cell. When the cell has a teleport link not yet taken, it steers first to the cell's own
 * pos_. setPosition, move and the two route listers all read the shared currCell_, goalLayer_ and
 * teleported_, and move, getPathDots and getPathPoints recompute the grid's paths first when the
 * grid is dirty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nav {

    /// <summary>
    /// Implementation of NavGridPath that keeps in account collision.
    /// </summary>
    public class NavGridPathCollisions : NavGridPath {


        // PRIVATE FIELDS

        private Vector2 pos_;
        private NavGrid grid_;
        /// <summary>
        /// Fraction of each move's distance that is covered whatever the cell's move weight, so
        /// heavy cells slow the agent without stopping it.
        /// </summary>
        private float minRatio_;
        /// <summary>
        /// Cell under pos_, kept in step by setPosition and move.
        /// </summary>
        private NavGridCell currCell_;
        /// <summary>
        /// Last computed heading in degrees, in [0, 360); it is kept unchanged while the agent
        /// stands exactly on its target.
        /// </summary>
        private float orientation_;
        /// <summary>
        /// Index of the goal layer being followed; once it reaches the cell's pathInfos_ count the
        /// path is finished.
        /// </summary>
        private int goalLayer_;
        /// <summary>
        /// Created only when walling is not allowed; it follows the agent's position and is
        /// released in free.
        /// </summary>
        private NavGridNoWallObject noWallObj_;
        /// <summary>
        /// True after jumping through the current cell's link, so the link is not taken back from
        /// the exit cell; cleared on entering another cell.
        /// </summary>
        private bool teleported_;


        // INTERNAL CONSTRUCTORS


        internal NavGridPathCollisions() { }

        internal NavGridPathCollisions(Vector2 startPos, int startLayer, NavGrid grid, bool allowWalling,
            float minimumMoveRatio) {
            minRatio_ = minimumMoveRatio;
            grid_ = grid;
            // currCell_ must be set before setPosition, which compares it with the new cell to
            // decide whether to clear teleported_.
            currCell_ = grid.getCell(startPos);
            orientation_ = 0;
            goalLayer_ = startLayer;
            teleported_ = false;
            setPosition(startPos);
            if (!allowWalling) {
                // Created after setPosition, so it starts at the already clamped pos_.
                noWallObj_ = new NavGridNoWallObject(pos_, grid);
            }
        }


        // PUBLIC METHODS


        // INHERITED FROM NavGridPath

        public override void setPosition(Vector2 pos) {
            pos_.x = pos.x;
            pos_.y = pos.y;

            NavGridCell nextCell = grid_.getCell(pos_);
            if (nextCell == null) {
                // A position off the grid is clamped by the grid's clamping dimensions and looked
                // up again.
                grid_.clampingDims_.clampPos(ref pos_);
                nextCell = grid_.getCell(pos_);
            }

            // The no-wall object is given the clamped position, so it always has a cell.
            if (noWallObj_ != null) {
                noWallObj_.setPosition(pos_);
            }
            // teleported_ survives while the agent stays in the same cell, so repositioning on a
            // link's exit cell does not send it back through.
            if (currCell_ != nextCell) {
                teleported_ = false;
            }
            currCell_ = nextCell;
            // Refreshes the cached orientation_; the returned value is not needed here.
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
            // Outside the valid layers the last orientation is returned unchanged.
            if (goalLayer_ < currCell_.pathInfos_.Count) {

                NavGridCellPathInfo info = currCell_.pathInfos_[goalLayer_];

                float x;
                float y;
                // A pending teleport aims at the linked cell's own pos_; otherwise the aim is the
                // halfPos_ sum of this cell and the next one.
                if (currCell_.teleportLink_ != null && !teleported_) {
                    x = currCell_.pos_.x - pos_.x;
                    y = currCell_.pos_.y - pos_.y;
                } else {
                    Vector2 dist = info.toGoal_.halfPos_ + currCell_.halfPos_ - pos_;
                    x = dist.x;
                    y = dist.y;
                }
                if (x != 0 || y != 0) {
                    orientation_ = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
                    // Atan2 can give negative angles, and these are shifted up, e.g. a vector (0,
                    // -1) gives -90, stored as 270.
                    if (orientation_ < 0) {
                        orientation_ += 360;
                    }
                }
            }
            return orientation_;
        }


        // INHERITED FROM NavGridPath

        public override bool move(float distance, ref bool teleported) {

            bool reachedGoal;

            // Already past the last goal: nothing moves and the result is true.
            if (goalLayer_ >= currCell_.pathInfos_.Count) {
                reachedGoal = true;
            } else {
                if (grid_.dirty_) {
                    // Paths are rebuilt here so the pathInfos_ read below match the current grid.
                    grid_.updatePaths();
                }

                reachedGoal = false;

                float remainingDist = distance;
                // remainingDist is spent at a cost scaled by each cell's moveWeight_;
                // remainingDistForMinRatio is the unweighted length still owed under the minimum
                // ratio.
                float remainingDistForMinRatio = distance * minRatio_;
                while (true) {

                    NavGridCellPathInfo info = currCell_.pathInfos_[goalLayer_];

                    Vector2 dist;
                    if (currCell_.teleportLink_ != null && !teleported_) {
                        dist = currCell_.pos_ - pos_;
                    } else {
                        dist = info.toGoal_.halfPos_ + currCell_.halfPos_ - pos_;
                    }
                    // Standing exactly on the target: advance the goal if this cell is its own
                    // goal, otherwise enter the link's exit cell or the next cell, all without
                    // spending distance.
                    if (dist.x == 0 && dist.y == 0) {
                        if (info.toGoal_ == currCell_) {
                            ++goalLayer_;
                            if (goalLayer_ >= currCell_.pathInfos_.Count) {
                                reachedGoal = true;
                                break;
                            }
                        } else {
                            if (currCell_.teleportLink_ != null && !teleported_) {
                                currCell_ = currCell_.teleportLink_;
                                pos_.x = currCell_.pos_.x;
                                pos_.y = currCell_.pos_.y;
                                teleported_ = true;
                            } else {
                                currCell_ = info.toGoal_;
                                teleported_ = false;
                            }
                        }
                        continue;
                    }

                    float distMagnitude = dist.magnitude;
                    dist.Normalize();

                    // Reaching the target costs its length times the cell's move weight, e.g.
                    // length 2 at weight 3 needs 6.
                    float minDistNeeded = distMagnitude * currCell_.moveWeight_;
                    if (remainingDist > minDistNeeded) {
                        // A cell that is its own next cell is the current goal; finishing the last
                        // layer snaps pos_ onto the target and stops.
                        if (info.toGoal_ == currCell_) {
                            ++goalLayer_;
                            if (goalLayer_ >= currCell_.pathInfos_.Count) {
                                pos_.x = info.toGoal_.halfPos_.x + currCell_.halfPos_.x;
                                pos_.y = info.toGoal_.halfPos_.y + currCell_.halfPos_.y;
                                reachedGoal = true;
                                break;
                            }
                        }
                        // Otherwise the agent lands on the link's exit cell or on the target in
                        // the next cell, and both budgets drop by the weighted cost.
                        if (currCell_.teleportLink_ != null && !teleported_) {
                            currCell_ = currCell_.teleportLink_;
                            pos_.x = currCell_.pos_.x;
                            pos_.y = currCell_.pos_.y;
                            teleported_ = true;
                        } else {
                            pos_.x = info.toGoal_.halfPos_.x + currCell_.halfPos_.x;
                            pos_.y = info.toGoal_.halfPos_.y + currCell_.halfPos_.y;
                            currCell_ = info.toGoal_;
                            teleported_ = false;
                        }
                        remainingDist -= minDistNeeded;
                        remainingDistForMinRatio -= minDistNeeded;
                    } else {
                        // Budget too small to reach the target: the step is remainingDist /
                        // moveWeight_, raised to the minimum-ratio length when smaller, e.g.
                        // distance 1, minRatio_ 0.5 and weight 4 give 0.25, raised to 0.5.
                        float moveLen = remainingDist / currCell_.moveWeight_;
                        if (moveLen < remainingDistForMinRatio) {
                            moveLen = remainingDistForMinRatio;
                            // If even the minimum-ratio step overshoots the target, the agent
                            // lands on it as above, but both budgets drop by the unweighted
                            // length.
                            if (moveLen > distMagnitude) {
                                if (info.toGoal_ == currCell_) {
                                    ++goalLayer_;
                                    if (goalLayer_ >= currCell_.pathInfos_.Count) {
                                        pos_.x = info.toGoal_.halfPos_.x + currCell_.halfPos_.x;
                                        pos_.y = info.toGoal_.halfPos_.y + currCell_.halfPos_.y;
                                        reachedGoal = true;
                                        break;
                                    }
                                }
                                if (currCell_.teleportLink_ != null && !teleported_) {
                                    currCell_ = currCell_.teleportLink_;
                                    pos_.x = currCell_.pos_.x;
                                    pos_.y = currCell_.pos_.y;
                                    teleported_ = true;
                                } else {
                                    pos_.x = info.toGoal_.halfPos_.x + currCell_.halfPos_.x;
                                    pos_.y = info.toGoal_.halfPos_.y + currCell_.halfPos_.y;
                                    currCell_ = info.toGoal_;
                                    teleported_ = false;
                                }
                                remainingDist -= distMagnitude;
                                remainingDistForMinRatio -= distMagnitude;
                            } else {
                                // The partial step along the normalized direction ends this move.
                                pos_ += dist * moveLen;
                                reachedGoal = false;
                                break;
                            }
                        } else {
                            pos_ += dist * moveLen;
                            reachedGoal = false;
                            break;
                        }
                    }

                    // Only iterations that complete a full step reach here; the caller's flag is
                    // only ever set, never cleared.
                    teleported = teleported || teleported_;
                }

                // The no-wall object follows the final position.
                if (noWallObj_ != null) {
                    noWallObj_.setPosition(pos_);
                }
            }

            return reachedGoal;
        }


        // INHERITED FROM NavGridPath

        public override void getPathDots(int numberOfDotsPerCell, out List<Vector2> positions,
            out List<Util.Pair<Vector2, Vector2>> teleportLinks) {

            positions = new List<Vector2>();
            teleportLinks = new List<Util.Pair<Vector2, Vector2>>();

            // The current position is always the first dot, even when the path is already
            // finished.
            positions.Add(pos_);

            if (goalLayer_ >= currCell_.pathInfos_.Count) { return; }

            if (grid_.dirty_) {
                grid_.updatePaths();
            }

            // The step is a little under cellSize_ / dots, so a span that comes out slightly under
            // one cell still yields that many dots.
            float stepLen = grid_.cellSize_ / (float)(numberOfDotsPerCell) - 1e-06f;
            // Works on copies, so listing the route never moves the agent.
            int goalLayer = goalLayer_;
            NavGridCell currCell = currCell_;
            Vector2 oldPos = pos_;
            while (true) {

                NavGridCellPathInfo info = currCell.pathInfos_[goalLayer];

                Vector2 dist;
                // Unlike move, every link on a cell is followed without checking teleported_.
                if (currCell.teleportLink_ != null) {
                    dist = currCell.pos_ - oldPos;
                } else {
                    dist = info.toGoal_.halfPos_ + currCell.halfPos_ - oldPos;
                }
                if (dist.x == 0 && dist.y == 0) {
                    // At the target of a cell that is its own goal, the walk moves to the next
                    // layer and stops after the last one.
                    if (info.toGoal_ == currCell) {
                        ++goalLayer;
                        if (goalLayer >= currCell.pathInfos_.Count) {
                            break;
                        }
                    } else {
                        // At a link cell the entry and exit positions are recorded, the walk jumps
                        // to the exit and lays dots from there to its next target.
                        if (currCell.teleportLink_ != null) { 
                            teleportLinks.Add(new Util.Pair<Vector2, Vector2>(currCell.pos_, currCell.teleportLink_.pos_));
                            currCell = currCell.teleportLink_;
                            oldPos = currCell.pos_;  
                            info = currCell.pathInfos_[goalLayer];
                            dist = info.toGoal_.halfPos_ + currCell.halfPos_ - oldPos;

                            float distMagnitude = dist.magnitude;
                            dist.Normalize();
                            // A span shorter than one step gives zero steps and adds no dots.
                            int roundSteps = (int)(distMagnitude / stepLen);
                            float roundStepLen = distMagnitude / roundSteps;
                            dist *= roundStepLen;

                            for (int roundStep = 0; roundStep < roundSteps; ++roundStep) {
                                oldPos += dist;
                                positions.Add(oldPos);
                            }

                            currCell = info.toGoal_;
                        } else {
                            currCell = info.toGoal_;
                        }
                        continue;
                    }
                }

                // Not yet on a link cell's position: the jump is recorded and taken at once, with
                // no dots toward the link cell.
                if (currCell.teleportLink_ != null) {
                    teleportLinks.Add(new Util.Pair<Vector2, Vector2>(currCell.pos_, currCell.teleportLink_.pos_));
                    currCell = currCell.teleportLink_;
                    oldPos = currCell.pos_;
                    info = currCell.pathInfos_[goalLayer];
                    dist = info.toGoal_.halfPos_ + currCell.halfPos_ - oldPos;
                }

                float distMagnitude2 = dist.magnitude;
                dist.Normalize();

                // Dots are spaced evenly, with the last one on the target, e.g. a span of 1.1 with
                // a step near 0.25 gives 4 dots 0.275 apart.
                int roundSteps2 = (int)(distMagnitude2 / stepLen);
                float roundStepLen2 = distMagnitude2 / roundSteps2;
                dist *= roundStepLen2;

                for (int roundStep = 0; roundStep < roundSteps2; ++roundStep) {
                    oldPos += dist;
                    positions.Add(oldPos);
                }

                // The walk ends only when the goal layer passes the last one.
                currCell = info.toGoal_;
            }

        }


        // INHERITED FROM NavGridPath

        public override List<NavPathPoint> getPathPoints() {

            List<NavPathPoint> pathPoints = new List<NavPathPoint>();

            // Starts with the current position, which is returned alone when the path is finished.
            pathPoints.Add(new NavPathPoint(pos_, NavPathPointType.NORMAL));

            if (goalLayer_ >= currCell_.pathInfos_.Count) { return pathPoints; }

            if (grid_.dirty_) {
                grid_.updatePaths();
            }

            int goalLayer = goalLayer_;
            NavGridCell currCell = currCell_;
            Vector2 oldPos = pos_;
            while (true) {

                NavGridCellPathInfo info = currCell.pathInfos_[goalLayer];

                Vector2 dist;
                if (currCell.teleportLink_ != null) {
                    dist = currCell.pos_ - oldPos;
                } else {
                    dist = info.toGoal_.halfPos_ + currCell.halfPos_ - oldPos;
                }
                if (dist.x == 0 && dist.y == 0) {
                    if (info.toGoal_ == currCell) {
                        // Reaching a cell that is its own goal adds that cell's pos_ as a point
                        // and moves on to the next layer.
                        ++goalLayer;
                        pathPoints.Add(new NavPathPoint(currCell.pos_, NavPathPointType.NORMAL));
                        if (goalLayer >= currCell.pathInfos_.Count) {
                            break;
                        }
                    } else {
                        if (currCell.teleportLink_ != null) {
                            // A link adds two PORTAL_OPEN points, entry then exit, and then a
                            // NORMAL point at the exit cell's next target.
                            pathPoints.Add(new NavPathPoint(currCell.pos_, NavPathPointType.PORTAL_OPEN));
                            pathPoints.Add(new NavPathPoint(currCell.teleportLink_.pos_, NavPathPointType.PORTAL_OPEN));
                            currCell = currCell.teleportLink_;
                            oldPos = currCell.pos_;
                            info = currCell.pathInfos_[goalLayer];
                            pathPoints.Add(new NavPathPoint(info.toGoal_.halfPos_ + currCell.halfPos_, NavPathPointType.NORMAL));
                            currCell = info.toGoal_;
                        } else {
                            currCell = info.toGoal_;
                        }
                        continue;
                    }
                }

                if (currCell.teleportLink_ != null) {
                    pathPoints.Add(new NavPathPoint(currCell.pos_, NavPathPointType.PORTAL_OPEN));
                    pathPoints.Add(new NavPathPoint(currCell.teleportLink_.pos_, NavPathPointType.PORTAL_OPEN));
                    currCell = currCell.teleportLink_;
                    oldPos = currCell.pos_;
                    info = currCell.pathInfos_[goalLayer];
                    dist = info.toGoal_.halfPos_ + currCell.halfPos_ - oldPos;
                }

                int count = pathPoints.Count;
                // Straight runs are merged: when the last two points are NORMAL and
                // Math.Vector2Util.InLine accepts the new end, the last point moves there instead
                // of a point being added; with two points or fewer a point is always added.
                if (count > 2) {
                    Vector2 endPos = oldPos + dist;
                    NavPathPoint lastAdded = pathPoints[count - 1];
                    NavPathPoint secondLastAdded = pathPoints[count - 2];
                    if (lastAdded.type_ == NavPathPointType.NORMAL
                        && secondLastAdded.type_ == NavPathPointType.NORMAL
                        && Math.Vector2Util.InLine(secondLastAdded.pos_, lastAdded.pos_, endPos)) {
                        lastAdded.pos_ = endPos;
                    } else {
                        pathPoints.Add(new NavPathPoint(oldPos + dist, NavPathPointType.NORMAL));
                    }
                } else {
                    pathPoints.Add(new NavPathPoint(oldPos + dist, NavPathPointType.NORMAL));
                }

                oldPos += dist;

                currCell = info.toGoal_;

            }

            return pathPoints;
        }

        // INHERITED FROM NavGridPath

        internal override void addGoal(int goalLayer) {
            // A goal added below the current index redirects the path to it; an equal or higher
            // index leaves the path as it is.
            if (goalLayer_ > goalLayer) {
                goalLayer_ = goalLayer;
            }
        }

        // INHERITED FROM NavGridPath

        internal override void removeGoal(int goalLayer) {
            // Goals after a removed one shift down an index, so a path aimed past it decrements; a
            // path aimed at it keeps its index unless grid_.layers_ equals that index, and then it
            // steps back by one.
            if (goalLayer_ == goalLayer) {
                if (grid_.layers_ == goalLayer_) {
                    --goalLayer_;
                }
            } else if (goalLayer_ > goalLayer) {
                --goalLayer_;
            }
        }

        // INHERITED FROM NavGridPath

        public override void free() {
            // Releases the no-wall object, if one was created.
            if (noWallObj_ != null) {
                noWallObj_.free();
            }
        }


    }

}
