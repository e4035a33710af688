namespace Game
{
    /// <summary>
    /// The player's place on the world map.
    /// </summary>
    public class WorldMapState
    {
        public static readonly WorldMapState Instance = new WorldMapState();

        private WorldMapState()
        {
        }

        /// <summary>
        /// A map is followed by the map of the same type whose id is one higher, if the world map
        /// has it.
        /// </summary>
        public bool hasNextMap(MapData map)
        {
            return WorldMap.Instance.getMaps().Exists(m => m.getMapType() == map.getMapType() && m.getId() == map.getId() + 1);
        }
    }
}
