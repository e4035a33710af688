/*
 * Defines three named load modes as shared instances of a string-named custom enum, which callers
 * compare by reference.
 */
using Util;


namespace Loading
{
    public class LoadBehavior : CustomEnum<LoadBehavior>
    {
        public static readonly LoadBehavior LOAD_IN_EDITOR = new LoadBehavior("LoadInEditor");
        public static readonly LoadBehavior NORMAL = new LoadBehavior("Normal");
        /// <summary>
        /// With background loading allowed, types returning this mode are queued and loaded later
        /// in timed steps instead of during init.
        /// </summary>
        public static readonly LoadBehavior LOAD_IN_BACKGROUND = new LoadBehavior("LoadInBackground");
        
        public LoadBehavior(string name)
            : base(name)
        { }
    }
}
