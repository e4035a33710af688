namespace Game
{
    public class GameStatsWindow
    {
        /// <summary>
        /// Prepares the stats window background for a new map; no background is drawn yet.
        /// </summary>
        public static void PreProcessBg()
        {
        }
    }
}
