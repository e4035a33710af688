namespace Gfx {
    /// <summary>
    /// Represents a group of graphics. These may be rendered using the GraphicsMgr onto the screen.
    /// </summary>
    public class GraphicGroup {
        private static int NextFlag = 0;
        /// <summary>
        /// Static initializers run in text order, so the groups get bits 1, 2, 4 … 128 from DEFAULT
        /// to RESEARCH.
        /// </summary>
        public readonly int flag_ = 1 << NextFlag++;

        private GraphicGroup() {
        }

        public static readonly GraphicGroup DEFAULT = new GraphicGroup();
        public static readonly GraphicGroup LOADING = new GraphicGroup();
        public static readonly GraphicGroup MAIN_MENU = new GraphicGroup();
        public static readonly GraphicGroup CONSOLE = new GraphicGroup();
        public static readonly GraphicGroup GAMEPLAY = new GraphicGroup();
        public static readonly GraphicGroup WORLD_MAP = new GraphicGroup();
        public static readonly GraphicGroup PAUSE = new GraphicGroup();
        public static readonly GraphicGroup RESEARCH = new GraphicGroup();

        /// <summary>
        /// Computed after the eight groups: NextFlag is 8 here, giving 255. NO_GROUP is created
        /// later, gets 256 and falls outside this mask.
        /// </summary>
        public static readonly int ALL_GROUPS = (1 << NextFlag) - 1;

        // Should be updated upon subscribing
        internal static readonly GraphicGroup NO_GROUP = new GraphicGroup();
    }
}
