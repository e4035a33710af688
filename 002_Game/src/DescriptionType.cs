using Util;

namespace Game
{
    public class DescriptionType : CustomEnum<DescriptionType>
    {
        public static readonly DescriptionType MINIONS_STOPPED = new DescriptionType("Minions Stopped");
        public static readonly DescriptionType LEADERS_STOPPED = new DescriptionType("Leaders Stopped");
        public static readonly DescriptionType BOSSES_STOPPED = new DescriptionType("Bosses Stopped");
        public static readonly DescriptionType TIME_MULTIPLIER = new DescriptionType("Time Multiplier");
        public static readonly DescriptionType SHIELD_MULTIPLIER = new DescriptionType("Shield Multiplier");
        public static readonly DescriptionType SCORE = new DescriptionType("Score");

        public DescriptionType(string name) : base(name) {}
    }
}
