using System;
using System.Collections.Generic;
using Util;

namespace Game
{
    /// <summary>
    /// Started by the START_SPAWNING event; finishes once no creature is left on the map.
    /// </summary>
    public class SpawningMgr : ActionDrivenObject
    {
        /// <summary>
        /// Creatures spawned and still on the map.
        /// </summary>
        private List<CreatureType> creatures_ = new List<CreatureType>();

        public SpawningMgr(GameMap map, CombatEngine combatEngine, Action<float> onSkippedTime)
        {
        }

        public void update(float elapsedTime)
        {
            if (getState() == ActionState.STARTED && creatures_.Count == 0)
            {
                finish();
            }
        }

        /// <summary>
        /// Does nothing once no creature is left.
        /// </summary>
        public void killACreature()
        {
            if (creatures_.Count > 0)
            {
                creatures_.RemoveAt(creatures_.Count - 1);
            }
        }

        public void updateSeenCreatures()
        {
        }
    }
}
