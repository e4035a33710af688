/*
 * Empty class with no fields or methods.
 */
namespace Game
{
    public class CreaturePowerHeal
    {
    }
}
