using Util;

namespace Nav {
    /// <summary>
    /// Teleport links can be created into the navigation grid so that paths that are created by the 
    /// grid consider these teleports valid. Once created it's possible to free the link using the
    /// method <see cref="free"/>.
    /// </summary>
    public class NavGridTeleportLink : IFreeable {

        private NavGridCell startCell_;
        private NavGridCell endCell_;
        private NavGrid gridRef_;

        /// <summary>
        /// Create a teleport link between firstCell and secondCell. The specified cells may be obstructed or not.
        /// </summary>
        /// <param name="grid">navigation grid to attach this link to.</param>
        /// <param name="firstCellPos">position of the first cell to connect.</param>
        /// <param name="secondCellPos">position of the second cell to connect.</param>
        public NavGridTeleportLink(NavGrid grid, UnityEngine.Vector2 firstCellPos, UnityEngine.Vector2 secondCellPos) {
            gridRef_ = grid;
            startCell_ = grid.getCell(firstCellPos);
            endCell_ = grid.getCell(secondCellPos);
            System.Diagnostics.Debug.Assert(startCell_ != endCell_, "Can't link cell with itself");
            // The checks run only in debug builds; in release a second link on a cell replaces the
            // first's pointer and leaves the other end's link set.
            System.Diagnostics.Debug.Assert(startCell_.teleportLink_ == null && endCell_.teleportLink_ == null, "Can't link cell that already has a link");
            startCell_.teleportLink_ = endCell_;
            endCell_.teleportLink_ = startCell_;
            startCell_.isTeleportLinkStart_ = true;
            endCell_.isTeleportLinkStart_ = false;
            // The grid is marked dirty so routes are rebuilt before the next move or path query.
            grid.dirty();
        }

        /// <summary>
        /// Position of the first cell linked.
        /// </summary>
        public UnityEngine.Vector2 getFirstPos() {
            return startCell_.getPosition();
        }

        /// <summary>
        /// Position of the second cell linked.
        /// </summary>
        public UnityEngine.Vector2 getSecondPos() {
            return endCell_.getPosition();
        }

        /// <summary>
        /// Clears both ends and marks the grid dirty so routes stop using the link.
        /// </summary>
        public void free() {
            startCell_.teleportLink_ = null;
            endCell_.teleportLink_ = null;
            startCell_.isTeleportLinkStart_ = false;
            endCell_.isTeleportLinkStart_ = false;
            gridRef_.dirty();
        }

    }

}
