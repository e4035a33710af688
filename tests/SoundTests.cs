/*
 * Tests SoundMgr's channels for sound effects and music, using a one-second clip and the frame
 * clock that Player.Step advances. Hit loads and inits SoundMgr before each test and returns a
 * loaded clip. Channel renames each channel object it finds, so a later GameObject.Find can only
 * reach a channel created after that; a null result means the last play call created none. Tests
 * assert on channel volume, priority and playing state, on music positions and events, and on
 * whether SoundMgr.update has destroyed a finished channel.
 */
using System.Collections.Generic;
using Sound;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class SoundTests
{
    // A one-second clip named by a data file, as GameMgr's sounds are. SoundMgr's data loads first, as
    // in the start; it sets no volumes, so both defaults are the loadables' 0.4.
    static SoundObj Hit()
    {
        // Drains the loading enumerator; the body is empty because only finishing the load
        // matters.
        foreach (VoidType step in Loading.LoadableMgr.Instance.loadTypeInBackground(typeof(SoundMgr))) { }
        SoundMgr.Instance.init();
        var json = Util.Json.Parse("{\"N\":\"hit\",\"P\":\"Assets/Resources/Sound/hit.wav\"}");
        return (SoundObj)LoadableSoundObj.FromJson(json, false).getValue();
    }

    // Takes the newest channel's source out of the way of GameObject.Find, under a name of its own.
    static AudioSource Channel(string name)
    {
        GameObject go = GameObject.Find("SoundChannel");
        // Null when no unrenamed channel exists, meaning the last play call started nothing.
        if (go == null) return null;
        go.name = name;
        return go.GetComponent<AudioSource>();
    }

    [Fact]
    public void SoundEffectsPlayOnFreeChannels()
    {
        SoundObj hit = Hit();
        SoundMgr mgr = SoundMgr.Instance;
        mgr.playSound(hit, 5);
        AudioSource first = Channel("first");
        Assert.True(first.isPlaying);
        // 0.4 is the default SFX volume; the priority is the 5 that was passed in.
        Assert.Equal((0.4f, 5), (first.volume, first.priority));
        mgr.playSound(hit);
        // The same clip played again in the same frame is refused and gets no channel.
        Assert.Null(Channel("refused"));
        Player.Step(0.1f);
        // After 0.1 s of player time the same clip is accepted again.
        mgr.playSound(hit);
        AudioSource second = Channel("second");
        mgr.setSfxVolume(0.5f);
        // The new SFX volume applies to channels already playing, taking both from 0.4 to 0.2.
        Assert.Equal((0.5f, 0.2f, 0.2f), (mgr.getSfxVolume(), first.volume, second.volume));
        SoundId id = mgr.playInterruptableSound(hit, true, 7);
        AudioSource looping = Channel("looping");
        Assert.Equal(7, looping.priority);
        // Stopping does not end the sound at once: it still plays after 0.1 s and its channel is
        // destroyed only after a further 0.2 s.
        mgr.stopInterruptableSound(id);
        mgr.update(0.1f);
        Assert.True(looping.isPlaying);
        Assert.True(first);
        mgr.update(0.2f);
        Assert.False(looping);
        // By now first has played its full second and is freed, while second, started 0.1 s later,
        // is kept.
        Player.Step(0.95f);
        mgr.update(0.1f);
        Assert.False(first);
        Assert.True(second);
        // An interruptable sound that plays to its end is freed without being stopped.
        mgr.playInterruptableSound(hit);
        AudioSource once = Channel("once");
        // A full second plays the clip out, and the next update destroys its channel.
        Player.Step(1f);
        mgr.update(0.1f);
        Assert.False(once);
    }

    [Fact]
    public void MusicPlaysFadesAndStops()
    {
        SoundObj hit = Hit();
        SoundMgr mgr = SoundMgr.Instance;
        var events = new List<MusicEventType>();
        // The listener collects music events in the order they fire.
        mgr.addMusicEventListener(events.Add);
        SoundId id = mgr.playMusic(hit);
        AudioSource music = Channel("music");
        // Music starts silent and fades in.
        Assert.Equal(0f, music.volume);
        mgr.playMusic(hit);
        // Playing music that is already playing starts no second channel.
        Assert.Null(Channel("again"));
        // Music not loaded yet waits in the queue and does not start.
        mgr.playMusic(new SoundObj("theme"));
        mgr.update(1f);
        // The fade-in climbs 0.08 a second, so one second gives 0.08.
        Assert.Equal(0.08f, music.volume, 4);
        mgr.update(10f);
        // The fade stops at the music volume, 0.4.
        Assert.Equal(0.4f, music.volume);
        mgr.setMusicVolume(0.5f);
        Assert.Equal((0.5f, 0.2f), (mgr.getMusicVolume(), music.volume));
        Player.Step(2.5f);
        // 2.5 s of play on the looping one-second clip reads back as position 0.5.
        Assert.Equal(0.5f, mgr.getMusicPosition(id), 4);
        mgr.stopMusic(id);
        mgr.update(0.25f);
        // stopMusic fades out instead of cutting off: 0.25 s takes the volume from 0.2 to 0.1, and
        // no STOPPED event has fired yet.
        Assert.Equal(0.1f, music.volume, 4);
        Assert.Equal(new[] { MusicEventType.STARTED }, events);
        // Silenced while fading out, it still ends.
        mgr.setMusicVolume(0f);
        mgr.update(0.25f);
        Assert.False(music);
        // A stopped and freed music id reads position 0.
        Assert.Equal(0f, mgr.getMusicPosition(id));
        // Played without looping, it ends by itself after one second and fires ENDED, unlike the
        // stopped one, which fired STOPPED.
        SoundId ended = mgr.playMusic(hit, false, 0f, false);
        Player.Step(1f);
        mgr.update(0.1f);
        Assert.Equal(new[] { MusicEventType.STARTED, MusicEventType.STOPPED, MusicEventType.STARTED, MusicEventType.ENDED }, events);
        Assert.Equal(0f, mgr.getMusicPosition(ended));
    }

    [Fact]
    public void QueuedMusicStartsOnceLoaded()
    {
        SoundObj hit = Hit();
        SoundMgr mgr = SoundMgr.Instance;
        SoundObj song = new SoundObj("hit"), intro = new SoundObj("hit"), dropped = new SoundObj("hit");
        // ToString gives the resource path, "Sound/" followed by the name.
        Assert.Equal("Sound/hit", song.ToString());
        // theme never loads and stays queued for the whole test.
        SoundId theme = mgr.playMusic(new SoundObj("theme"));
        // The third argument is the start position, read back below as 0.5 for song and 0.25 for
        // the intro pair.
        SoundId id = mgr.playMusic(song, false, 0.5f, false);
        SoundId pair = mgr.playMusic(intro, hit, false, 0.25f);
        // dropped is queued and stopped at once, so loading it later must not start a channel.
        mgr.stopMusic(mgr.playMusic(dropped, true));
        song.startAsyncLoad();
        intro.startAsyncLoad();
        dropped.startLoad();
        Player.Step();
        mgr.update(0.1f);
        Assert.Equal((0.5f, 0.25f), (mgr.getMusicPosition(id), mgr.getMusicPosition(pair)));
        mgr.stopMusic(id);
        mgr.stopMusic(pair);
        mgr.stopMusic(theme);
        mgr.update(1f);
        Assert.Null(Channel("dropped"));
    }
}
