using System.Collections.Generic;
using Limbo;

namespace Game
{
    /// <summary>
    /// The ground of a match: its starting minerals, the towers in use and the energy left on it.
    /// </summary>
    public class GameMap
    {
        private Game game_;
        private MapData mapData_;
        private List<TowerType> towerTypes_ = new List<TowerType>();
        /// <summary>
        /// Energy lying on the map, handed to the player by collectEnergy.
        /// </summary>
        private uint energy_;

        /// <summary>
        /// Play starts with the default tower of each group, indexed by the group's val_.
        /// </summary>
        public GameMap(Game game, MapData mapData, LimboMgr limboMgr, StatMgr statMgr)
        {
            game_ = game;
            mapData_ = mapData;
            for (int i = 0; i <= TowerTypeGroup.SPELL.val_; ++i)
            {
                towerTypes_.Add(TowerTypeGroup.Typecast(i).getDefaultType());
            }
        }

        public uint getStartingMinerals()
        {
            return mapData_.getStartingMinerals();
        }

        public void start()
        {
        }

        public void update(float elapsedTime)
        {
        }

        public void collectEnergy()
        {
            game_.addEnergy(energy_);
            energy_ = 0;
        }

        public List<TowerType> getTowerTypes()
        {
            return towerTypes_;
        }

        public void free()
        {
        }
    }
}
