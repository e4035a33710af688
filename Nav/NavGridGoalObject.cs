/*
 * A goal on the grid whose position is clamped to the grid and snapped to its cell's position, so
 * getPosition returns the cell position rather than the point asked for. Each move marks the grid
 * dirty, while the constructor does not, and free hands removal to the grid.
 */
using Util;
using UnityEngine;


namespace Nav {
  public class NavGridGoalObject : IFreeable {
    /** Move this goal */
    public void move(Vector2 dist) {
      pos_ += dist;
      // Clamped before the lookup so that getCell is given a point inside the grid.
      grid_.clampingDims_.clampPos(ref pos_);
      cell_ = grid_.getCell(pos_);
      pos_ = cell_.getPosition();
      grid_.dirty();
    }

    /** Move this goal */
    public void moveTo(Vector2 pos) {
      pos_ = pos;
      grid_.clampingDims_.clampPos(ref pos_);
      cell_ = grid_.getCell(pos_);
      pos_ = cell_.getPosition();
      grid_.dirty();
    }

    /** Get the current goal layer */
    public int getGoalLayer() {
      return layer_;
    }

    /** Get position */
    public Vector2 getPosition() {
      return pos_;
    }

    /** Free the goal */
    public void free() {
      grid_.removeGoalObject(this);
    }

    internal NavGridGoalObject(Vector2 pos, bool precedable, NavGrid gridRef) {
      pos_ = pos;
      precedable_ = precedable;
      grid_ = gridRef;
      grid_.clampingDims_.clampPos(ref pos_); 
      cell_ = grid_.getCell(pos_);
      pos_ = cell_.getPosition();
    }

    internal Vector2 pos_;
    internal bool precedable_;
    private NavGrid grid_;
    internal NavGridCell cell_;
    internal int layer_;
  }
}
