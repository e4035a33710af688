/*
 * Kinds of path point: NORMAL for route corners and reached goals, PORTAL_OPEN for each end of a
 * teleport link; SIZE carries a null name.
 */
using Util;

namespace Nav {
    public class NavPathPointType : CustomEnum<NavPathPointType> {
        private NavPathPointType(string name) : base(name) { }
        public static readonly NavPathPointType NORMAL = new NavPathPointType("NORMAL");
        public static readonly NavPathPointType PORTAL_OPEN = new NavPathPointType("PORTAL_OPEN");
        public static readonly NavPathPointType SIZE = new NavPathPointType(null);
    }

}
