/*
 * Fixed lookup tables that rotate the eight neighbour directions by multiples of 45 degrees. Each
 * instance maps a CellDirection, through its val_, to the direction it becomes when moved forward
 * in the cycle UP, UP_RIGHT, RIGHT, DOWN_RIGHT, DOWN, DOWN_LEFT, LEFT, UP_LEFT by angle_ / 45
 * places. MAIN always maps to itself. The constructor is private, so the seven static instances
 * are the only ones.
 */
using System.Collections.Generic;
using Util;

namespace Nav {
    public class NavGridRotationAngle {

        internal float angle_;

        /// <summary>
        /// Built by Util.ListUtil.Create from SIZE.val_ and MAIN, then indexed by each direction's
        /// val_.
        /// </summary>
        internal readonly List<CellDirection> rotations_ = Util.ListUtil.Create<CellDirection>(CellDirection.SIZE.val_, CellDirection.MAIN);

        /// <summary>
        /// Each parameter is the image of the direction it is named after.
        /// </summary>
        private NavGridRotationAngle(float angle,
            CellDirection up, CellDirection upRight, CellDirection right, CellDirection downRight,
            CellDirection down, CellDirection downLeft, CellDirection left, CellDirection upLeft) {

            angle_ = angle;

            rotations_[CellDirection.MAIN.val_] = CellDirection.MAIN;

            rotations_[CellDirection.UP.val_] = up;
            rotations_[CellDirection.UP_RIGHT.val_] = upRight;
            rotations_[CellDirection.RIGHT.val_] = right;
            rotations_[CellDirection.DOWN_RIGHT.val_] = downRight;
            rotations_[CellDirection.DOWN.val_] = down;
            rotations_[CellDirection.DOWN_LEFT.val_] = downLeft;
            rotations_[CellDirection.LEFT.val_] = left;
            rotations_[CellDirection.UP_LEFT.val_] = upLeft;

        }

        /// <summary>
        /// R_45 shifts by one place: UP goes to UP_RIGHT, and UP_LEFT wraps back to UP.
        /// </summary>
        internal static readonly NavGridRotationAngle R_45 = new NavGridRotationAngle(45f,
            CellDirection.UP_RIGHT, CellDirection.RIGHT, CellDirection.DOWN_RIGHT,
            CellDirection.DOWN, CellDirection.DOWN_LEFT, CellDirection.LEFT,
            CellDirection.UP_LEFT, CellDirection.UP);

        internal static readonly NavGridRotationAngle R_90 = new NavGridRotationAngle(90f,
            CellDirection.RIGHT, CellDirection.DOWN_RIGHT, CellDirection.DOWN,
            CellDirection.DOWN_LEFT, CellDirection.LEFT, CellDirection.UP_LEFT,
            CellDirection.UP, CellDirection.UP_RIGHT);

        /// <summary>
        /// R_135 shifts by three places, e.g. LEFT wraps past UP_LEFT and UP to UP_RIGHT.
        /// </summary>
        internal static readonly NavGridRotationAngle R_135 = new NavGridRotationAngle(135f,
            CellDirection.DOWN_RIGHT, CellDirection.DOWN, CellDirection.DOWN_LEFT, CellDirection.LEFT,
            CellDirection.UP_LEFT, CellDirection.UP, CellDirection.UP_RIGHT, CellDirection.RIGHT);

        internal static readonly NavGridRotationAngle R_180 = new NavGridRotationAngle(180f,
            CellDirection.DOWN, CellDirection.DOWN_LEFT, CellDirection.LEFT, CellDirection.UP_LEFT,
            CellDirection.UP, CellDirection.UP_RIGHT, CellDirection.RIGHT, CellDirection.DOWN_RIGHT);

        internal static readonly NavGridRotationAngle R_225 = new NavGridRotationAngle(225f,
            CellDirection.DOWN_LEFT, CellDirection.LEFT, CellDirection.UP_LEFT, CellDirection.UP,
            CellDirection.UP_RIGHT, CellDirection.RIGHT, CellDirection.DOWN_RIGHT, CellDirection.DOWN);

        internal static readonly NavGridRotationAngle R_270 = new NavGridRotationAngle(270f,
            CellDirection.LEFT, CellDirection.UP_LEFT, CellDirection.UP, CellDirection.UP_RIGHT,
            CellDirection.RIGHT, CellDirection.DOWN_RIGHT, CellDirection.DOWN, CellDirection.DOWN_LEFT);

        /// <summary>
        /// No table exists for 0 degrees; R_315 is a single step backwards, e.g. UP goes to
        /// UP_LEFT.
        /// </summary>
        internal static readonly NavGridRotationAngle R_315 = new NavGridRotationAngle(315f,
            CellDirection.UP_LEFT, CellDirection.UP, CellDirection.UP_RIGHT, CellDirection.RIGHT,
            CellDirection.DOWN_RIGHT, CellDirection.DOWN, CellDirection.DOWN_LEFT, CellDirection.LEFT);

    }
}
