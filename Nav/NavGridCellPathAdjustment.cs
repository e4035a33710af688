using System.Collections.Generic;
using System.Diagnostics;
using Util;

namespace Nav {
    /// <summary>
    /// A path adjustment is something that can influence the path created in the
    /// navigation grid for a specific layer. The attached layers of the path adjustment
    /// object tell those paths to consider this adjustment.
    /// Cost and cost modifier are how much the navigation process weights the cost of moving
    /// (costs of moving from a cell to another one) in this cell.
    /// Once created it's possible to free the link using the
    /// method <see cref="free"/>.
    /// </summary>
    public abstract class NavGridCellPathAdjustment : IFreeable {


        // PROTECTED SUCLASSES FIELDS


        protected UnityEngine.Vector2 pos_;
        protected List<NavGridCell> cells_ = new List<NavGridCell>();
        protected NavGrid grid_;
        protected bool enabled_;


        // INTERNAL FIELDS


        internal float moveWeight_;
        internal float moveWeightModifier_;
        internal bool inclusive_;
        internal List<NavGridGoalObject> layers_;


        // CONSTRUCTOR


        internal NavGridCellPathAdjustment(NavGrid grid, UnityEngine.Vector2 pos,
                float weight, float weightModifier, bool inclusive, params NavGridGoalObject[] layers) {
            // Checked only in debug builds; setMoveWeight and setMoveWeightModifier do not check.
            Debug.Assert(weight >= 0 && weightModifier > 0,
                "weight and weightModifiers cannot be negative (and weightModifier can't be zero)");
            grid_ = grid;
            enabled_ = true;
            moveWeight_ = weight;
            moveWeightModifier_ = weightModifier;
            pos_ = pos;
            inclusive_ = inclusive;
            // Layers are copied, so later changes to the caller's array do not affect this object.
            layers_ = new List<NavGridGoalObject>(layers);
        }


        // PUBLIC METHODS


        /// <summary>
        /// Enable this path adjustment object.
        /// </summary>
        public void enable() {
            // Only a real state change reattaches the cells; calling twice does no work.
            if (!enabled_) {
                enabled_ = true;
                updateAdjustment();
            }
        }

        /// <summary>
        /// Disable this path adjustment object.
        /// </summary>
        public void disable() {
            if (enabled_) {
                enabled_ = false;
                updateAdjustment();
            }
        }


        /// <summary>
        /// Check if this path adjustment object is enabled.
        /// </summary>
        public bool isEnabled() {
            return enabled_;
        }


        /// <summary>
        /// List of cells influenced by this path adjustment object.
        /// </summary>
        public List<NavGridCell> getCells() {
            // Returns a copy so callers cannot change the tracked cells.
            return new List<NavGridCell>(cells_);
        }


        /// <summary>
        ///  Change the move weight.
        /// </summary>
        /// <param name="weight">new move weight.</param>
        protected void setMoveWeight(float weight) {
            moveWeight_ = weight;
        }


        /// <summary>
        ///  Change the move weight modifier.
        /// </summary>
        /// <param name="weightModifier">new move weight modifier.</param>
        protected void setMoveWeightModifier(float weightModifier) {
            moveWeightModifier_ = weightModifier;
        }


        /// <summary>
        /// Move relatively to the current position.
        /// </summary>
        /// <param name="dist">relative distance.</param>
        public void move(UnityEngine.Vector2 dist) {
            pos_ += dist;
            updateAdjustment();
        }


        /// <summary>
        /// Move to an absolute position.
        /// </summary>
        /// <param name="pos">new absolute position.</param>
        public void moveTo(UnityEngine.Vector2 pos) {
            pos_ = pos;
            updateAdjustment();
        }


        /// <summary>
        /// Current position.
        /// </summary>
        public UnityEngine.Vector2 getPosition() {
            return pos_;
        }


        /// <summary>
        /// Average of the position of the affected cells. If there are no affected cells, the real
        /// position is returned.
        /// </summary>
        public UnityEngine.Vector2 getAvgPosition() {
            // With no cells the set position is returned instead, avoiding a division by zero.
            int length = cells_.Count;
            if (length > 0) {
                UnityEngine.Vector2 pos = new UnityEngine.Vector2();
                for (int i = 0; i < length; ++i) {
                    pos += cells_[i].getPosition();
                }
                pos /= length;
                return pos;
            }
            return pos_;
        }


