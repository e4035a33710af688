/*
 * Base for objects that add movement cost to the grid cells they cover. Subclasses implement
 * updateShape, which detaches from the previous cells and attaches to the current ones only while
 * enabled; enable, disable, move and moveTo all end in it. Changing the weight or modifier makes
 * each covered cell rebuild its cost, and free detaches the object from every cell.
 */
using Collision;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Nav {
  public abstract class NavGridCellObject : IFreeable {
    /// <summary>
    /// Neutral values: adding 0 and multiplying by 1 leave a cell's cost unchanged.
    /// </summary>
    public const float DEFAULT_WEIGHT = 0.0f;
    public const float DEFAULT_WEIGHT_MODIFIER = 1.0f;
    /// <summary>
    /// NavGridCell compares against this exact value to mark a cell as an obstacle.
    /// </summary>
    public const float OBSTACLE_WEIGHT = 1000.0f;
    public const float OBSTACLE_WEIGHT_MODIFIER = 1000.0f;

    internal NavGridCellObject() {
    }

    /** Enable the object */
    public void enable() {
      // Only a real change of state reattaches, so repeated calls don't run updateShape again.
      if (!enabled_) {
        enabled_ = true;
        updateShape(); 
      }
    }

    /** Disable the object */
    public void disable() {
      if (enabled_) {
        enabled_ = false;
        updateShape();
      }
    }

    /** Is it enabled */
    public bool isEnabled() {
      return enabled_;
    }

    /** Get cells */
    public List<NavGridCell> getCells() {
      // Returns a copy, so callers can't change which cells the object tracks.
      return new List<NavGridCell>(cells_);
    }

    /** Set the move weight */
    protected void setMoveWeight(float weight) {
      moveWeight_ = weight;
      int size = cells_.Count;
      // Cells rebuild their cost rather than adjusting it, because the old weight has already been
      // overwritten.
      for (int i = 0; i < size; ++i) {
        NavGridCell cell = cells_[i];
        cell.updateCellWeight();
      }
    }

    /** Set the move weight modifier */
    protected void setMoveWeightModifier(float weightModifier) {
      moveWeightModifier_ = weightModifier;
      int size = cells_.Count;
      for (int i = 0; i < size; ++i) {
        NavGridCell cell = cells_[i];
        cell.updateCellWeight();
      }
    }

    /** Move this obj */
    public void move(Vector2 dist) {
      pos_ += dist;
      updateShape();
    }

    /** Move this obj */
    public void moveTo(Vector2 pos) {
      pos_ = pos;
      updateShape();
    }

    /** Get position */
    public Vector2 getPosition() {
      return pos_;
    }

    /** Get the average position of all attached cells */
    public Vector2 getAvgPosition() {
      int size = cells_.Count;
      if (0 < size) {
        Vector2 avgPos = new Vector2();
        for (int i = 0; i < size; ++i) {
          avgPos += cells_[i].getPosition();
        }
        // Mean of the cell centres, so cells at (0,0) and (2,0) give (1,0); with no cells the
        // object's own position is returned.
        avgPos /= size;
        return avgPos;
      } else {
        return pos_;
      }
    }

    /** Get collision shapes */
    public List<CollisionShape> getCollisionShapes() {
      List<CollisionShape> shapes = new List<CollisionShape>();
      int size = cells_.Count;
      for (int i = 0; i < size; ++i) {
        CollisionShape shape = cells_[i].getCollisionShape();
        shapes.Add(shape);
      }
      return shapes;
    }

    /** Cleanup */
    public virtual void free() {
      int size = cells_.Count;
      for (int i = 0; i < size; ++i) {
        NavGridCell cell = cells_[i];
        // Cells the object isn't attached to, as after disable, ignore the call.
        cell.removeCellObject(this);
      }
      cells_.Clear();
    }

    /** Update the shape of the object */
    protected abstract void updateShape();
    protected List<NavGridCell> cells_ = new List<NavGridCell>();
    protected Vector2 pos_;
    protected NavGrid grid_;
    protected bool enabled_;

    internal float moveWeight_;
    internal float moveWeightModifier_;
  }
}
