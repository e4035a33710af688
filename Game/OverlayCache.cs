namespace Game
{
    public class OverlayCache
    {
        /// <summary>
        /// Drops the overlays cached for the previous map; none are cached yet.
        /// </summary>
        public static void ResetCache()
        {
        }
    }
}
