/*
 * Per-layer pathfinding record of one cell: the cost g_, a direction flag and the next cell toward
 * the goal, read through getters.
 */
using UnityEngine;

namespace Nav {
  public class NavGridCellPathInfo {

    internal NavGridCellPathInfo() {
    }

    /** Get G */
    public float getG() {
      return g_;
    }

    /** Get Horizontal */
    public bool isHorizontal() {
      return horizontal_;
    }

    /** Get cell to goal */
    public NavGridCell getCellToGoal() {
      return toGoal_;
    }

    public const float MIN_WALLED_OFF_G_VALUE = 700000.0f;
    /// <summary>
    /// Starts at float.MaxValue, the largest cost.
    /// </summary>
    internal float g_ = float.MaxValue;
    internal bool horizontal_;
    internal NavGridCell toGoal_;
  }
}
