/*
 * Keeps the singleton's map list. The list starts empty and is replaced wholesale by SetMaps, the
 * setter handed to the Maps loadable. getMaps returns that same list, not a copy.
 */
using System.Collections.Generic;
using Loading;

namespace Game
{
    /// <summary>
    /// Data object holding every map, loaded from WorldMapJson.txt.
    /// </summary>
    public class WorldMap : LoadableDataObject
    {
        public static readonly WorldMap Instance = new WorldMap();

        private List<MapData> maps_ = new List<MapData>();

        private static List<Loadable> GetLoadables()
        {
            List<Loadable> loadables = new List<Loadable>();
            loadables.Add(LoadableList.CreateInstance<MapData, LoadableObject>("Maps", null, SetMaps));
            return loadables;
        }

        /// <summary>
        /// Static, so it ignores target and writes to Instance.
        /// </summary>
        private static void SetMaps(object target, List<MapData> maps)
        {
            Instance.maps_ = maps;
        }

        private WorldMap()
            : base()
        {
        }

        public List<MapData> getMaps()
        {
            return maps_;
        }
    }
}
