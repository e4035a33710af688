/*
 * Declares the handler kinds as subclasses of an empty StatEffectHandler base. The Projectile, Gfx
 * and StatAlterer kinds each have a private static GetLoadableParams that returns a fresh empty
 * Loadable list. The Contaminate and Explosion kinds declare no members.
 */
using System.Collections.Generic;

using Loading;

namespace Game
{
    /// <summary>
    /// What a stat effect does while it lasts; loaded as one of its subclasses.
    /// </summary>
    public class StatEffectHandler
    {
    }

    public class StatEffectHandlerProjectile : StatEffectHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class StatEffectHandlerGfx : StatEffectHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class StatEffectHandlerStatAlterer : StatEffectHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class StatEffectHandlerContaminate : StatEffectHandler
    {
    }

    public class StatEffectHandlerExplosion : StatEffectHandler
    {
    }
}
