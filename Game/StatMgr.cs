/*
 * A per-frame update hook that takes the elapsed time and does nothing.
 */
namespace Game
{
    public class StatMgr
    {
        public void update(float elapsedTime)
        {
        }
    }
}
