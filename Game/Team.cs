/*
 * A sealed CustomEnum whose private constructor is never called, so no values exist.
 */
using Util;

namespace Game
{
    public sealed class Team : CustomEnum<Team>
    {
        private Team(string name)
            : base(name)
        {
        }
    }
}
