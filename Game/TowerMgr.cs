/*
 * A constructor, start, per-frame update and free, all with empty bodies; nothing is stored.
 */
namespace Game
{
    public class TowerMgr
    {
        public TowerMgr(Game game, GameMap map)
        {
        }

        public void start()
        {
        }

        public void update(float elapsedTime)
        {
        }

        public void free()
        {
        }
    }
}
