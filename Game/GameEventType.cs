using Util;

namespace Game
{
    /// <summary>
    /// Each type has its own bit in flag_, so listeners register for several types with one mask.
    /// </summary>
    public class GameEventType : CustomEnum<GameEventType>
    {
        public static readonly GameEventType GAME_START = new GameEventType("GameStart");
        public static readonly GameEventType TIME = new GameEventType("Time");
        public static readonly GameEventType GAME_END = new GameEventType("GameEnd");
        public static readonly GameEventType START_SPAWNING = new GameEventType("StartSpawning");

        /// <summary>
        /// Built last, so its val_ counts the types above.
        /// </summary>
        public static readonly GameEventType SIZE = new GameEventType(null);

        public readonly uint flag_;

        public GameEventType(string name) : base(name)
        {
            flag_ = 1u << val_;
        }

        public static GameEventType GetType(GameEvent evt)
        {
            return evt.type_;
        }
    }
}