        /// <summary>
        /// Collision shapes of the cells influenced by this path adjustment object.
        /// </summary>
        public List<Collision.CollisionShape> getCollisionShapes() {
            List<Collision.CollisionShape> shapes = new List<Collision.CollisionShape>();
            for (int i = 0, length = cells_.Count; i < length; ++i) {
                Collision.CollisionShape shape = cells_[i].getCollisionShape();
                shapes.Add(shape);
            }
            return shapes;
        }

        protected abstract void updateAdjustment();

        /// <summary>
        /// Detaches from every cell and empties the list, so a later updateAdjustment detaches
        /// nothing.
        /// </summary>
        public virtual void free() {
            for (int i = 0, length = cells_.Count; i < length; ++i) {
                NavGridCell cell = cells_[i];
                cell.removePathAdjustmentObject(this);
            }
            cells_.Clear();
        }


    }

    public class NavGridCellPathAdjustmentArea : NavGridCellPathAdjustment {

        internal NavGridCellObjectAreaType area_;

        /// <summary>
        /// Create a path adjustment area.
        /// </summary>
        /// <param name="pos">center of the area of this adjustment.</param>
        /// <param name="area">area to assume for this adjustment.</param>
        /// <param name="weight">move weight of the affected tiles to start with.</param>
        /// <param name="weightModifier">value to multiply the distance between cells when
        ///                              there this adjustment intersects. </param>
        /// <param name="layers">Layers to modify.</param>
        public NavGridCellPathAdjustmentArea(NavGrid grid, UnityEngine.Vector2 pos,
                NavGridCellObjectAreaType area, float weight, float weightModifier,
                bool inclusive, params NavGridGoalObject[] layers)
                    : base(grid, pos, weight, weightModifier, inclusive, layers) {
            area_ = area;
            updateAdjustment();
        }

        protected override void updateAdjustment() {
            // The base constructor sets grid_, so this only guards a null grid passed in.
            if (grid_ == null) { return; }
            int length;
            int i = 0;
            // Every old cell is detached before the new set is read, so no cell keeps a stale link
            // after a move.
            if (cells_.Count > 0) {
                length = cells_.Count;
                for (; i < length; ++i) {
                    NavGridCell cell = cells_[i];
                    cell.removePathAdjustmentObject(this);
                }
                cells_.Clear();
            }
            grid_.getCellsInArea(pos_, area_, ref cells_);
            // A disabled adjustment still tracks its cells but attaches to none, so enable only
            // has to attach.
            if (enabled_) {
                length = cells_.Count;
                for (i = 0; i < length; ++i) {
                    NavGridCell cell = cells_[i];
                    cell.attachPathAdjustmentObject(this);
                }
            }
        }
    }

    public class NavGridCellPathAdjustmentShape : NavGridCellPathAdjustment {

        internal Collision.CollisionShape shape_;

        /// <summary>
        /// Create a path adjustment shape.
        /// </summary>
        /// <param name="shape">shape to assume for this adjustment, its position is the center.</param>
        /// <param name="weight">move weight of the affected tiles to start with.</param>
        /// <param name="weightModifier">value to multiply the distance between cells when
        ///                              there this adjustment intersects. </param>
        /// <param name="layers">Layers to modify.</param>
        public NavGridCellPathAdjustmentShape(NavGrid grid, Collision.CollisionShape shape,
                float weight, float weightModifier, bool inclusive, params NavGridGoalObject[] layers)
                    : base(grid, shape.getPosition(), weight, weightModifier, inclusive, layers) {
            // A clone, so later changes to the caller's shape do not move this adjustment.
            shape_ = shape.Clone() as Collision.CollisionShape;
            updateAdjustment();
        }

        protected override void updateAdjustment() {
            if (grid_ == null) { return; }
            // The shape follows pos_ before the cells under it are read.
            shape_.moveTo(pos_);
            int length;
            int i = 0;
            if (cells_.Count > 0) {
                length = cells_.Count;
                for (; i < length; ++i) {
                    NavGridCell cell = cells_[i];
                    cell.removePathAdjustmentObject(this);
                }
                cells_.Clear();
            }
            // Replaces the list with the one returned by the grid.
            cells_ = grid_.getCellsInShape(shape_);
            if (enabled_) {
                length = cells_.Count;
                for (i = 0; i < length; ++i) {
                    NavGridCell cell = cells_[i];
                    cell.attachPathAdjustmentObject(this);
                }
            }
        }
    }

}
