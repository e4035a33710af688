/*
 * Six fixed groups, each a CustomEnum value built from its name. Each group creates its own
 * default TowerType at construction, so getDefaultType returns the same object on every call.
 */
using Util;

namespace Game
{
    /// <summary>
    /// The tower slots of a match; each group has a default tower.
    /// </summary>
    public class TowerTypeGroup : CustomEnum<TowerTypeGroup>
    {
        public static readonly TowerTypeGroup UTILITY = new TowerTypeGroup("Utility");
        public static readonly TowerTypeGroup SLOWING = new TowerTypeGroup("Slowing");
        public static readonly TowerTypeGroup STATUS = new TowerTypeGroup("Status");
        public static readonly TowerTypeGroup RAPID = new TowerTypeGroup("Rapid");
        public static readonly TowerTypeGroup HEAVY = new TowerTypeGroup("Heavy");
        public static readonly TowerTypeGroup SPELL = new TowerTypeGroup("Spell");

        private readonly TowerType defaultType_;

        public TowerTypeGroup(string name) : base(name)
        {
            // For UTILITY, the default type's displayName_ is "Utility", the group's own name.
            defaultType_ = new TowerType(name);
        }

        public TowerType getDefaultType()
        {
            return defaultType_;
        }
    }
}
