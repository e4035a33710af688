/*
 * Holds the player's record on one map, keyed by map id and map type. It converts to and from a
 * JsonNode with the keys Id, Type, Score, Trophies, Shield, Won and Losses. Values are stored as
 * strings and parsed back, so toJson and the JsonNode constructor must use the same keys. The
 * setters overwrite values without checks.
 */
using Util;

namespace Game
{
    /// <summary>
    /// The player's record on one map, kept by PlayerStats.
    /// </summary>
    public class PlayerMapStats
    {
        internal readonly int mapId_;
        internal readonly MapType mapType_;
        private int score_;
        private int trophyCount_;
        private bool shieldTrophy_;
        private bool hasWon_;
        private int losses_;

        /// <summary>
        /// Starts a fresh record: score, trophies and losses are 0 and both flags are false.
        /// </summary>
        internal PlayerMapStats(int mapId, MapType mapType)
        {
            mapId_ = mapId;
            mapType_ = mapType;
        }

        /// <summary>
        /// No default is applied, so a malformed value makes int.Parse or bool.Parse throw.
        /// </summary>
        internal PlayerMapStats(JsonNode data)
        {
            mapId_ = int.Parse(data["Id"]);
            // Reads back the name_ that toJson writes under Type.
            mapType_ = MapType.Parse(data["Type"]);
            score_ = int.Parse(data["Score"]);
            trophyCount_ = int.Parse(data["Trophies"]);
            shieldTrophy_ = bool.Parse(data["Shield"]);
            hasWon_ = bool.Parse(data["Won"]);
            losses_ = int.Parse(data["Losses"]);
        }

        internal JsonNode toJson()
        {
            JsonNode data = Json.Create();
            data["Id"] = mapId_.ToString();
            data["Type"] = mapType_.name_;
            data["Score"] = score_.ToString();
            data["Trophies"] = trophyCount_.ToString();
            // bool.ToString writes True or False, which bool.Parse in the constructor accepts.
            data["Shield"] = shieldTrophy_.ToString();
            data["Won"] = hasWon_.ToString();
            data["Losses"] = losses_.ToString();
            return data;
        }

        public int getScore()
        {
            return score_;
        }

        public void setScore(int score)
        {
            score_ = score;
        }

        public int getTrophyCount()
        {
            return trophyCount_;
        }

        public void setTrophyCount(int trophyCount)
        {
            trophyCount_ = trophyCount;
        }

        public bool hasShieldTrophy()
        {
            return shieldTrophy_;
        }

        public void setShieldTrophy(bool shieldTrophy)
        {
            shieldTrophy_ = shieldTrophy;
        }

        public bool hasWon()
        {
            return hasWon_;
        }

        public void setHasWon(bool hasWon)
        {
            hasWon_ = hasWon;
        }

        /// <summary>
        /// Only counts up. Nothing in this class resets losses_ or returns it.
        /// </summary>
        public void addLoss()
        {
            ++losses_;
        }
    }
}
