/*
 * Grid object that covers a fixed cell pattern around its position. Each updateShape first
 * detaches from the old cells, so a cell that stays covered doesn't count the object twice. It
 * then refills the same list with the grid's cells for the pattern and attaches to them only if
 * enabled.
 */
using System;
using UnityEngine;

namespace Nav {
  public class NavGridCellObjectArea : NavGridCellObject {

    /** An obstacle only for this obj */
    public static NavGridCellObjectArea CreateObstacle(NavGrid grid, Vector2 pos) {
      // A single-cell object carrying both obstacle values.
      return new NavGridCellObjectArea(grid, pos, NavGridCellObjectAreaType.ONE_BY_ONE, OBSTACLE_WEIGHT, OBSTACLE_WEIGHT_MODIFIER);
    }

    /** Constructor */
    public NavGridCellObjectArea(NavGrid grid, Vector2 pos, NavGridCellObjectAreaType area) : this(grid, pos, area, DEFAULT_WEIGHT, DEFAULT_WEIGHT_MODIFIER) {
    }

    /** Constructor */
    public NavGridCellObjectArea(NavGrid grid, Vector2 pos, NavGridCellObjectAreaType shape, float weight, float weightModifier) {
      // Checked only in debug builds; the modifier must be nonzero because removing the object
      // from a cell divides by it.
      System.Diagnostics.Debug.Assert(weight >= 0 && weightModifier > 0, "weight and weightModifiers cannot be negative (and weightModifier can't be zero)");
      this.grid_ = grid;
      this.enabled_ = true;
      this.moveWeight_ = weight;
      this.moveWeightModifier_ = weightModifier;
      this.pos_ = pos;
      this.shape_ = shape;
      // All fields are set first because updateShape reads grid_, pos_, shape_ and enabled_.
      updateShape();
    }

    /** Set the shape of the object */
    public void setShape(NavGridCellObjectAreaType shape) {
      shape_ = shape;
      updateShape();
    }

    /** Update the shape of the object */
    protected override void updateShape() {
      // Without a grid no cells are touched and cells_ keeps its contents.
      if (null == grid_) {
        return;
      } else {
        // detach from prev cells
        if (0 < cells_.Count) {
          int size = cells_.Count;
          for (int i = 0; i < size; ++i) {
            NavGridCell Cell = cells_[i];
            Cell.removeCellObject(this);
          }
          cells_.Clear();
        }
        grid_.getCellsInArea(pos_, shape_, ref cells_);
        // attach to curr cells
        if(enabled_) {
          int size = cells_.Count;
          for (int i = 0; i < size; ++i) {
            NavGridCell Cell = cells_[i];
            Cell.attachCellObject(this);
          }
        }
      }
    }

    private NavGridCellObjectAreaType shape_;
  }
}
