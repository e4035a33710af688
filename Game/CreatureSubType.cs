/*
 * Custom enum of three creature ranks: Minion, Leader and Boss, each built once as a static field.
 */
using Util;

namespace Game
{
    public class CreatureSubType : CustomEnum<CreatureSubType>
    {
        public static readonly CreatureSubType MINION = new CreatureSubType("Minion");
        public static readonly CreatureSubType LEADER = new CreatureSubType("Leader");
        public static readonly CreatureSubType BOSS = new CreatureSubType("Boss");

        public CreatureSubType(string name) : base(name) {}
    }
}
