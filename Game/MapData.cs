/*
 * Holds one map's settings: an id, a map type, starting minerals and three trophy scores. The
 * private constructor leaves every field at its default. GetLoadableParams pairs each field's
 * label and default with a callback that sets that field by its name. The getters only read the
 * fields back.
 */
using System.Collections.Generic;
using Loading;

namespace Game
{
    /// <summary>
    /// One map of the world map, loaded as an element of WorldMap's list.
    /// </summary>
    public class MapData
    {
        private int id_;
        private MapType mapType_;
        private uint startingMinerals_;
        private int firstTrophyScore_;
        private int secondTrophyScore_;
        private int thirdTrophyScore_;

        /// <summary>
        /// Each callback names its private field as a string, so the string must match the field's
        /// name.
        /// </summary>
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();
            loadables.Add(LoadableInt.CreateInstance("Id", 0, LoadableUtil.SetVarByNameCallback<MapData, int>("id_")));
            // Map Type defaults to MapType.NORMAL; every other entry defaults to 0.
            loadables.Add(LoadableCustomEnum.CreateInstance<MapType>("Map Type", MapType.NORMAL, LoadableUtil.SetVarByNameCallback<MapData, MapType>("mapType_")));
            loadables.Add(LoadableUint.CreateInstance("Starting Minerals", 0, LoadableUtil.SetVarByNameCallback<MapData, uint>("startingMinerals_")));
            loadables.Add(LoadableInt.CreateInstance("First Trophy Score", 0, LoadableUtil.SetVarByNameCallback<MapData, int>("firstTrophyScore_")));
            loadables.Add(LoadableInt.CreateInstance("Second Trophy Score", 0, LoadableUtil.SetVarByNameCallback<MapData, int>("secondTrophyScore_")));
            loadables.Add(LoadableInt.CreateInstance("Third Trophy Score", 0, LoadableUtil.SetVarByNameCallback<MapData, int>("thirdTrophyScore_")));
            return loadables;
        }

        /// <summary>
        /// Private, so no code outside MapData can construct one.
        /// </summary>
        private MapData()
        {
        }

        public int getId()
        {
            return id_;
        }

        public MapType getMapType()
        {
            return mapType_;
        }

        public uint getStartingMinerals()
        {
            return startingMinerals_;
        }

        public int getFirstTrophyScore()
        {
            return firstTrophyScore_;
        }

        public int getSecondTrophyScore()
        {
            return secondTrophyScore_;
        }

        public int getThirdTrophyScore()
        {
            return thirdTrophyScore_;
        }
    }
}
