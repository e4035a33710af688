/*
 * A singleton that loads the shared UI sounds and the mineral icon, and owns the current Game.
 * startNewGame remembers the map and the pause callback so that restartGame can rebuild the same
 * session. Both methods free any existing game, then construct, init and start a new one, in that
 * order. endGame frees and drops the game. Apart from isStarted and getGame, every accessor and
 * both update methods dereference the current game, so they require that one exists.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Collision;
using Util;
using Sound;
using Loading;
using Gfx;
using Limbo;

namespace Game
{
    public class GameMgr : LoadableDataObject
    {
        /// <summary>
        /// The private constructor makes this the only instance.
        /// </summary>
        public static readonly GameMgr Instance = new GameMgr();

        /// <summary>
        /// These statics are filled through the loadables below and are read through the static
        /// getters, so the getters need loading to have run first.
        /// </summary>
        private static Graphic MineralIcon;

        private static SoundObj ButtonClickSnd;
        private static SoundObj ErrorSnd;
        private static SoundObj SkipSnd;
        private static SoundObj NotificationSnd;
        private static SoundObj VictorySnd;
        private static SoundObj DefeatSnd;
        private static SoundObj Star1Snd;
        private static SoundObj Star2Snd;
        private static SoundObj Star3Snd;
        private static SoundObj Star4Snd;
        private static SoundObj ScoreSnd;

        private Game game_;

        private MapData currMap_;
        private Action currPause_;

        /// <summary>
        /// Each entry pairs an asset name with a callback named after one of the static fields
        /// above. The icon asset is named "MoneyIcon", while the field is MineralIcon.
        /// </summary>
        private static List<Loadable> GetLoadables()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableObject.CreateInstance<Graphic>("MoneyIcon", LoadableUtil.SetVarByNameCallback<GameMgr, Graphic>("MineralIcon")));

            loadables.Add(LoadableSoundObj.CreateInstance("ButtonClickSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ButtonClickSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("ErrorSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ErrorSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("SkipSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("SkipSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("NotificationSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("NotificationSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("VictorySnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("VictorySnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("DefeatSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("DefeatSnd")));
            loadables.Add(LoadableSoundObj.CreateInstance("Star1Snd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star1Snd")));
            loadables.Add(LoadableSoundObj.CreateInstance("Star2Snd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star2Snd")));
            loadables.Add(LoadableSoundObj.CreateInstance("Star3Snd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star3Snd")));
            loadables.Add(LoadableSoundObj.CreateInstance("Star4Snd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star4Snd")));
            loadables.Add(LoadableSoundObj.CreateInstance("ScoreSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ScoreSnd")));

            return loadables;
        }

        public static Graphic GetMineralIcon()
        {
            // Returns a clone instead of the stored Graphic, so callers never hold the loaded icon
            // itself.
            Graphic graphic = MineralIcon.Clone() as Graphic;
            return graphic;
        }

        public static SoundObj GetButtonClickSnd()
        {
            return ButtonClickSnd;
        }

        public static SoundObj GetErrorSnd()
        {
            return ErrorSnd;
        }

        public static SoundObj GetSkipSnd()
        {
            return SkipSnd;
        }

        public static SoundObj GetNotificationSnd()
        {
            return NotificationSnd;
        }

        public static SoundObj GetVictorySnd()
        {
            return VictorySnd;
        }

        public static SoundObj GetDefeatSnd()
        {
           return DefeatSnd;
        }

        public static SoundObj GetStar1Snd()
        {
            return Star1Snd;
        }
        
        public static SoundObj GetStar2Snd()
        {
            return Star2Snd;
        }
        
        public static SoundObj GetStar3Snd()
        {
            return Star3Snd;
        }
        
        public static SoundObj GetStar4Snd()
        {
            return Star4Snd;
        }

        public static SoundObj GetScoreSnd()
        {
            return ScoreSnd;
        }

        private GameMgr()
            : base()
        {
        }

        public void startNewGame(MapData mapdata, Action signalPause)
        {
            // A running game is freed immediately, whatever its state.
            if (game_ != null)
            {
                // Don't need to sit around waiting for a game over to occur
                game_.free();
            }

            // The background preprocessing and the overlay cache reset happen only here, not on
            // restart.
            GameStatsWindow.PreProcessBg();
            currMap_ = mapdata;
            currPause_ = signalPause;
            OverlayCache.ResetCache();
            game_ = new Game(mapdata, currPause_);
            // init runs before start, so the managers are started and the start event has already
            // been broadcast before the game begins.
            game_.init();
            game_.start();
        }

        public void restartGame()
        {
            if (game_ != null)
            {
                // Don't need to sit around waiting for a game over to occur
                game_.free();
            }

            // Reuses the map and pause callback saved by the last startNewGame, so startNewGame
            // must have been called at least once.
            game_ = new Game(currMap_, currPause_);
            game_.init();
            game_.start();
        }

        public void endGame()
        {
            // Requires a current game. game_ is nulled afterwards, so isStarted returns false
            // until a new game starts.
            game_.free();
            game_ = null;
        }

        public bool isStarted()
        {
            // Safe to call with no game, since the null check comes first.
            return game_ != null && game_.getState() == ActionState.STARTED;
        }

        public Game getGame()
        {
            return game_;
        }

        /// <summary>
        /// These accessors reach into the current game's internal fields and return the managers
        /// that game created.
        /// </summary>
        public CombatEngine getCombatEngine()
        {
            return game_.combatEngine_;
        }

        public LimboMgr getLimboMgr()
        {
            return game_.limboMgr_;
        }

        public TowerMgr getTowerMgr()
        {
            return game_.towerMgr_;
        }

        public StatMgr getStatMgr()
        {
            return game_.statMgr_;
        }

        public GameMap getGameMap()
        {
            return game_.map_;
        }

        public UiMgr getUiMgr()
        {
            return game_.uiMgr_;
        }

        public SpawningMgr getSpawningMgr()
        {
            return game_.spawningMgr_;
        }

        public GameStats getGameStats()
        {
            return game_.gameStats_;
        }

        public void update(float elapsedTime)
        {
            // The game ignores the elapsed time unless its state is STARTED or FINISHED.
            game_.update(elapsedTime);
        }

        public void updateGraphics(float elapsedTime)
        {
            game_.updateGraphics(elapsedTime);
        }

    }
}
