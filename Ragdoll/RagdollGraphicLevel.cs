namespace Ragdoll {

    using Util;

    public class RagdollGraphicLevel : CustomEnum<RagdollGraphicLevel> {
        /// <summary> The total number of particles per objects will be multiplied by this. </summary>
        internal float multiplier_;

        /// <summary> If total existing particles reaches this point, the particle density will be reduced. </summary>
        internal int softLimit_;

        /// <summary> If total existing particles reaches this point, the balance metrics will be overridden,
        /// regardless of quality settings. </summary>
        internal int hardLimit_;

        /// <summary> The particle density is reduced linearly depending on the particle count,
        /// however since we have a soft limit it is possible to only begin reduce the particle
        /// density linearly after a certain point, making the total density for the number
        /// of particles that are lower than the soft limit remain at the output of this function. </summary>
        public RagdollGraphicLevel(string name, float multiplier, int softLimit, int hardLimit) : base(name) {
            // Fields are only set when name is not null, and otherwise keep their zero defaults.
            if (name != null) {
                multiplier_ = multiplier;
                softLimit_ = softLimit;
                hardLimit_ = hardLimit;
            }
        }

        /// <summary>
        /// NONE uses a multiplier of 0, so particle objects get no particles and an infinite
        /// emission interval.
        /// </summary>
        public static readonly RagdollGraphicLevel NONE = new RagdollGraphicLevel("None", 0f, 0, 100);
        public static readonly RagdollGraphicLevel LOW = new RagdollGraphicLevel("Low", 0.5f, 250, 500);
        public static readonly RagdollGraphicLevel MID = new RagdollGraphicLevel("Mid", 1f, 1000, 1500);
        public static readonly RagdollGraphicLevel HIGH = new RagdollGraphicLevel("High", 3f, 3000, 4500);
    }
}
