/*
 * Grid object that covers whatever cells the grid reports for a collision shape. The shape is
 * cloned on the way in and on the way out, so callers' copies never move it. pos_ is taken from
 * the shape, and each updateShape moves the shape there, detaches from the old cells, takes a new
 * cell list from the grid and attaches to it only if enabled.
 */
using Collision;
using Util;

namespace Nav {
  public class NavGridCellObjectShape : NavGridCellObject {

    /** An obstacle only for this obj */
    public static NavGridCellObjectShape CreateObstacle(NavGrid grid, CollisionShape shape) {
      // A shape-covering object carrying both obstacle values.
      return new NavGridCellObjectShape(grid, shape, NavGridCellObject.OBSTACLE_WEIGHT, NavGridCellObject.OBSTACLE_WEIGHT_MODIFIER);
    }

    /** Constructor (does a copy) */
    public NavGridCellObjectShape(NavGrid grid, CollisionShape shape) : this(grid, shape, NavGridCellObject.DEFAULT_WEIGHT, NavGridCellObject.DEFAULT_WEIGHT_MODIFIER) {
    }

    /** Constructor (does a copy) */
    public NavGridCellObjectShape(NavGrid grid, CollisionShape shape, float weight, float weightModifier) {
      System.Diagnostics.Debug.Assert(weight >= 0 || weightModifier > 0, "weight and weightModifiers cannot be negative (and weightModifier can't be zero)");
      this.grid_ = grid;
      this.enabled_ = true;
      this.moveWeight_ = weight;
      this.moveWeightModifier_ = weightModifier;
      this.pos_ = shape.getPosition();
      this.shape_ = (CollisionShape)shape.Clone();
      updateShape();
    }

    /** Set the shape of the object */
    public void setShape(CollisionShape shape) {
      shape_ = (CollisionShape)shape.Clone();
      // Read from the clone so that later move and moveTo calls shift from the shape's own
      // position.
      pos_ = shape_.getPosition();
      updateShape();
    }

    /** Get the shape */
    public CollisionShape getShape() {
      return (CollisionShape)shape_.Clone();
    }

    /** Update the shape of the object */
    protected override void updateShape() {
      if (null == grid_) {
        return;
      } else {
        // move and moveTo only change pos_, so the shape is moved here before its cells are looked
        // up.
        shape_.moveTo(pos_);
        if (0 < cells_.Count) {
          int size = cells_.Count;
          for (int i = 0; i < size; ++i) {
            NavGridCell Cell = cells_[i];
            Cell.removeCellObject(this);
          }
        }
        cells_ = grid_.getCellsInShape(shape_);
        if(enabled_) {
          int size = cells_.Count;
          for (int i = 0; i < size; ++i) {
            NavGridCell Cell = cells_[i];
            Cell.attachCellObject(this);
          }
        }
      }
    }

    private CollisionShape shape_;
  }
}
