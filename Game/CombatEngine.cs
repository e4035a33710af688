/*
 * The constructor ignores its Game argument, and start, update and free do nothing.
 */
namespace Game
{
    public class CombatEngine
    {
        public CombatEngine(Game game)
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
