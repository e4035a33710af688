/*
 * Declares an empty HitHandler base and six subclasses. Four of them, DoT, StatEffect, Dmg and
 * Gfx, hold only a private static GetLoadableParams that returns a new, empty Loadable list.
 * HitHandlerDrain and HitHandlerFrost have no members.
 */
using System.Collections.Generic;

using Loading;

namespace Game
{
    /// <summary>
    /// What a combat projectile does to what it hits; loaded as one of its subclasses.
    /// </summary>
    public class HitHandler
    {
    }

    public class HitHandlerDoT : HitHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class HitHandlerStatEffect : HitHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class HitHandlerDmg : HitHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class HitHandlerGfx : HitHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    /// <summary>
    /// No parameter list here, unlike the four subclasses above.
    /// </summary>
    public class HitHandlerDrain : HitHandler
    {
    }

    public class HitHandlerFrost : HitHandler
    {
    }
}
