/*
 * Holds only a display name, which is fixed at construction and publicly readable.
 */
namespace Game
{
    public class TowerType
    {
        public readonly string displayName_;

        public TowerType(string displayName)
        {
            displayName_ = displayName;
        }
    }
}
