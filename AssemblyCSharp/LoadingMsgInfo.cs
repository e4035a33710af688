/*
 * Holds one loading-screen message: its text, its message type and a delay range, with four preset
 * ranges ordered from shortest to longest.
 */
using System;
using Game;
using Math;

namespace AssemblyCSharp
{
    public class LoadingMsgInfo
    {
        public static readonly Range TINY_DELAY = new Range(0.3f, 0.45f);
        public static readonly Range SMALL_DELAY = new Range(0.65f, 0.9f);
        public static readonly Range DEFAULT_DELAY = new Range(0.9f, 1.25f);
        public static readonly Range LARGE_DELAY = new Range(1.25f, 1.75f);

        internal string text_;
        internal MsgType type_;
        internal Range delay_;

        /// <summary>
        /// Falls back to DEFAULT_DELAY when no range is given.
        /// </summary>
        public LoadingMsgInfo(MsgType type, string text)
            : this(type, text, DEFAULT_DELAY)
        {
        }

        public LoadingMsgInfo(MsgType type, string text, Range delay)
        {
            text_ = text;
            type_ = type;
            delay_ = delay;
        }
    }
}
