/*
 * Keeps the player's energy and a list of per-map records in one static instance. That instance is
 * built when the class is initialised, by reading a JSON file in Unity's persistent data folder.
 * getMapStats finds or creates records in memory, and save rewrites the whole file from the
 * current state.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// The player's progress across runs: energy and a record per map.
    /// Instance reads what the last save() wrote to the persistent data folder.
    /// </summary>
    public class PlayerStats
    {
        private static readonly string FILE_NAME = "PlayerStats.txt";

        /// <summary>
        /// Initialised once with the class, so Load reads the file at most once per run.
        /// </summary>
        public static readonly PlayerStats Instance = Load();

        private uint energy_;
        private List<PlayerMapStats> mapStats_ = new List<PlayerMapStats>();

        private static string GetPath()
        {
            return Path.Combine(Application.persistentDataPath, FILE_NAME);
        }

        private static PlayerStats Load()
        {
            PlayerStats stats = new PlayerStats();
            string path = GetPath();
            // With no file yet, stats start at zero energy and no map records.
            if (File.Exists(path))
            {
                JsonNode data = Json.Parse(File.ReadAllText(path));
                stats.energy_ = uint.Parse(data["Energy"]);
                foreach (JsonNode mapData in data["Maps"].Children)
                {
                    stats.mapStats_.Add(new PlayerMapStats(mapData));
                }
            }
            return stats;
        }

        /// <summary>
        /// A map without a record gets a fresh one.
        /// </summary>
        public PlayerMapStats getMapStats(int mapId, MapType type)
        {
            // Matches on both id and type, so id 2 under Normal and id 2 under Survival keep two
            // separate records.
            PlayerMapStats stats = mapStats_.Find(s => s.mapId_ == mapId && s.mapType_ == type);
            if (stats == null)
            {
                stats = new PlayerMapStats(mapId, type);
                // The new record reaches the file only at the next save.
                mapStats_.Add(stats);
            }
            return stats;
        }

        public void addEnergy(uint qty)
        {
            energy_ += qty;
        }

        public void removeEnergy(uint qty)
        {
            energy_ -= qty;
        }

        public uint getEnergy()
        {
            return energy_;
        }

        public void save()
        {
            JsonNode data = Json.Create();
            data["Energy"] = energy_.ToString();
            // Records are written in list order, and Load adds them back in the same order.
            JsonNode maps = new JsonArray();
            foreach (PlayerMapStats stats in mapStats_)
            {
                maps.Add(stats.toJson());
            }
            data["Maps"] = maps;
            // Replaces the whole file with the current state.
            File.WriteAllText(GetPath(), data.ToString());
        }
    }
}
