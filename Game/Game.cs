/*
 * Runs one play session on a map. The constructor wires the map, tower, combat, spawning, stat,
 * limbo and UI managers around shared mineral and event state, init starts them and broadcasts a
 * start event, and update drives them every tick. Creatures only begin spawning once a
 * START_SPAWNING event arrives, and update calls gameOver with a win as soon as the spawner
 * reports it is finished. After that, update runs a timed wind-down: energy is collected after one
 * second, remaining creatures die one every 0.05 s, and a game-end event fires after two seconds.
 * gameOver writes results to PlayerStats and always sends two analytics events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Collision;
using Ragdoll;
using Scene;
using Math;
using Util;
using Limbo;

namespace Game
{
    public class Game : ActionDrivenObject
    {
        /// <summary>
        /// Grid sizes are in world units. HALF_GRID_CELL_SIZE is derived from GRID_CELL_SIZE (19
        /// gives 9.5), so change only the cell size. GRID_CENTER is read once, from the combat
        /// viewport's dimensions, when the class is first initialised.
        /// </summary>
        public static readonly float GRID_CELL_SIZE = 19f;
        public static readonly float HALF_GRID_CELL_SIZE = 0.5f * GRID_CELL_SIZE;
        public static readonly int GRID_BORDER = 1;
        public static readonly Vector2 GRID_CENTER = ViewportType.COMBAT_AREA.getDims().center_;
        public static readonly int GRID_DEFAULT_COLS = 23;
        public static readonly int GRID_DEFAULT_ROWS = 15;
        /// <summary>
        /// The spacing of the forced creature kills in the FINISHED branch of update.
        /// </summary>
        private static readonly float TIME_BETWEEN_KILLS = .05f;

        /// <summary>
        /// Both delays are counted from the gameOver call. With 2 s, energy is collected at 1 s and
        /// EventGameEnd fires at 2 s.
        /// </summary>
        private static readonly float GAME_OVER_DELAY = 2f;
        private static readonly float ENERGY_COLLECTION_DELAY = GAME_OVER_DELAY/2;
        
        internal GameStats gameStats_;
        private MapData mapDataRef_;
        internal GameMap map_;
        internal UiMgr uiMgr_;
        internal LimboMgr limboMgr_;

        internal CombatEngine combatEngine_;
        internal TowerMgr towerMgr_;
        internal StatMgr statMgr_;
        internal SpawningMgr spawningMgr_;

        /// <summary>
        /// Minerals belong to this session only and start from the map's starting amount. Energy is
        /// kept in PlayerStats instead.
        /// </summary>
        private uint minerals_;
        private UiId gameoverId_;
        /// <summary>
        /// lastKill_ and timeSinceOver_ are zeroed in gameOver and only advance in the FINISHED
        /// branch of update.
        /// </summary>
        private float lastKill_;
        private float timeSinceOver_;

        private float currTime_;
        /// <summary>
        /// Skipped time reported by the spawning manager through onSkippedTime. It is added to the
        /// clock carried by each EventTime.
        /// </summary>
        private float skippedTime_;
        /// <summary>
        /// Holds float.MaxValue until spawning starts, so getStartSpawningTime returns MaxValue
        /// before that point.
        /// </summary>
        private float startSpawnTime_;

        public static AABBox GetInfoDisplayBounds()
        {
            return ViewportType.OVERLAY.getDims();
        }

        /// <summary>
        /// One listener list per event type, indexed by the type's val_.
        /// </summary>
        private List<List<Action<GameEvent>>> eventListeners_ = ListUtil.Create<List<Action<GameEvent>>>(GameEventType.SIZE.val_);

        /// <summary>
        /// Construction order follows the dependencies. The limbo and stat managers are passed into
        /// the map, the map supplies the starting minerals and is needed by the tower and spawning
        /// managers, and the UI manager is built last because it takes most of the others.
        /// </summary>
        public Game(MapData mapData, Action signalPause)
        {
            PlayerMapStats mapStats = PlayerStats.Instance.getMapStats(mapData.getId(), mapData.getMapType());
            mapDataRef_ = mapData;
            limboMgr_ = new LimboMgr();

            statMgr_ = new StatMgr();
            gameStats_ = new GameStats(mapStats, mapData);
            map_ = new GameMap(this, mapData, limboMgr_, statMgr_);
            minerals_ = map_.getStartingMinerals();
            towerMgr_ = new TowerMgr(this, map_);
            combatEngine_ = new CombatEngine(this);

            // onSkippedTime lets the spawning manager push skipped seconds back into this game's
            // clock.
            spawningMgr_ = new SpawningMgr(map_, combatEngine_, onSkippedTime);
            uiMgr_ = new UiMgr(this, map_, towerMgr_, spawningMgr_, limboMgr_, signalPause);
        }

        private void onSkippedTime(float skippedTime)
        {
            skippedTime_ += skippedTime;
        }

        internal void init()
        {
            // The listener is registered before any event is broadcast, so a START_SPAWNING sent
            // in response to the start event is not lost.
            addEventListener(GameEventType.START_SPAWNING.flag_, startSpawning);

            currTime_ = 0f;
            skippedTime_ = 0f;
            // Reset so that a second init on the same object starts from a clean clock.
            startSpawnTime_ = float.MaxValue;

            map_.start();
            towerMgr_.start();
            combatEngine_.start();

            EventGameStart evt = new EventGameStart();
            broadcastEvent(evt);
        }

        /// <summary>
        /// This is a one-shot handler. It removes itself, so a later START_SPAWNING will not
        /// restart the spawner or move startSpawnTime_.
        /// </summary>
        private void startSpawning(GameEvent e)
        {
            spawningMgr_.start();
            removeEventListener(GameEventType.START_SPAWNING.flag_, startSpawning);
            startSpawnTime_ = currTime_;
        }

        public float getStartSpawningTime()
        {
            return startSpawnTime_;
        }

        /// <summary>
        /// Does work only in the STARTED or FINISHED state. In any other state, elapsed time is
        /// dropped.
        /// </summary>
        internal void update(float elapsedTime)
        {
            ActionState state = getState();
            if (state == ActionState.STARTED)
            {
                currTime_ += elapsedTime;
                // Listeners receive the real clock plus skipped time. For example, 30 s played
                // with 10 s skipped broadcasts 40.
                EventTime evt = new EventTime(currTime_ + skippedTime_);
                broadcastEvent(evt);

                gameStats_.update(elapsedTime);
                statMgr_.update(elapsedTime);
                towerMgr_.update(elapsedTime);
                spawningMgr_.update(elapsedTime);

                combatEngine_.update(elapsedTime);
                map_.update(elapsedTime);
                limboMgr_.update(elapsedTime);

                // The win check runs after every manager has updated this tick. The UI update
                // still runs in the same tick, after gameOver.
                if (spawningMgr_.isFinished())
                {
                    gameOver(true);
                }
                uiMgr_.update(elapsedTime);
            }
            else if (state == ActionState.FINISHED)
            {
                // Each threshold fires exactly once, on the tick that crosses it. With 0.6 s
                // ticks, timeSinceOver_ goes 0.6, 1.2, so energy is collected on the second tick.
                float prevTimeSinceOver = timeSinceOver_;
                timeSinceOver_ += elapsedTime;
                if (prevTimeSinceOver < ENERGY_COLLECTION_DELAY && timeSinceOver_ >= ENERGY_COLLECTION_DELAY)
                {
                    map_.collectEnergy();
                }
                if (prevTimeSinceOver < GAME_OVER_DELAY && timeSinceOver_ >= GAME_OVER_DELAY)
                {
                    EventGameEnd evt = new EventGameEnd();
                    broadcastEvent(evt);
                }

                // Catches up on every 0.05 s step that has elapsed. A first tick of 0.12 s kills
                // twice, moving lastKill_ to 0.05 and then 0.10, and leaves 0.02 for the next
                // tick.
                while (timeSinceOver_ - lastKill_ > TIME_BETWEEN_KILLS)
                {
                    lastKill_ += TIME_BETWEEN_KILLS;
                    spawningMgr_.killACreature();
                }

                // Passing 0 keeps stats, towers and combat calling their update while no game time
                // passes for them. The map and limbo managers still receive real time.
                gameStats_.update(0f);
                statMgr_.update(0f);
                towerMgr_.update(0f);
                combatEngine_.update(0f);
                map_.update(elapsedTime);

                // The spawning manager keeps real time only until EventGameEnd has fired.
                if (timeSinceOver_ < GAME_OVER_DELAY)
                {
                    spawningMgr_.update(elapsedTime);
                }
                else
                {
                    spawningMgr_.update(0f);
                }

                map_.update(0f);
                limboMgr_.update(elapsedTime);

                uiMgr_.update(elapsedTime);
            }
        }

        public void updateGraphics(float elapsedTime)
        {
            uiMgr_.updateGraphics(elapsedTime);
        }

        /// <summary>
        /// eventTypes is a bit mask, so one call can register the callback for every type whose
        /// flag_ bit is set. Adding the same callback twice makes it run twice.
        /// </summary>
        public void addEventListener(uint eventTypes, Action<GameEvent> callback)
        {
            for (int i = 0; i < GameEventType.SIZE.val_; ++i)
            {
                GameEventType eventType = GameEventType.Typecast(i);
                if ((eventType.flag_ & eventTypes) != 0)
                {
                    List<Action<GameEvent>> eventList = eventListeners_[eventType.val_];
                    eventList.Add(callback);
                }
            }
        }

        /// <summary>
        /// Removes only the first matching occurrence in each selected type's list. Types the
        /// callback was never added to are skipped silently.
        /// </summary>
        public void removeEventListener(uint eventTypes, Action<GameEvent> callback)
        {
            for (int i = 0; i < GameEventType.SIZE.val_; ++i)
            {
                GameEventType eventType = GameEventType.Typecast(i);
                if ((eventType.flag_ & eventTypes) != 0)
                {
                    List<Action<GameEvent>> eventList = eventListeners_[eventType.val_];
                    int idx = eventList.IndexOf(callback);
                    if (idx >= 0)
                    {
                        eventList.RemoveAt(idx);
                    }
                }
            }
        }

        // Implementation of an event system, so that other objects in the game (like players) can listen in on the events
        public void broadcastEvent(GameEvent evt)
        {
            // Only listeners registered for the event's exact type are called.
            GameEventType eventType = GameEventType.GetType(evt);
            List<Action<GameEvent>> eventList = eventListeners_[eventType.val_];

            // Get a clone of the list so that any call site that removes their callback doesn't break the enumerator
            List<Action<GameEvent>> eventListCopy = new List<Action<GameEvent>>(eventList);
            // Because the count is taken from the copy, callbacks added during dispatch do not run
            // for the current event.
            int count = eventListCopy.Count;
            for (int i = 0; i < count; ++i)
            {
                Action<GameEvent> action = eventListCopy[i];
                action(evt);
            }
        }

        public bool canPay(uint minerals)
        {
            return minerals <= minerals_;
        }

        public void addMinerals(uint qty)
        {
            minerals_ += qty;
        }

        /// <summary>
        /// Callers must check canPay first. Asking for more than the balance throws rather than
        /// letting the uint wrap.
        /// </summary>
        public void removeMinerals(uint qty)
        {
            if (minerals_ < qty)
            {
                throw new Exception("Can't remove more than we have.  Check current Money before removing it");
            }
            minerals_ -= qty;
        }

        public uint getMinerals()
        {
            return minerals_;
        }

        /// <summary>
        /// Energy goes through the PlayerStats singleton, so it outlives this game object.
        /// </summary>
        public void addEnergy(uint qty)
        {
            PlayerStats.Instance.addEnergy(qty);
        }

        public void removeEnergy(uint qty)
        {
            PlayerStats.Instance.removeEnergy(qty);
        }

        public uint getEnergy()
        {
            return PlayerStats.Instance.getEnergy();
        }

        public GameMap getMapRef()
        {
            return map_;
        }

        /// <summary>
        /// Records the result, shows the end-of-game UI and sends analytics. Update calls it with
        /// won set to true once the spawner is finished.
        /// </summary>
        public void gameOver(bool won)
        {
            // These reset values are the starting point for the wind-down timers in update.
            lastKill_ = 0f;
            timeSinceOver_ = 0f;

            int currMapId = mapDataRef_.getId();
            MapType currMapType = mapDataRef_.getMapType();
            PlayerMapStats stats = PlayerStats.Instance.getMapStats(currMapId, currMapType);
            // Survival and test maps always store the score, whether the game was won or lost.
            if (currMapType == MapType.SURVIVAL || currMapType == MapType.TEST)
            {
                // The UI receives the stored score as it was before setScore runs a few lines
                // below.
                uiMgr_.displayUniqueMapStats(gameStats_, currMapType, stats.getScore());
                finish();

                int survivalScore = gameStats_.getScore();
                stats.setScore(survivalScore);

                spawningMgr_.updateSeenCreatures();

                PlayerStats.Instance.save();
            }
            else
            {
                // Applies only to a first win on normal maps with id 0 to 4. The UI shows the
                // default tower of group id + 1, and onUnlockedClick shows the stats screen
                // afterwards.
                if(won && currMapId < 5 && currMapType == MapType.NORMAL && !stats.hasWon())
                {
                    uiMgr_.displayUnlockedTowerInfo(TowerTypeGroup.Typecast(mapDataRef_.getId() + 1).getDefaultType(), onUnlockedClick);
                }
                else {
                    // The next-map option is offered only on normal maps that have a following
                    // map.
                    uiMgr_.displayGameStats(gameStats_, won, stats.getScore(), (mapDataRef_.getMapType() == MapType.NORMAL) && WorldMapState.Instance.hasNextMap(mapDataRef_));
                }
                finish();

                if (won)
                {
                    int score = gameStats_.getScore();
                    // Counts the highest threshold reached, checking from the top down. With
                    // thresholds 1000/2000/3000, a score of 2500 gives 2 and 900 gives 0.
                    int trophyCount = 0;
                    if (score >= mapDataRef_.getThirdTrophyScore())
                    {
                        trophyCount = 3;
                    }
                    else if (score >= mapDataRef_.getSecondTrophyScore())
                    {
                        trophyCount = 2;
                    }
                    else if (score >= mapDataRef_.getFirstTrophyScore())
                    {
                        trophyCount = 1;
                    }
                    stats.setScore(score);
                    stats.setTrophyCount(trophyCount);
                    // The shield trophy requires that no shields were lost.
                    stats.setShieldTrophy(gameStats_.getShieldsLost() == 0);
                    stats.setHasWon(won);

                    spawningMgr_.updateSeenCreatures();

                    PlayerStats.Instance.save();
                }
                else
                {
                    // A loss only records the loss count. The score and trophies are left
                    // untouched.
                    stats.addLoss();
                    PlayerStats.Instance.save();
                }
            }

            // Sent in every branch, for wins and losses alike.
            sendDataToAnalytics(won, currMapId, currMapType);
        }

        private void sendDataToAnalytics(bool won, int mapId, MapType mapType)
        {
            // The list is indexed by tower group val_, one entry per group read here.
            List<TowerType> towerTypes = map_.getTowerTypes();
            string utilityType = towerTypes[TowerTypeGroup.UTILITY.val_].displayName_;
            string slowingType = towerTypes[TowerTypeGroup.SLOWING.val_].displayName_;
            string statusType = towerTypes[TowerTypeGroup.STATUS.val_].displayName_;
            string rapidType = towerTypes[TowerTypeGroup.RAPID.val_].displayName_;
            string heavyType = towerTypes[TowerTypeGroup.HEAVY.val_].displayName_;
            string spellType = towerTypes[TowerTypeGroup.SPELL.val_].displayName_;

            Dictionary<string, object> levelCompletedDict = new Dictionary<string, object>();
            // Map ids are zero-based but reported one-based, so id 0 is reported as 1.
            levelCompletedDict.Add("Map", mapType.name_ + "_" + (mapId + 1));
            levelCompletedDict.Add("Won", won);
            levelCompletedDict.Add("TimePlayed", Mathf.FloorToInt(gameStats_.getPlayTime()));
            levelCompletedDict.Add("TimeSkipped", Mathf.FloorToInt(gameStats_.getTimeSkipped()));
            levelCompletedDict.Add("Utility", utilityType);
            levelCompletedDict.Add("Slowing", slowingType);
            levelCompletedDict.Add("Status", statusType);
            levelCompletedDict.Add("Rapid", rapidType);
            levelCompletedDict.Add("Heavy", heavyType);
            levelCompletedDict.Add("Spell", spellType);

            UnityEngine.Analytics.AnalyticsResult levelResult = UnityEngine.Analytics.Analytics.CustomEvent("level_completed", levelCompletedDict);

            Dictionary<string, object> mapCompletedDict = new Dictionary<string, object>();
            mapCompletedDict.Add("Won", won);
            mapCompletedDict.Add("TimePlayed", Mathf.FloorToInt(gameStats_.getPlayTime()));
            mapCompletedDict.Add("TimeSkipped", Mathf.FloorToInt(gameStats_.getTimeSkipped()));
            mapCompletedDict.Add("Utility", utilityType);
            mapCompletedDict.Add("Slowing", slowingType);
            mapCompletedDict.Add("Status", statusType);
            mapCompletedDict.Add("Rapid", rapidType);
            mapCompletedDict.Add("Heavy", heavyType);
            mapCompletedDict.Add("Spell", spellType);

            // A per-map event whose name is built from the lower-cased type name_. For example,
            // name_ Normal with id 2 gives "normal_3_completed".
            levelResult = UnityEngine.Analytics.Analytics.CustomEvent(mapType.name_.ToLower() + "_" + (mapId + 1) + "_completed", mapCompletedDict);
        }

        /// <summary>
        /// Runs after the tower-unlock popup and shows the win stats that gameOver skipped in that
        /// branch.
        /// </summary>
        private void onUnlockedClick()
        {
            int currMapId = mapDataRef_.getId();
            MapType currMapType = mapDataRef_.getMapType();
            PlayerMapStats stats = PlayerStats.Instance.getMapStats(currMapId, currMapType);
            uiMgr_.displayGameStats(gameStats_, true, stats.getScore(), WorldMapState.Instance.hasNextMap(mapDataRef_), false);
        }

        /// <summary>
        /// Frees every manager after the base class. limboMgr_ is nulled, so this object must not
        /// be updated afterwards.
        /// </summary>
        public override void free()
        {
            base.free();
            if (gameoverId_ != null)
            {
                uiMgr_.clearInfo(gameoverId_);
                gameoverId_ = null;
            }
            spawningMgr_.free();
            map_.free();
            uiMgr_.free();
            combatEngine_.free();
            towerMgr_.free();
            limboMgr_.free();
            limboMgr_ = null;
        }

    }
}
