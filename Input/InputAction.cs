/*
 * Defines the input actions the program refers to as static readonly instances of a custom enum
 * type, one field per action. The movement, start, tower, worker, sell, upgrade and save-map
 * entries each pass a name equal to their field name. The keys grouped under Special and the final
 * SIZE entry pass null instead.
 */
namespace Input {
    public class InputAction : Util.CustomEnum<InputAction> {
        /// <summary>
        /// The constructor is public and only forwards the name to the base, so any code can create
        /// further instances beyond the fields declared here.
        /// </summary>
        public InputAction(string name) : base(name) {
        }
        public static readonly InputAction MOVE_LEFT = new InputAction("MOVE_LEFT");
        public static readonly InputAction MOVE_RIGHT = new InputAction("MOVE_RIGHT");
        public static readonly InputAction MOVE_UP = new InputAction("MOVE_UP");
        public static readonly InputAction MOVE_DOWN = new InputAction("MOVE_DOWN");
        public static readonly InputAction START = new InputAction("START");

        /// <summary>
        /// Tower slots are declared 1 through 9 with 0 last, not in numeric order.
        /// </summary>
        public static readonly InputAction TOWER_1 = new InputAction("TOWER_1");
        public static readonly InputAction TOWER_2 = new InputAction("TOWER_2");
        public static readonly InputAction TOWER_3 = new InputAction("TOWER_3");
        public static readonly InputAction TOWER_4 = new InputAction("TOWER_4");
        public static readonly InputAction TOWER_5 = new InputAction("TOWER_5");
        public static readonly InputAction TOWER_6 = new InputAction("TOWER_6");
        public static readonly InputAction TOWER_7 = new InputAction("TOWER_7");
        public static readonly InputAction TOWER_8 = new InputAction("TOWER_8");
        public static readonly InputAction TOWER_9 = new InputAction("TOWER_9");
        public static readonly InputAction TOWER_0 = new InputAction("TOWER_0");
        public static readonly InputAction WORKER = new InputAction("WORKER");
        public static readonly InputAction SELL_TOWER = new InputAction("SELL_TOWER");
        public static readonly InputAction UPGRADE_TOWER = new InputAction("UPGRADE_TOWER");

        /// <summary>
        /// SAVE_MAP is the last entry built with a name; every entry below it is constructed with
        /// null.
        /// </summary>
        public static readonly InputAction SAVE_MAP = new InputAction("SAVE_MAP");

        // Special
        public static readonly InputAction LEFT_MOUSE = new InputAction(null);
        public static readonly InputAction RIGHT_MOUSE = new InputAction(null);
        public static readonly InputAction TILDE = new InputAction(null);
        public static readonly InputAction TAB = new InputAction(null);
        public static readonly InputAction CTRL = new InputAction(null);
        public static readonly InputAction SHIFT = new InputAction(null);
        public static readonly InputAction SPACE = new InputAction(null);
        public static readonly InputAction BACK = new InputAction(null);
        public static readonly InputAction BACKSPACE = new InputAction(null);
        public static readonly InputAction DELETE = new InputAction(null);
        public static readonly InputAction ENTER = new InputAction(null);
        public static readonly InputAction ESCAPE = new InputAction(null);

        /// <summary>
        /// SIZE is declared after every other entry, and static initializers run in textual order,
        /// so it is the last instance this class constructs.
        /// </summary>
        public static readonly InputAction SIZE = new InputAction(null);
    }
}
