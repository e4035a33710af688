namespace Game
{
    /// <summary>
    /// GameLoop registers a Graphic field of this class to be set by name.
    /// </summary>
    public class Trophy
    {
    }
}
