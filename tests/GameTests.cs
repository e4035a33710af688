/*
 * Plays whole matches through the GameMgr singleton after Started.Run, pressing on-screen text
 * with UnityPlayer.Click. Results are checked in PlayerStats, in the saved PlayerStats.txt JSON
 * and in the texts shown. Further tests cover event broadcasting, mineral limits and GameStats'
 * score and multipliers. All tests share the manager, the player and the saved file, which is why
 * they sit in the "Engine" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.StandIn;
using Util;
using Xunit;

[Collection("Engine")]
public class GameTests
{
    static readonly GameMgr Mgr = GameMgr.Instance;

    static GameTests()
    {
        // Runs once, before the first test in this class.
        Started.Run();
    }

    /// <summary>
    /// Returns null when no map has both this id and this type.
    /// </summary>
    static MapData Map(int id, MapType type) => WorldMap.Instance.getMaps().Find(m => m.getId() == id && m.getMapType() == type);

    static void Start(int id, MapType type) => Mgr.startNewGame(Map(id, type), () => {});

    /// <summary>
    /// True when any active object's TextMesh shows exactly this text.
    /// </summary>
    static bool Shown(string text) => Player.Objects.Any(go => go.activeSelf && go.GetComponent<TextMesh>()?.text == text);

    /// <summary>
    /// Reads the saved file back and picks the entry whose Id and Type strings match; First throws
    /// when none does.
    /// </summary>
    static JsonNode SavedMap(int id, MapType type) =>
        Json.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerStats.txt")))["Maps"].Children
            .First(m => m["Id"] == id.ToString() && m["Type"] == type.name_);

    /// <summary>
    /// Counts kills straight into the match's stats without any creature taking part.
    /// </summary>
    static void Kill(int count, CreatureSubType subType)
    {
        for (int i = 0; i < count; ++i) Mgr.getGameStats().addKill(new CreatureType("Creature", subType));
    }

    [Fact]
    public void WonNormalMatchCountsTrophiesUnlocksTowerAndSaves()
    {
        Start(0, MapType.NORMAL);
        // Each match starts with 100 minerals.
        Assert.Equal(100u, Mgr.getGame().getMinerals());
        int ends = 0;
        // Counts GAME_END broadcasts to check that the match ends exactly once.
        Mgr.getGame().addEventListener(GameEventType.GAME_END.flag_, e => ends++);
        Kill(10, CreatureSubType.MINION);
        UnityPlayer.Click("Start");   // spawning has nothing to spawn: a win

        PlayerMapStats stats = PlayerStats.Instance.getMapStats(0, MapType.NORMAL);
        Assert.Equal(625, stats.getScore());   // 500 x 1.25, between the 500 and 1000 thresholds
        // A winning match with no shield lost earns two trophies, one of them the shield trophy.
        Assert.Equal(2, stats.getTrophyCount());
        Assert.True(stats.hasShieldTrophy());
        Assert.True(stats.hasWon());
        Assert.True(Shown("Slowing"));   // map 0's first win unlocks group 1's tower
        // Clicking the unlock text hides it, leaving the results screen.
        UnityPlayer.Click("Slowing");
        Assert.True(Shown("Victory") && Shown("SCORE  625") && !Shown("Slowing"));
        Assert.Equal("625", (string)SavedMap(0, MapType.NORMAL)["Score"]);
        Assert.Equal("True", (string)SavedMap(0, MapType.NORMAL)["Won"]);

        // Thirty updates of .1 s give the results screen 3 s, after which the manager has stopped.
        for (int i = 0; i < 30; ++i) Mgr.update(.1f);
        Assert.Equal(1, ends);
        Assert.False(Mgr.isStarted());
    }

    [Fact]
    public void LostNormalMatchCountsALoss()
    {
        Start(1, MapType.NORMAL);
        // Ending the match needs one update before the Defeat text is shown.
        Mgr.getGame().gameOver(false);
        Mgr.update(.1f);

        Assert.True(Shown("Defeat") && !Shown("Start"));
        Assert.False(PlayerStats.Instance.getMapStats(1, MapType.NORMAL).hasWon());
        Assert.Equal("1", (string)SavedMap(1, MapType.NORMAL)["Losses"]);
        Assert.Equal("0", (string)SavedMap(1, MapType.NORMAL)["Score"]);
    }

    [Fact]
    public void SurvivalMatchKeepsOnlyTheScore()
    {
        Start(0, MapType.SURVIVAL);
        Kill(1, CreatureSubType.BOSS);
        UnityPlayer.Click("Start");

        PlayerMapStats stats = PlayerStats.Instance.getMapStats(0, MapType.SURVIVAL);
        // One boss is 1000, times 1.25 with no shield lost.
        Assert.Equal(1250, stats.getScore());
        Assert.Equal(0, stats.getTrophyCount());
        Assert.False(stats.hasWon());
        Assert.True(Shown("Survival") && Shown("SCORE  1250"));
        Assert.Equal("1250", (string)SavedMap(0, MapType.SURVIVAL)["Score"]);
    }

    [Fact]
    public void MenuPlaysThePickedMapPausesItAndComesBackAfterTheEnd()
    {
        // Ends any match left by an earlier test so that the menu is showing.
        if (Mgr.getGame() != null) Mgr.endGame();
        Assert.True(UnityPlayer.Click("Survival 1"));
        Assert.False(Shown("Survival 1"));
        Assert.Equal(MapType.SURVIVAL, Mgr.getGameStats().getMapType());
        int ticks = 0;
        Mgr.getGame().addEventListener(GameEventType.TIME.flag_, e => ticks++);

        // Pause toggles: while paused, ten frames bring no TIME events, and a second click resumes
        // them.
        UnityPlayer.Click("Pause");
        Assert.Equal(ActionState.PAUSED, Mgr.getGame().getState());
        int pausedTicks = ticks;
        for (int i = 0; i < 10; i++) Player.Step();
        Assert.Equal(pausedTicks, ticks);
        UnityPlayer.Click("Pause");
        Assert.True(Mgr.isStarted() && ticks > pausedTicks);

        UnityPlayer.Click("Start");
        Assert.True(Shown("Survival") && Shown("SCORE  0"));
        // After the end of a match, stepping frames brings the menu's map buttons back and leaves
        // no game.
        for (int i = 0; i < 120; i++) Player.Step();
        Assert.Null(Mgr.getGame());
        Assert.True(Shown("Survival 1") && Shown("Normal 1") && !Shown("SCORE  0"));
    }

    [Fact]
    public void RestartReplaysTheMapAndEndGameLeavesNoGame()
    {
        Start(1, MapType.NORMAL);
        Game.Game first = Mgr.getGame();
        first.removeMinerals(30);
        // Restarting builds a new Game for the same map and leaves the old one IDLE, so the 30
        // minerals spent are back.
        Mgr.restartGame();

        Assert.NotSame(first, Mgr.getGame());
        Assert.Equal(ActionState.IDLE, first.getState());
        Assert.True(Mgr.isStarted());
        Assert.Equal(1, Mgr.getGameStats().getMapId());
        Assert.Equal(100u, Mgr.getGame().getMinerals());

        Mgr.endGame();
        Assert.Null(Mgr.getGame());
        Assert.False(Mgr.isStarted());
    }

    [Fact]
    public void ListenersHearEveryFlagAndMayRemoveThemselvesDuringABroadcast()
    {
        Start(1, MapType.NORMAL);
        Game.Game game = Mgr.getGame();
        var heard = new List<string>();
        Action<GameEvent> both = e => heard.Add("both");
        Action<GameEvent> once = null;
        // Removes itself in the middle of a broadcast, and the listener added after it still hears
        // that same event.
        once = e => { heard.Add("once"); game.removeEventListener(GameEventType.TIME.flag_, once); };
        game.addEventListener(GameEventType.TIME.flag_ | GameEventType.GAME_END.flag_, both);
        game.addEventListener(GameEventType.TIME.flag_, once);
        game.addEventListener(GameEventType.TIME.flag_, e => heard.Add("after"));

        game.broadcastEvent(new EventTime(1f));
        game.broadcastEvent(new EventTime(2f));
        game.broadcastEvent(new EventGameEnd());

        // First TIME: all three listeners. Second TIME: "once" is gone. GAME_END: only the
        // listener registered for both flags.
        Assert.Equal(new[] { "both", "once", "after", "both", "after", "both" }, heard);
    }

    [Fact]
    public void MineralsCannotGoBelowZero()
    {
        Start(1, MapType.NORMAL);
        Game.Game game = Mgr.getGame();
        Assert.True(game.canPay(100));
        Assert.False(game.canPay(101));
        // Paying more than is held throws rather than wrapping the unsigned count: 100 - 40 + 5 =
        // 65 is fine.
        Assert.Throws<Exception>(() => game.removeMinerals(101));
        game.removeMinerals(40);
        game.addMinerals(5);
        Assert.Equal(65u, game.getMinerals());
    }

    [Theory]
    [InlineData(0u, 1.25f, "x 1.25")]
    [InlineData(1u, 1.15f, "x 1.15")]
    [InlineData(4u, 1.05f, "x 1.05")]
    [InlineData(5u, 1f, "x 1")]
    public void ShieldLossesSetTheMultipliers(uint shieldsLost, float scoreMult, string shown)
    {
        GameStats stats = new GameStats(PlayerStats.Instance.getMapStats(0, MapType.TEST), Map(0, MapType.NORMAL));
        stats.addShieldLossed(shieldsLost);
        Assert.Equal(scoreMult, stats.getShieldMultiplier());
        Assert.Equal(shown, stats.getDescriptions().Single(d => d.type_ == DescriptionType.SHIELD_MULTIPLIER).text_);
        // The multiplier falls from 1.25 with no shield lost to 1 at five losses. The base of 750
        // matches ten 50-point minions and one 250-point leader, so with none lost the score is
        // floor(750 × 1.25) = 937.
        Assert.Equal(Mathf.FloorToInt(750 * scoreMult), GameStats.GetScore(10, 1, 0, shieldsLost, 0f));
    }

    [Fact]
    public void ScoreTimeMultiplierAndDescriptions()
    {
        // With 20 s skipped: 750 × 1.2 × 1.25 = 1125.
        Assert.Equal(1125, GameStats.GetScore(10, 1, 0, 0, 20f));

        GameStats stats = new GameStats(PlayerStats.Instance.getMapStats(0, MapType.TEST), Map(0, MapType.NORMAL));
        stats.addKill(new CreatureType("Leader", CreatureSubType.LEADER));
        stats.addKill(new CreatureType("Boss", CreatureSubType.BOSS));
        stats.addTimeSkipped(19.9f);
        stats.update(125.7f);
        // 19.9 s skipped scores with 1.199 but shows as 1.19. A leader and a boss make 1250, so
        // the score is floor(1250 × 1.199 × 1.25).
        Assert.Equal(1.19f, stats.getTimeMultiplier());
        Assert.Equal("2:05", stats.getPlayTimeString());
        Assert.Equal(Mathf.FloorToInt(1250 * 1.199f * 1.25f), stats.getScore());
        // Descriptions in order: minions, leaders, bosses, time multiplier, shield multiplier,
        // total.
        Assert.Equal(new[] { "0", "250", "1000", "x 1.19", "x 1.25", stats.getScore().ToString() },
            stats.getDescriptions().Select(d => d.text_));

        stats.addTimeSkipped(30.6f);
        // Skipped time now totals 50.5 s and shows as x 1.5.
        Assert.Equal("x 1.5", stats.getDescriptions().Single(d => d.type_ == DescriptionType.TIME_MULTIPLIER).text_);
    }
}
