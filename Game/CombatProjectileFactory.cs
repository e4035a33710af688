/*
 * Holds only a private static GetLoadableParams that returns a new, empty Loadable list.
 */
using System.Collections.Generic;

using Loading;

namespace Game
{
    public class CombatProjectileFactory
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }
}
