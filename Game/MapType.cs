/*
 * Custom enum of three map kinds: Normal, Survival and Test, each built once as a static field.
 */
using Util;

namespace Game
{
    public class MapType : CustomEnum<MapType>
    {
        public static readonly MapType NORMAL = new MapType("Normal");
        public static readonly MapType SURVIVAL = new MapType("Survival");
        public static readonly MapType TEST = new MapType("Test");

        public MapType(string name) : base(name) {}
    }
}
