/*
 * Tests SceneMgr's draw order, viewports, cameras and debug shapes against the engine that Stage
 * starts once. Probe is a scene object whose render only appends its name to a shared log, so
 * Frame can return one frame's draw order as a comma-joined string. Each test registers probes or
 * moves a camera, runs updateGraphics and asserts on the log, renderer sorting orders, camera
 * positions or scene membership. At the end each test frees its probes or resets the camera and
 * bounds, because SceneMgr is a singleton shared by the "Engine" collection.
 */
using System.Collections.Generic;
using Glitch;
using Math;
using Scene;
using UnityEngine;
using Util;
using Xunit;

// The engine in game mode with its scenes: the project's layers registered (as the project
// settings would), the engine initialised at 480x320 and SceneMgr built, once per run.
static class Stage
{
    // The engine, scenes and managers as the start path leaves them, once per run.
    static Stage() => Started.Run();

    /// <summary>
    /// Up is empty; calling it touches Stage, so the static constructor (and with it Started.Run)
    /// has run before any test body.
    /// </summary>
    public static void Up() { }
}

class Probe : SceneObject
{
    /// <summary>
    /// Static and shared by every Probe; the test constructor and Frame clear it, so it holds only
    /// the names from the latest frame.
    /// </summary>
    public static readonly List<string> Log = new List<string>();
    readonly string name_;
    readonly SpriteRenderer renderer_;

    public Probe(string name, SceneType type, ZGroup group, int z) : base(type, group, z)
    {
        name_ = name;
        var go = new GameObject(name, typeof(SpriteRenderer));
        renderer_ = go.GetComponent<SpriteRenderer>();
        // Hands the GameObject to the SceneObject base; Order then reads the sorting order the
        // scene gives this object's renderer.
        setGameObjRef(go);
    }

    public int Order => renderer_.sortingOrder;
    /// <summary>
    /// Nothing is drawn, so the log order is exactly the order in which SceneMgr calls render.
    /// </summary>
    public override void render(int offsetX, int offsetY) => Log.Add(name_);
    public override object Clone() => this;
}

