namespace Game
{
    /// <summary>
    /// A labelled value shown to the player.
    /// </summary>
    public class Description
    {
        public readonly DescriptionType type_;
        public readonly string text_;

        public Description(DescriptionType type, string text)
        {
            type_ = type;
            text_ = text;
        }
    }
}
