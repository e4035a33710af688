/*
 * Tallies one session's counters and turns the kill counts into a score. Kill points by creature
 * subtype are scaled by a time multiplier from skipped seconds and by a multiplier chosen by
 * shields lost. Game advances play time through update and reads the score and shield count at
 * game over. The copy constructor and Clone copy every counter but share the MapData and
 * PlayerMapStats references. getDescriptions builds the score breakdown lines from the same
 * numbers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Math;
using Gfx;
using Loading;
using Limbo;
using Sound;

namespace Game
{
    public class GameStats : ICloneable
    {
        /// <summary>
        /// Points per kill by subtype, used by both GetScore and the per-subtype getters.
        /// </summary>
        public static readonly int MINION_SCORE = 50;
        public static readonly int LEADER_SCORE = 250;
        public static readonly int BOSS_SCORE = 1000;
        /// <summary>
        /// Shield multipliers by bracket: 0 lost gives 1.25, 1 gives 1.15, 2 to 4 give 1.05, and 5
        /// or more give 1.0.
        /// </summary>
        private static readonly float NO_HIT_MULT = 1.25f;
        private static readonly float ONE_HIT_MULT = 1.15f;
        private static readonly float FEW_HITS_MULT = 1.05f;
        private static readonly float MANY_HITS_MULT = 1f;

        private uint towersBuilt_;
        private uint workersBuilt_;
        private uint energyMissed_;
        private uint mineralsMined_;
        private uint energyGathered_;
        private uint invadersDestroyed_;
        private float gameTime_;
        private uint shieldsLost_;
        private float timeSkipped_;
        private uint minionsKilled_;
        private uint leadersKilled_;
        private uint bossesKilled_;

        private MapData mapDataRef_;
        private PlayerMapStats mapStatsRef_;

        /// <summary>
        /// For example, 10 minions and 1 leader give 750 points. timeSaved 20 multiplies that by
        /// 1.2 to make 900, no shields lost gives 1125, and the result is floored.
        /// </summary>
        public static int GetScore(uint minions, uint leaders, uint bosses, uint shieldsLost, float timeSaved)
        {
            int killScore = (int)(minions * MINION_SCORE + leaders * LEADER_SCORE + bosses * BOSS_SCORE);
            // Each skipped second adds 1% and there is no cap, so 100 s doubles the score.
            float timeMult = 1f + timeSaved/100f;
            float scaledScore = killScore * timeMult;
            if(shieldsLost == 0)
            {
                scaledScore *= NO_HIT_MULT;
            }
            else if(shieldsLost == 1)
            {
                scaledScore *= ONE_HIT_MULT;
            }
            else if(shieldsLost < 5)
            {
                scaledScore *= FEW_HITS_MULT;
            }
            else
            {
                scaledScore *= MANY_HITS_MULT;
            }

            int score = Mathf.FloorToInt(scaledScore);

            return score;
        }


        /// <summary>
        /// Every counter starts at zero. The map references are held, not copied.
        /// </summary>
        public GameStats(PlayerMapStats mapStatsRef, MapData mapDataRef)
        {
            shieldsLost_ = 0;
            towersBuilt_ = 0;
            workersBuilt_ = 0;
            energyMissed_ = 0;
            mineralsMined_ = 0;
            energyGathered_ = 0;
            invadersDestroyed_ = 0;
            gameTime_ = 0f;
            timeSkipped_ = 0f;
            minionsKilled_ = 0;
            leadersKilled_ = 0;
            bossesKilled_ = 0;

            mapDataRef_ = mapDataRef;
            mapStatsRef_ = mapStatsRef;
        }

        /// <summary>
        /// Counters are copied by value, and the two map references are shared with the source.
        /// </summary>
        public GameStats(GameStats o)
        {
            towersBuilt_ = o.towersBuilt_;
            workersBuilt_ = o.workersBuilt_;
            energyMissed_ = o.energyMissed_;
            mineralsMined_ = o.mineralsMined_;
            energyGathered_ = o.energyGathered_;
            invadersDestroyed_ = o.invadersDestroyed_;
            gameTime_ = o.gameTime_;
            shieldsLost_ = o.shieldsLost_;
            timeSkipped_ = o.timeSkipped_;
            minionsKilled_ = o.minionsKilled_;
            leadersKilled_ = o.leadersKilled_;
            bossesKilled_ = o.bossesKilled_;
            mapDataRef_ = o.mapDataRef_;
            mapStatsRef_ = o.mapStatsRef_;
        }
        
        public int getMapId()
        {
            return mapDataRef_.getId();
        }

        public MapType getMapType()
        {
            return mapDataRef_.getMapType();
        }

        public MapData getMapData()
        {
            return mapDataRef_;
        }

        /// <summary>
        /// Only Game's update advances this. During the wind-down it passes 0, so play time stops
        /// at gameOver.
        /// </summary>
        public void update(float elapsedTime)
        {
            gameTime_ += elapsedTime;
        }

        public int getPlayTime()
        {
            int time = Mathf.FloorToInt(gameTime_);
            return time;
        }

        /// <summary>
        /// For example, 125.4 s gives "2:05". Minutes are not capped, so 3700 s gives "61:40".
        /// </summary>
        public string getPlayTimeString()
        {
            int mins = Mathf.FloorToInt(gameTime_ / 60f);
            int secs = Mathf.FloorToInt(gameTime_ - mins * 60f);

            string str = mins.ToString() + ":";
            if (secs < 10)
            {
                str += "0";
            }
            str += secs.ToString();
            return str;
        }

        public void addShieldLossed(uint qty)
        {
            shieldsLost_ += qty;
        }

        public void addTowersBuilt(uint qty)
        {
            towersBuilt_ += qty;
        }

        public void addWorkersBuilt(uint qty)
        {
            workersBuilt_ += qty;
        }

        public void addEnergyMissed(uint qty)
        {
            energyMissed_ += qty;
        }

        public void addMineralsMined(uint qty)
        {
            mineralsMined_ += qty;
        }

        public void addEnergyGathered(uint qty)
        {
            energyGathered_ += qty;
        }

        public void addInvadersDestroyed(uint qty)
        {
            invadersDestroyed_ += qty;
        }

        /// <summary>
        /// Only the three scored subtypes are counted. Any other subtype is ignored.
        /// </summary>
        public void addKill(CreatureType type)
        {
            CreatureSubType subtype = type.getSubType();
            if(subtype == CreatureSubType.MINION)
            {
                ++minionsKilled_;
            }
            else if(subtype == CreatureSubType.LEADER)
            {
                ++leadersKilled_;
            }
            else if(subtype == CreatureSubType.BOSS)
            {
                ++bossesKilled_;
            }
        }

        public void addTimeSkipped(float time)
        {
            timeSkipped_ += time;
        }

        public int getMinionScore()
        {
            int score = Mathf.FloorToInt(minionsKilled_*MINION_SCORE);
            return score;
        }

        public int getLeaderScore()
        {
            int score = Mathf.FloorToInt(leadersKilled_*LEADER_SCORE);
            return score;
        }

        public int getBossScore()
        {
            int score = Mathf.FloorToInt(bossesKilled_*BOSS_SCORE);
            return score;
        }

        /// <summary>
        /// Uses the same brackets as GetScore and defaults to the many-hits value.
        /// </summary>
        public float getShieldMultiplier()
        {
            float mult = MANY_HITS_MULT;
            if (shieldsLost_ == 0)
            {
                mult = NO_HIT_MULT;
            }
            else if (shieldsLost_ == 1)
            {
                mult = ONE_HIT_MULT;
            }
            else if (shieldsLost_ < 5)
            {
                mult = FEW_HITS_MULT;
            }
            return mult;
        }

        public float getTimeMultiplier()
        {
            // Skipped time is truncated to whole seconds first. 12.7 s shows x1.12, whereas
            // getScore passes the unrounded 12.7 to GetScore.
            float mult = 1f + (int)timeSkipped_ / 100f;
            return mult;
        }

        public float getTimeSkipped()
        {
            return timeSkipped_;
        }

        /// <summary>
        /// Only kills, shields lost and skipped time affect the score. The other counters do not.
        /// </summary>
        public int getScore()
        {
            int score = GetScore(minionsKilled_, leadersKilled_, bossesKilled_, shieldsLost_, timeSkipped_);
            return score;
        }

        public uint getShieldsLost()
        {
            return shieldsLost_;
        }

        public int getFirstTrophyScore()
        {
            return mapDataRef_.getFirstTrophyScore();
        }

        public int getSecondTrophyScore()
        {
            return mapDataRef_.getSecondTrophyScore();
        }

        public int getThirdTrophyScore()
        {
            return mapDataRef_.getThirdTrophyScore();
        }

        /// <summary>
        /// Read from the shared PlayerMapStats, so the result is whatever was stored there when
        /// called, not a value from this session's counters.
        /// </summary>
        public int getTrophyCount()
        {
            return mapStatsRef_.getTrophyCount();
        }

        public bool hasShieldTrophy()
        {
            return mapStatsRef_.hasShieldTrophy();
        }

        /// <summary>
        /// Lines come out in a fixed order: points for each subtype, the two multipliers prefixed
        /// "x ", then the final score.
        /// </summary>
        public List<Description> getDescriptions()
        {
            List<Description> descriptions = new List<Description>();

            descriptions.Add(new Description(DescriptionType.MINIONS_STOPPED, (minionsKilled_*MINION_SCORE).ToString()));
            descriptions.Add(new Description(DescriptionType.LEADERS_STOPPED, (leadersKilled_ * LEADER_SCORE).ToString()));
            descriptions.Add(new Description(DescriptionType.BOSSES_STOPPED, (bossesKilled_ * BOSS_SCORE).ToString()));

            descriptions.Add(new Description(DescriptionType.TIME_MULTIPLIER, "x " + getTimeMultiplier()));
            descriptions.Add(new Description(DescriptionType.SHIELD_MULTIPLIER, "x " + getShieldMultiplier()));

            int score = getScore();
            descriptions.Add(new Description(DescriptionType.SCORE, score.ToString()));

            return descriptions;
        }

        /// <summary>
        /// Returns a GameStats built by the copy constructor, so later counter changes do not
        /// affect the clone.
        /// </summary>
        public System.Object Clone()
        {
            return new GameStats(this);
        }

    }
}
