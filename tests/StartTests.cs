/*
 * Tests the game as Started leaves it: the splash fade, the engine in MenuState with the MENU
 * viewport, the loading screen's message log and fade cover, per-frame ticking of particles and
 * music, and CameraScale. Shown gathers active TextMesh objects keyed by their text, so a test can
 * look a message up by what it says. Tests free or destroy what they create, and the camera test
 * restores Screen.height in finally.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Game;
using Gfx;
using Math;
using Scene;
using Sound;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The start as the player runs it.
[Collection("Engine")]
public class StartTests
{
    /// <summary>
    /// Runs the start path before the first test of this class.
    /// </summary>
    static StartTests()
    {
        Started.Run();
    }

    // Live texts by what they show.
    static Dictionary<string, TextMesh> Shown()
    {
        var shown = new Dictionary<string, TextMesh>();
        foreach (GameObject go in Player.Objects)
        {
            TextMesh mesh = go.GetComponent<TextMesh>();
            // A later object with the same text replaces an earlier one.
            if (go.activeSelf && mesh != null) shown[mesh.text] = mesh;
        }
        return shown;
    }

    [Fact]
    public void StartFadesTheSplashAndRunsTheEngineInMenuState()
    {
        // An alpha of 0 or below means the splash has finished fading during the start frames.
        Assert.True(GameObject.Find("Splash(Clone)").GetComponent<Renderer>().material.color.a <= 0);
        Assert.IsType<MenuState>(UnityPlayer.EngineState());
        Assert.True(SceneMgr.Instance.isViewportVisible(ViewportType.MENU));
    }

    [Fact]
    public void LoadingScreenLogsStoriesAndFadesTheCover()
    {
        TransitionMgr cover = TransitionMgr.Instance;
        // setFadedOut covers the screen at once; fadeIn then uncovers it over the 60 updates
        // below.
        cover.setFadedOut();
        Assert.True(cover.isFadedOut());
        cover.fadeIn();

        // Room for two lines of font size 10: the newest two stay, the newest at the bottom.
        var log = new MsgLog(new AABBox(10, 300, 10, 40), SceneType.OVERLAY, true, new Font(), 10, 10000);
        var story = new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "log one"),
            new LoadingMsgInfo(MsgType.WARNING, "log two"),
            new LoadingMsgInfo(MsgType.TIP, "log three"));
        // displayNext returns whether more messages remain: the third call still shows "log three"
        // but returns false.
        Assert.True(story.displayNext(log));
        Assert.True(story.displayNext(log));
        Assert.False(story.displayNext(log));
        // 60 updates of 1/60 s give both the log and the cover one second.
        for (int i = 0; i < 60; i++)
        {
            log.update(1f / 60);
            cover.update(1f / 60);
        }
        Dictionary<string, TextMesh> shown = Shown();
        // Only two lines fit, so the oldest message has been pushed out.
        Assert.False(shown.ContainsKey("log one"));
        Assert.Equal(MsgType.TIP.getColor(), shown["log three"].color);
        Assert.Equal(MsgType.WARNING.getColor(), shown["log two"].color);
        Assert.True(shown["log three"].transform.position.y > shown["log two"].transform.position.y);
        log.free();
        // free removes the log's texts from the live objects.
        Assert.False(Shown().ContainsKey("log three"));

        // Uncovered by now; fadeOut(.5f) covers it again in half a second of frames.
        Assert.False(cover.isFadedOut());
        cover.fadeOut(.5f);
        int frames = 0;
        // The 60-frame bound ends the loop if the cover never reports faded out; 0.5 s at 1/60 s
        // is 30 frames, with one frame of leeway each way.
        for (; !cover.isFadedOut() && frames < 60; frames++) cover.update(1f / 60);
        Assert.InRange(frames, 29, 31);
    }

    [Fact]
    public void RunningGameTicksParticlesAndMusicEachFrame()
    {
        var em = new ParticleEmitterPoint(true, Vector2.zero, new Math.Range(0, 0), new Math.Range(0, 0), new Math.Range(0, 0));
        var ps = new ParticleSystem(new ParticleType(em, Math.Range.SHRINK, true, 1f, 10f, new Math.Range(5, 5), new Math.Range(10, 10), Graphic.DUMMY));
        var so = new GraphicSceneObject(ps, SceneType.MENU);
        var clip = (SoundObj)LoadableSoundObj.FromJson(Util.Json.Parse("{\"N\":\"theme\",\"P\":\"Assets/Resources/Sound/hit.wav\"}"), false).getValue();
        SoundId music = SoundMgr.Instance.playMusic(clip);
        // The last "SoundChannel" object is the one playMusic just created.
        AudioSource channel = Player.Objects.Last(go => go.name == "SoundChannel").GetComponent<AudioSource>();
        // Only Player.Step is called here, so SoundMgr and the particles are ticked by the running
        // game each frame.
        for (int i = 0; i < 36; i++) Player.Step();

        // 0.048 is 0.08 × 0.6, so the 36 frames came to 0.6 s, 1/60 s each.
        Assert.Equal(0.048f, channel.volume, 4);   // fading in at 0.08 a second
        Assert.Equal(5, so.gameObjRef_.transform.childCount);
        SoundMgr.Instance.stopMusic(music);
        for (int i = 0; i < 60; i++) Player.Step();
        // Another second of frames finishes the fade-out and destroys the channel.
        Assert.False(channel);
        so.free();
        ps.free();
    }

    [Theory]
    [InlineData(320, 250f)]
    [InlineData(800, 400f)]
    [InlineData(1000, 250f)]
    public void CameraScaleSizesTheViewToTheScreenHeight(int height, float size)
    {
        int before = Screen.height;
        var go = new GameObject("Camera", typeof(UnityEngine.Camera), typeof(CameraScale));
        try
        {
            Screen.height = height;
            // One frame lets CameraScale see the new height.
            Player.Step();
            Assert.Equal(size, go.GetComponent<UnityEngine.Camera>().orthographicSize);
        }
        finally
        {
            // Restored so later tests see the height the start set.
            Screen.height = before;
            Object.Destroy(go);
        }
    }
}