[Collection("Engine")]
public class SceneTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test: the engine is
    /// started if needed and the log starts empty.
    /// </summary>
    public SceneTests() { Stage.Up(); Probe.Log.Clear(); }

    static string Frame()
    {
        Probe.Log.Clear();
        // Advances graphics by one short step and returns the names rendered in that step, in call
        // order.
        SceneMgr.Instance.updateGraphics(0.016f);
        return string.Join(",", Probe.Log);
    }

    [Fact]
    public void LayersDrawInZGroupAndZOrderThroughVisibleViewports()
    {
        var a = new Probe("A", SceneType.WINDOWS, ZGroup.DEFAULT, 5);
        var b = new Probe("B", SceneType.WINDOWS, ZGroup.DEFAULT, 1);
        var c = new Probe("C", SceneType.WINDOWS, ZGroup.DEFAULT, 3);
        var d = new Probe("D", SceneType.WINDOWS, ZGroup.BACKGROUND, 100);
        var e = new Probe("E", SceneType.COMBAT, ZGroup.DEFAULT, 0);
        foreach (var p in new[] { a, b, c, d, e }) SceneMgr.Instance.addSceneObject(p);
        // No viewport is shown yet, so nothing renders.
        Assert.Equal("", Frame());

        SceneMgr.Instance.showViewport(ViewportType.WINDOWS);
        // Once WINDOWS is shown, the BACKGROUND probe D draws first despite its z of 100, then the
        // DEFAULT probes by ascending z (B 1, C 3, A 5); the COMBAT probe E does not draw in this
        // viewport.
        Assert.Equal("D,B,C,A", Frame());
        // Sorting orders are numbered from 0 in the same order as the drawing.
        Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { d.Order, b.Order, c.Order, a.Order });

        a.setZIndex(0);
        Assert.Equal(0, a.getZIndex());
        // Setting A's z to 0 puts it ahead of B (z 1) within DEFAULT.
        Assert.Equal("D,A,B,C", Frame());
        b.setVisible(false);
        // Invisible objects are skipped when drawing.
        Assert.Equal("D,A,C", Frame());
        // Sorting orders are renumbered over the drawn objects only, so A and C move down one
        // place.
        Assert.Equal(new[] { 0, 1, 2 }, new[] { d.Order, a.Order, c.Order });

        SceneMgr.Instance.removeSceneObject(c);
        // Removing an object that is already out of the scene does not throw.
        SceneMgr.Instance.removeSceneObject(c);
        Assert.False(c.inScene());
        Assert.Equal("D,A", Frame());
        // Adding an object that is already in the scene throws.
        Assert.Throws<System.Exception>(() => SceneMgr.Instance.addSceneObject(a));

        // WINDOWS has now been shown twice, and one hide leaves it visible while a second hides
        // it, so show and hide calls are counted.
        SceneMgr.Instance.showViewport(ViewportType.WINDOWS);
        SceneMgr.Instance.hideViewport(ViewportType.WINDOWS);
        Assert.True(SceneMgr.Instance.isViewportVisible(ViewportType.WINDOWS));
        SceneMgr.Instance.hideViewport(ViewportType.WINDOWS);
        Assert.False(SceneMgr.Instance.isViewportVisible(ViewportType.WINDOWS));
        Assert.Equal("", Frame());
        // c was removed and is not freed here; the other four are freed so no later test draws
        // them.
        foreach (var p in new[] { a, b, d, e }) p.free();
    }

    [Fact]
    public void CamerasMoveWithinBoundsAndConvertScreenAndViewportSpace()
    {
        Scene.Camera cam = SceneMgr.Instance.getCamera(ViewportType.MENU);
        cam.moveTo(new Vector2(100, 100));
        Assert.Equal(new Vector2(100, 100), cam.getPosition());
        AABBox view = cam.getView();
        // The view is 480x320 centred on the camera: 100±240 gives -140..340 and 100±160 gives
        // -60..260.
        Assert.Equal(new[] { -140f, 340f, -60f, 260f }, new[] { view.l_, view.r_, view.t_, view.b_ });

        SceneMgr.Instance.setCameraBounds(ViewportType.MENU, new AABBox(0, 1000, 0, 1000));
        // Bounds clamp the centre so the whole view stays inside them: the smallest allowed centre
        // is (240, 160), so (100, 100) moves there.
        Assert.Equal(new Vector2(240, 160), cam.getPosition());
        cam.move(new Vector2(10, 10));   // on from where the clamp left it
        Assert.Equal(new Vector2(250, 170), cam.getPosition());
        cam.moveTo(new Vector2(500, 500));
        // With the camera at (500, 500) the view's top-left is (260, 340), so toViewportSpace
        // turns (10, 20) into (270, 360) and fromViewportSpace reverses it.
        Assert.Equal(new Vector2(270, 360), SceneMgr.Instance.toViewportSpace(new Vector2(10, 20), ViewportType.MENU));
        Assert.Equal(new Vector2(10, 20), SceneMgr.Instance.fromViewportSpace(new Vector2(270, 360), ViewportType.MENU));

        SceneMgr.Instance.setCameraBounds(ViewportType.MENU, new AABBox(0, 400, 0, 1000));
        // Bounds 400 wide are narrower than the 480-wide view, so x is held at the bounds' centre
        // 200, while y 500 already lies within 160..840.
        Assert.Equal(new Vector2(200, 500), cam.getPosition());
        Assert.True(SceneMgr.Instance.isInsideViewport(new Vector2(10, 20), ViewportType.MENU));
        // An x of 480 is at the viewport's width and counts as outside.
        Assert.False(SceneMgr.Instance.isInsideViewport(new Vector2(480, 10), ViewportType.MENU));

        // A shake moves the view for a while and then dies out.
        SceneMgr.Instance.showViewport(ViewportType.MENU);
        cam.shake(10f);
        SceneMgr.Instance.updateGraphics(0.05f);
        Assert.NotEqual(new Vector2(200, 500), cam.getPosition());
        SceneMgr.Instance.updateGraphics(0.1f);
        Assert.Equal(new Vector2(200, 500), cam.getPosition());
        SceneMgr.Instance.hideViewport(ViewportType.MENU);
        // Resets bounds and position so later tests find the MENU camera unbounded at (240, 160).
        SceneMgr.Instance.setCameraBounds(ViewportType.MENU, AABBox.UNLIMITED);
        cam.moveTo(new Vector2(240, 160));
    }

    [Fact]
    public void DebugShapesStayForTheirTimeThenLeaveTheScene()
    {
        SceneObject s = new Probe("P", SceneType.MENU, ZGroup.DEFAULT, 0);
        // draw takes the object by ref, moves it into the Debug z-group and keeps it in the scene
        // for 0.5 s.
        DebugDrawer.Instance.draw(ref s, 0.5f);
        Assert.Equal("Debug", s.getZGroup().name_);
        var inScene = new List<bool>();
        for (int i = 0; i < 4; i++)
        {
            SceneMgr.Instance.updateGraphics(0.2f);
            inScene.Add(s.inScene());
        }
        // After 0.2, 0.4 and 0.6 s it is still in the scene and after 0.8 s it is gone, so removal
        // happens on the update after the one in which its time runs out.
        Assert.Equal(new[] { true, true, true, false }, inScene);

        SceneObject once = new Probe("Q", SceneType.MENU, ZGroup.DEFAULT, 0);
        // With no duration given, the shape stays for one update and leaves on the next.
        DebugDrawer.Instance.draw(ref once);
        SceneMgr.Instance.updateGraphics(0.2f);
        Assert.True(once.inScene());
        SceneMgr.Instance.updateGraphics(0.2f);
        Assert.False(once.inScene());
    }
}
