namespace Game
{
    /// <summary>
    /// A kind of creature; the player's stats remember the kinds seen by name.
    /// </summary>
    public class CreatureType
    {
        public readonly string name_;
        private CreatureSubType subType_;

        public CreatureType(string name, CreatureSubType subType)
        {
            name_ = name;
            subType_ = subType;
        }

        public CreatureSubType getSubType()
        {
            return subType_;
        }
    }
}
