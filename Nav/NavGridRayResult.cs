using System.Collections.Generic;

namespace Nav {
    /// <summary>
    /// Result of some rays tracing on the nav grid. <see cref="NavGrid.rayTrace"/>.
    /// </summary>
    public class NavGridRayResult {

        /// <summary>
        /// Created only inside the assembly, by the ray trace.
        /// </summary>
        internal NavGridRayResult() { }

        /// <summary>
        /// List of cells (from the first one to the last one) where a check has been made going forward
        /// the ray direction.
        /// </summary>
        public readonly List<NavGridCell> cells_ = new List<NavGridCell>();

    }
}
