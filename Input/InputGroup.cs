/*
 * Gives each input group its own single bit, handed out in declaration order, and builds a mask
 * covering every group declared before ALL_GROUPS.
 */
namespace Input {
    public class InputGroup {
        /// <summary>
        /// Static initializers run top to bottom, so NextFlag is 0 first, DEFAULT takes 1U &lt;&lt;
        /// 0 = 1 and RESEARCH takes 1U &lt;&lt; 7 = 128.
        /// </summary>
        public readonly uint flag_ = 1U << (int) NextFlag++;

        private static uint NextFlag = 0;

        public static readonly InputGroup DEFAULT = new InputGroup();
        public static readonly InputGroup LOADING = new InputGroup();
        public static readonly InputGroup MAIN_MENU = new InputGroup();
        public static readonly InputGroup CONSOLE = new InputGroup();
        public static readonly InputGroup GAMEPLAY = new InputGroup();
        public static readonly InputGroup WORLD_MAP = new InputGroup();
        public static readonly InputGroup PAUSE = new InputGroup();
        public static readonly InputGroup RESEARCH = new InputGroup();

        /// <summary>
        /// Eight groups precede this line, so NextFlag is 8 and the mask is (1 &lt;&lt; 8) - 1 =
        /// 255; NO_GROUP, built afterwards, gets bit 8 (256) and lies outside it, and a new group
        /// must be declared above this line to be included.
        /// </summary>
        public static readonly uint ALL_GROUPS = (uint)((1 << (int) NextFlag) - 1);

        internal static readonly InputGroup NO_GROUP = new InputGroup();
    }
}
