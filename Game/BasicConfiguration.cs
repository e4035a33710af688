/*
 * Declares thirteen configuration classes. Twelve of them each hold only a private static
 * GetLoadableParams that returns a new, empty Loadable list, unlike MapData's, which lists one
 * Loadable per field. FrostConfiguration has no members at all.
 */
using System.Collections.Generic;

using Loading;

namespace Game
{
    public class BasicConfiguration
    {
        /// <summary>
        /// Nothing in this class calls it. A fresh list is built on each call, so a caller may
        /// change the result without affecting any other caller.
        /// </summary>
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    /// <summary>
    /// Same empty parameter list as BasicConfiguration, as in each class below except
    /// FrostConfiguration.
    /// </summary>
    public class BlinkConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class PortalConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DecoyConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class BeamConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class AoEConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class DrainConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class BounceConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class MultiHitConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class SnipeConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class MineConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class CaltropConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    /// <summary>
    /// Has no GetLoadableParams, unlike the twelve classes above it.
    /// </summary>
    public class FrostConfiguration
    {
    }
}
