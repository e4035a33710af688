/*
 * Declares stat-related classes with no data. Five classes have a private static GetLoadableParams
 * that returns a fresh empty Loadable list. Two sealed CustomEnum types have private constructors
 * and declare no values, so nothing outside their own class can create an instance.
 */
using System.Collections.Generic;

using Collision;
using Loading;
using Util;

namespace Game
{
    /// <summary>
    /// Passes itself as the type argument of its CollidableObject base.
    /// </summary>
    public class StatAlterer : CollidableObject<StatAlterer>
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class StatModConfiguration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class StatModifier
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class StatAlteration
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public class StatEffect
    {
        private static List<Loadable> GetLoadableParams()
        {
            return new List<Loadable>();
        }
    }

    public sealed class StatType : CustomEnum<StatType>
    {
        private StatType(string name)
            : base(name)
        {
        }
    }

    public sealed class StatEffectType : CustomEnum<StatEffectType>
    {
        private StatEffectType(string name)
            : base(name)
        {
        }
    }
}
