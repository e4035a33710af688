/*
 * Lists the four input states UP, RELEASED, PRESSED and DOWN as instances of the custom enum base,
 * each named after its field.
 */
namespace Input {
    public class InputState : Util.CustomEnum<InputState> {
        public InputState(string name) : base(name) {
        }

        public static readonly InputState UP = new InputState("UP");
        public static readonly InputState RELEASED = new InputState("RELEASED");
        public static readonly InputState PRESSED = new InputState("PRESSED");
        public static readonly InputState DOWN = new InputState("DOWN");
    }
}
