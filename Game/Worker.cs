namespace Game
{
    /// <summary>
    /// GameLoop registers Graphic and SoundObj fields of this class to be set by name.
    /// </summary>
    public class Worker
    {
    }
}
