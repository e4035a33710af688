/*
 * Declares an empty DeathHandler base and ten subclasses. Each subclass holds only a private
 * static GetLoadableParams that returns a new, empty Loadable list. None of them has fields or
 * overrides anything, so loading one fills nothing. The subclasses differ only by their type.
 */
using System.Collections.Generic;

using Loading;

namespace Game
{
    /// <summary>
    /// What a combat projectile does when it dies; loaded as one of its subclasses.
    /// </summary>
    public class DeathHandler
    {
    }

    /// <summary>
    /// Like each subclass below, this one adds no state beyond its parameter list.
    /// </summary>
    public class DeathHandlerGfx : DeathHandler
    {
        /// <summary>
        /// Built anew on each call, so no two callers share the returned list.
        /// </summary>
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerDmg : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerRagdollForcePush : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerStatEffect : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerAoEDmg : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerKnockback : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerTeleport : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerProjectile : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerDestroy : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DeathHandlerStatAlterer : DeathHandler
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }
}
