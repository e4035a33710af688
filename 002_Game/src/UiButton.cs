namespace Game
{
    public class UiButton
    {
        /// <summary>
        /// Called once, while the managers initialize.
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
