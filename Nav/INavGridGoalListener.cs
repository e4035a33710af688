using Collision;

namespace Nav {
    /// <summary>
    /// Listener used by <see cref="NavGrid"/> to send notifications when goals are added or removed.
    /// </summary>
    public interface INavGridGoalListener {

        /// <summary>
        /// Both calls pass the index of the goal layer that changed.
        /// </summary>
        void onGoalRemoved(int goalLayer);
        void onGoalAdded(int goalLayer);

    }
}
