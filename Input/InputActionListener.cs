/*
 * Holds one listener for an input action: the state that triggers it, the callback to run, and the
 * bitmask of input groups it belongs to.
 */
namespace Input {
    public class InputActionListener<CallbackType> {
        internal InputState state_;
        internal CallbackType callback_;
        internal uint groups_;

        internal InputActionListener(
                InputState triggerState,
                CallbackType callback,
                uint inputGroups) {
            state_ = triggerState;
            callback_ = callback;
            groups_ = inputGroups;
        }

        // Only for pooling
        public InputActionListener() {
        }
    }
}
