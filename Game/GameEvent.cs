namespace Game
{
    /// <summary>
    /// An event broadcast by Game to the listeners of its type.
    /// </summary>
    public class GameEvent
    {
        internal readonly GameEventType type_;

        public GameEvent(GameEventType type)
        {
            type_ = type;
        }
    }

    public class EventGameStart : GameEvent
    {
        public EventGameStart() : base(GameEventType.GAME_START) {}
    }

    /// <summary>
    /// Carries the match clock, play time plus skipped time.
    /// </summary>
    public class EventTime : GameEvent
    {
        public readonly float time_;

        public EventTime(float time) : base(GameEventType.TIME)
        {
            time_ = time;
        }
    }

    public class EventGameEnd : GameEvent
    {
        public EventGameEnd() : base(GameEventType.GAME_END) {}
    }
}
