/*
 * Declares an empty Behavior base and four subclasses. Each subclass has a private static
 * GetLoadableParams that returns a new, empty Loadable list, so none of them describes a field for
 * loading.
 */
using System.Collections.Generic;

using Loading;

namespace Game
{
    /// <summary>
    /// How a combat projectile travels; loaded as one of its subclasses.
    /// </summary>
    public class Behavior
    {
    }

    /// <summary>
    /// This subclass adds only the parameter list and holds no state; the three below are the same.
    /// </summary>
    public class BehaviorTrack : Behavior
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class BehaviorBeam : Behavior
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class BehaviorInstant : Behavior
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class BehaviorPersistent : Behavior
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }
}
