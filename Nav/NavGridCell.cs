/*
 * A grid cell that links to its neighbours, keeps one path-info record per grid layer and derives
 * its movement cost from the objects attached to it. Cost is held as a sum (weight_, starting near
 * 1) and a product (weightModifier_, starting at 1); moveWeight_ is their product and diagWeight_
 * scales it by DIAG_MULTIPLYER. Attaching and removing objects update these incrementally,
 * updateCellWeight rebuilds them, and each change marks the grid dirty. Path adjustments are
 * folded in per layer only by adjustPathCellWeight.
 */
using System;
using System.Collections.Generic;
using Collision;
using UnityEngine;
using Math;

namespace Nav {
  public class NavGridCell {
    /// <summary>
    /// Subtracted once per column from the base weight so that otherwise equal cells differ; column
    /// 3 gives about 1 - 3 × 0.0000001 = 0.9999997.
    /// </summary>
    private const float COL_DELTA = 0.0000001f;    // delta enforces deterministic movement
    private const float ROW_DELTA = 0.000000000001f; // delta enforces deterministic movement 
    private const float DEFAULT_WEIGHT = 1;
    private const float DEFAULT_WEIGHT_MODIFIER = 1;

    private readonly float DIAG_MULTIPLYER = MathUtil.SQRT1_2;

    /** For cloning */
    public NavGridCell() {
    }

    /** Constructor */
    public NavGridCell(NavGrid grid, Vector2 pos, int col, int row) {
      this.gridRef_ = grid;
      this.col_ = col;
      this.row_ = row;
      pos_ = pos;
      halfPos_ = pos * 0.5f;
      for (int i = 0; i < grid.layers_; ++i) {
        NavGridCellPathInfo gpi = new NavGridCellPathInfo();
        pathInfos_.Add(gpi);
      }
      this.isEdge_ = false;
      this.expanded_ = false;
      this.examined_ = false;
      this.dependant_ = false;
      this.isTeleportLinkStart_ = false;
      this.weight_ = DEFAULT_WEIGHT - row * ROW_DELTA - col * COL_DELTA;
      this.diagWeight_ = weight_ * DIAG_MULTIPLYER;
      this.weightModifier_ = DEFAULT_WEIGHT_MODIFIER;
      this.moveWeight_ = weight_;
    }

    /** Is this an obstacle */
    public bool isObstacle() {
      // The threshold is the obstacle modifier, 1000: an obstacle makes moveWeight_ 1000 × 1000,
      // but enough summed weight or modifiers also reaches it.
      return NavGridCellObjectArea.OBSTACLE_WEIGHT_MODIFIER <= moveWeight_;
    }

    /** Can this cell be walled */
    public bool canWall() {
      // noWallObjs_ is a list sentinel that points to itself only while no no-wall object is in
      // this cell.
      return noWallObjs_.next_ == noWallObjs_;
    }

    /** Get position */
    public Vector2 getPosition() {
      return pos_;
    }

    /** Get up of cell */
    public NavGridCell getUp() {
      return up_;
    }

    /** Get left of cell */
    public NavGridCell getLeft() {
      return left_;
    }

    /** Get right of cell */
    public NavGridCell getRight() {
      return right_;
    }

    /** Get down of cell */
    public NavGridCell getDown() {
      return down_;
    }

    /** Get row of cell */
    public int getRow() {
      return row_;
    }

    /** Get column of cell */
    public int getColumn() {
      return col_;
    }

    /** Get teleporter end cell */
    public NavGridCell getTeleportLink() {
      return teleportLink_;
    }

    /** Get the path info in layer */
    public NavGridCellPathInfo getPathInfo(int layer) {
      return pathInfos_[layer];
    }

    /** Get collision shape */
    public CollisionPoly getCollisionShape() {
      // Builds a new polygon on every call, from the cell centre and the grid's cell extents.
      return new CollisionPoly(pos_, gridRef_.cellExtents_);
    }

    /** Attach a nav obj */
    internal void attachCellObject(NavGridCellObject obj) {
      attachedObjRefs_.Add(obj);
      // If the cell already holds the obstacle weight or the object is an obstacle, the obstacle
      // pair replaces the sums; otherwise weights add and modifiers multiply, so base 1 plus
      // weight 2 and modifier 1.5 gives 3 × 1.5 = 4.5.
      if (NavGridCellObjectArea.OBSTACLE_WEIGHT == weight_ || NavGridCellObjectArea.OBSTACLE_WEIGHT == obj.moveWeight_) {
        weight_ = NavGridCellObjectArea.OBSTACLE_WEIGHT;
        weightModifier_ = NavGridCellObjectArea.OBSTACLE_WEIGHT_MODIFIER;
      } else {
        weight_ += obj.moveWeight_;
        weightModifier_ *= obj.moveWeightModifier_;
      }
      moveWeight_ = weightModifier_ * weight_;
      diagWeight_ = DIAG_MULTIPLYER * moveWeight_;
      gridRef_.dirty();
    }

