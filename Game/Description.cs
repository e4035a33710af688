/*
 * Pairs a kind of result line, one of six DescriptionType values, with its text. Both are set once
 * in the constructor and read through public readonly fields.
 */
using Util;

namespace Game
{
    public sealed class DescriptionType : CustomEnum<DescriptionType>
    {
        public static readonly DescriptionType MINIONS_STOPPED = new DescriptionType("MINIONS_STOPPED");
        public static readonly DescriptionType LEADERS_STOPPED = new DescriptionType("LEADERS_STOPPED");
        public static readonly DescriptionType BOSSES_STOPPED = new DescriptionType("BOSSES_STOPPED");
        public static readonly DescriptionType TIME_MULTIPLIER = new DescriptionType("TIME_MULTIPLIER");
        public static readonly DescriptionType SHIELD_MULTIPLIER = new DescriptionType("SHIELD_MULTIPLIER");
        public static readonly DescriptionType SCORE = new DescriptionType("SCORE");

        /// <summary>
        /// Private, so the six static fields above are the only instances; each name repeats its
        /// field's name.
        /// </summary>
        private DescriptionType(string name)
            : base(name)
        {
        }
    }

    /// <summary>
    /// One line of a match's results: what it counts and its text.
    /// </summary>
    public class Description
    {
        public readonly DescriptionType type_;
        public readonly string text_;

        /// <summary>
        /// Neither argument is checked, so a null type or text is stored as given.
        /// </summary>
        public Description(DescriptionType type, string text)
        {
            type_ = type;
            text_ = text;
        }
    }
}
