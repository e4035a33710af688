/*
 * Packages one listener request: an action, trigger state, callback, input-group mask and an
 * adding flag, all set once by the internal constructor.
 */
namespace Input {
    public class InputActionListenerInfo<CallbackType> {
        internal InputAction action_;
        internal InputState triggerState_;
        internal CallbackType callback_;
        internal uint inputGroups_;
        internal bool adding_;

        /// <summary>
        /// Parameters arrive as action, state, groups, adding, callback, an order that differs from
        /// the field order, so callers must match this signature.
        /// </summary>
        internal InputActionListenerInfo(InputAction action, InputState triggerState,
                uint inputGroups, bool adding, CallbackType callback) {
            action_ = action;
            triggerState_ = triggerState;
            callback_ = callback;
            inputGroups_ = inputGroups;
            adding_ = adding;
        }
    }
}
