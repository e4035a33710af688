namespace Game
{
    /// <summary>
    /// Names an info view shown by UiMgr, for clearInfo.
    /// </summary>
    public class UiId
    {
    }
}