    /** Update the weights */
    internal void updateCellWeight() {
      // Rebuilds from the base weight because an object's old contribution is no longer known, as
      // after an obstacle leaves or an attached object's weight changes.
      weight_ = DEFAULT_WEIGHT - row_ * ROW_DELTA - col_ * COL_DELTA;
      weightModifier_ = DEFAULT_WEIGHT_MODIFIER;

      int size = attachedObjRefs_.Count;
      for (int i = 0; i < size; ++i) {
        NavGridCellObject obj = attachedObjRefs_[i];
        // The first obstacle found wins, since later objects would not change the result.
        if (NavGridCellObjectArea.OBSTACLE_WEIGHT == obj.moveWeight_) {
          weight_ = NavGridCellObjectArea.OBSTACLE_WEIGHT;
          weightModifier_ = NavGridCellObjectArea.OBSTACLE_WEIGHT_MODIFIER;
          break;
        }
        weight_ += obj.moveWeight_;
        weightModifier_ *= obj.moveWeightModifier_;
      }
      moveWeight_ = weightModifier_ * weight_;
      diagWeight_ = DIAG_MULTIPLYER * moveWeight_;
      gridRef_.dirty();
    }

    /** Detach a navGridObject */
    internal void removeCellObject(NavGridCellObject obj) {
      int index = attachedObjRefs_.IndexOf(obj);
      if (0 <= index) {
        Util.ListUtil.RemoveAtWithLastSwap(attachedObjRefs_, index);
        // An obstacle overwrote the sums, so they are rebuilt from the remaining objects; an
        // object not found in the list is ignored.
        if (obj.moveWeight_ == NavGridCellObjectArea.OBSTACLE_WEIGHT) {
          updateCellWeight();
        } else if (weight_ != NavGridCellObjectArea.OBSTACLE_WEIGHT) {
          weight_ -= obj.moveWeight_;
          weightModifier_ /= obj.moveWeightModifier_;
          moveWeight_ = weightModifier_ * weight_;
          diagWeight_ = DIAG_MULTIPLYER * moveWeight_;
          gridRef_.dirty();
        }
      }
    }

    /** Attach path adjustment object */
    internal void attachPathAdjustmentObject(NavGridCellPathAdjustment obj) {
      attachedPathAdjustmentRefs_.Add(obj);
      // Base weights are left untouched; adjustments only enter through adjustPathCellWeight.
      gridRef_.dirty();
    }

    /** Adjust weights of path adjustments */
    internal void adjustPathCellWeight(int layer) {
      // Starts from the stored sum and product and applies each adjustment whose inclusive_ flag
      // equals whether it lists this layer. An inclusive one listing layer 2 applies only to layer
      // 2, and a non-inclusive one applies to every other layer. The result is overwritten on each
      // call, so it holds the values for the last layer passed.
      int size = attachedPathAdjustmentRefs_.Count;
      if (0 == size) {
        adjustedMoveWeight_ = moveWeight_;
        adjustedDiagWeight_ = diagWeight_;
      } else {
        float weight = weight_;
        float weightModifier = weightModifier_;

        for (int i = 0; i < size; ++i) {
          NavGridCellPathAdjustment adj = attachedPathAdjustmentRefs_[i];
          int numLayers = adj.layers_.Count;
          bool containsLayer = false;
          for (int j = 0; j < numLayers; ++j) {
            if (adj.layers_[j].layer_ == layer) {
              containsLayer = true;
              break;
            }
          }

          if(adj.inclusive_ == containsLayer) {
            weight += adj.moveWeight_;
            weightModifier *= adj.moveWeightModifier_;
          }
        }
        adjustedMoveWeight_ = weightModifier * weight;
        adjustedDiagWeight_ = DIAG_MULTIPLYER * adjustedMoveWeight_;
      }
    }

    /** Detach path adjustment object */
    internal void removePathAdjustmentObject(NavGridCellPathAdjustment obj) {
      attachedPathAdjustmentRefs_.Remove(obj);
      gridRef_.dirty();
    }

    // pathfinding variables --------------------------------------------------
    internal NavGridCell next_;

    internal NavGridCell up_;
    internal NavGridCell down_;
    internal NavGridCell left_;
    internal NavGridCell right_;

    internal int row_;
    internal int col_;

    internal Vector2 pos_;
    internal Vector2 halfPos_;

    internal bool isEdge_;

    internal NavGridCell teleportLink_;
    internal bool isTeleportLinkStart_;

    internal NavGridNoWallObject noWallObjs_ = new NavGridNoWallObject();
    internal int noWallObjsCount_ = 0;

    internal NavGridCellPathInfo currPathInfo_;
    internal List<NavGridCellPathInfo> pathInfos_ = new List<NavGridCellPathInfo>();

    internal bool expanded_;
    internal bool examined_;
    internal bool dependant_;

    internal float weight_;
    internal float weightModifier_;
    internal float moveWeight_;

    internal float diagWeight_;

    internal float adjustedMoveWeight_;
    internal float adjustedDiagWeight_;

    private List<NavGridCellObject> attachedObjRefs_ = new List<NavGridCellObject>();
    internal List<NavGridCellPathAdjustment> attachedPathAdjustmentRefs_ = new List<NavGridCellPathAdjustment>();
    private NavGrid gridRef_;
  }
}
