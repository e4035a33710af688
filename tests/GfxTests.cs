/*
 * Exercises the graphics layer. Composite Graphics pass alpha and position to their children and
 * tell FINISHED listeners on free. Other tests cover texture size and loop timing, VectorArt and
 * TiledGraphic meshes, word wrapping in Text, particle systems and emitters, and picking a prefab
 * by screen height from a temporary Resources folder. The last two load graphic and font data
 * through LoadableMgr and draw collision shapes as debug graphics. Meshes are compared through
 * Xy's "x,y" strings, and every test frees the graphics it makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Collision;
using GameUtil;
using Gfx;
using Loading;
using Math;
using Scene;
using UnityEngine;
using Util;
using Xunit;

[Collection("Engine")]
public class GfxTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so Stage.Up runs before every test.
    /// </summary>
    public GfxTests() { Stage.Up(); }

    static Mesh MeshOf(GameObject go) => go.GetComponent<MeshFilter>().sharedMesh;
    /// <summary>
    /// Up to three decimals with trailing zeros dropped, so 9.4950 prints as 9.495 and 1.0 as 1.
    /// </summary>
    static string Xy(Mesh m) => string.Join(" ", m.vertices.Select(v => $"{v.x:0.###},{v.y:0.###}"));

    [Fact]
    public void CompositeGraphicPassesAlphaAndMovesAndTellsFinishedOnceOnFree()
    {
        Graphic g = Graphic.DUMMY;

        // A composite passes its alpha and moves on to its (cloned) children.
        Graphic child = Graphic.DUMMY;
        child.setAlpha(0.8f);
        var p = new Graphic(child, Graphic.DUMMY);
        p.setAlpha(0.5f);
        // Alphas multiply down the tree: the composite 0.5, the child 0.8 × 0.5 = 0.4, and the
        // second child 1 × 0.5.
        Assert.Equal(new[] { 0.5f, 0.4f, 0.5f }, p.gameObj_.GetComponentsInChildren<SpriteRenderer>(true).Select(r => r.color.a));
        p.moveTo(new Vector2(10, 0));
        Assert.Equal(new Vector3(10, 0, 0), p.gameObj_.GetComponentsInChildren<SpriteRenderer>(true)[1].transform.position);

        var calls = new List<string>();
        Action<GraphicEventType, bool> cb = (type, fired) => calls.Add(type.name_ + fired);
        // A listener added twice is kept twice and one remove drops one copy, while removing a
        // listener never added changes nothing. Then "once" removes itself during dispatch without
        // stopping cb's second copy, so free reports FINISHED, not fired, twice.
        g.addEventListener(cb, GraphicEventType.FINISHED);
        g.addEventListener(cb, GraphicEventType.FINISHED);
        g.removeEventListener(cb, GraphicEventType.FINISHED);
        g.removeEventListener((t, f) => { }, GraphicEventType.FINISHED);
        Action<GraphicEventType, bool> once = null;
        once = (type, fired) => g.removeEventListener(once, type);
        g.addEventListener(once, GraphicEventType.FINISHED);
        g.addEventListener(cb, GraphicEventType.FINISHED);
        g.free();
        Assert.Equal(new[] { "FinishedFalse", "FinishedFalse" }, calls);
        p.free();
        child.free();
    }

    [Fact]
    public void GraphicShowsItsTextureAndFinishesItsLoopInTime()
    {
        var g = new Graphic(new Texture2D(64, 32, TextureFormat.ARGB32, false));
        Assert.Equal(new[] { 64f, 32f }, new[] { g.width_, g.height_ });

        // A looping clip of 1 s at 0.25 s has 0.75 s left: to end within 0.5 s it plays at 1.5.
        var state = (AnimationState)Activator.CreateInstance(typeof(AnimationState), true);
        state.length = 1f;
        state.time = 1.25f;
        var states = (List<AnimationState>)typeof(Animation).GetField("states_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(g.gameObj_.AddComponent<Animation>());
        states.Add(state);
        g.finishInTime(0.5f);
        // 0.75 s left over 0.5 s gives speed 0.75 / 0.5 = 1.5.
        Assert.Equal(1.5f, state.speed, 3);

        // Setting a graphic without keeping settings keeps the new graphic's own position.
        var so = new GraphicSceneObject(g, SceneType.MENU, new Vector2(10, 0));
        Graphic other = Graphic.DUMMY;
        other.moveTo(new Vector2(1, 2));
        so.setGraphic(other);
        Assert.Equal(new Vector2(1, 2), so.getPosition());
        so.free();
        other.free();
        g.free();
    }

    [Fact]
    public void VectorArtMeshesForRectangleCircleAndShape()
    {
        var rect = new VectorArt(0, 10, 0, 10, ColorUtil.RED, 2f);
        Mesh border = MeshOf(rect.gameObj_);
        // A 2-wide border straddles the rectangle's edge, 1 out and 1 in, as an outer/inner pair
        // at each corner. Eight vertices give 24 indices, or two triangles per side.
        Assert.Equal("-1,-1 1,1 11,-1 9,1 11,11 9,9 -1,11 1,9", Xy(border));
        Assert.Equal(24, border.triangles.Length);
        Assert.Equal(new[] { 1, 0, 2, 1, 2, 3 }, border.triangles.Take(6));

        var filled = new VectorArt(0, 10, 0, 10, ColorUtil.RED, 2f, ColorUtil.BLUE);
        // The fill is inset by half the border width, to 1..9.
        Assert.Equal("1,1 9,1 9,9 1,9", Xy(MeshOf(filled.gameObj_)));
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, MeshOf(filled.gameObj_).triangles);
        // The border becomes the single child and has the same mesh as the unfilled rectangle.
        Transform rim = filled.gameObj_.transform.Cast<Transform>().Single();
        Assert.Equal(Xy(border), Xy(MeshOf(rim.gameObject)));

        var circle = new VectorArt(Vector2.zero, 10f, ColorUtil.RED, 1f);
        Mesh ring = MeshOf(circle.gameObj_);
        // Inner and outer vertices in pairs: 62 vertices and 186 indices, or 62 triangles.
        Assert.Equal(62, ring.vertexCount);
        Assert.Equal(186, ring.triangles.Length);
        Assert.StartsWith("9.495,0 10.505,0 ", Xy(ring));

        var line = new VectorArt(new List<Vector2> { new Vector2(0, 0), new Vector2(10, 0) }, false, ColorUtil.RED, 2f);
        // An open line is widened 1 to each side of its path.
        Assert.Equal("0,-1 0,1 10,-1 10,1", Xy(MeshOf(line.gameObj_)));
        Assert.Equal(new[] { 0, 1, 3, 0, 2, 3 }, MeshOf(line.gameObj_).triangles);

        // Throws with both colours clear, and also for a path of one point.
        Assert.Throws<Exception>(() => new VectorArt(0, 10, 0, 10, ColorUtil.CLEAR, 0f, ColorUtil.CLEAR));
        Assert.Throws<Exception>(() => new VectorArt(new List<Vector2> { Vector2.zero }, ColorUtil.RED, 1f));
        foreach (var v in new[] { rect, filled, circle, line }) v.free();
    }

    [Fact]
    public void TiledGraphicRepeatsItsTextureAcrossTheBox()
    {
        var mat = new Material(Shader.Find("Sprites/Default")) { mainTexture = new Texture2D(64, 64, TextureFormat.ARGB32, false) };
        var tiled = new TiledGraphic(new AABBox(0, 256, 0, 128), mat, 2f);
        // Repeats are the box size over texture size times scale: 256 / (64 × 2) = 2 across and
        // 128 / 128 = 1 down.
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(0, 1) }, MeshOf(tiled.gameObj_).uv);
        tiled.free();

        // Both halves of a two-point line wind the same way, so a culling material draws both.
        var line = new TiledGraphic(new List<Vector2> { new Vector2(0, 0), new Vector2(10, 0) }, mat, 2f);
        Mesh m = MeshOf(line.gameObj_);
        // The sign of the cross product tells a triangle's winding, which both halves of the line
        // must share.
        Func<int, bool> wind = t =>
        {
            Vector3 a = m.vertices[m.triangles[t]], b = m.vertices[m.triangles[t + 1]], c = m.vertices[m.triangles[t + 2]];
            return (b.x - a.x) * (c.y - a.y) > (b.y - a.y) * (c.x - a.x);
        };
        Assert.Equal(wind(0), wind(3));
        line.free();
    }

    [Fact]
    public void TextWrapsWordsToItsWidth()
    {
        // The stand-in's TextMesh is 0.05 font units per character: at size 10 (font size 40) and
        // the text's scale of 3, "aa" is 12 wide and a space 6.
        var text = new Text("aa bb cc dd", new Font(), 10, Color.white, TextAlignment.Left, 40f);
        TextMesh mesh = text.gameObj_.GetComponent<TextMesh>();
        Assert.Equal("aa bb\ncc dd", mesh.text);
        Assert.Equal(2, text.getLineCount());
        Assert.Equal(40, mesh.fontSize);
        Assert.Equal(TextAnchor.MiddleLeft, mesh.anchor);
        // Text with its own newline is kept as given and counted as two lines.
        text.setText("a\nb c");
        Assert.Equal("a\nb c", mesh.text);
        Assert.Equal(2, text.getLineCount());

        // With no width given, nothing wraps.
        var unwrapped = new Text("aa bb cc dd", new Font(), 10, Color.white);
        Assert.Equal(1, unwrapped.getLineCount());
        text.free();
        unwrapped.free();
    }

    static ParticleType Sparks(ParticleEmitter em) =>
        new ParticleType("Sparks", em, Math.Range.SHRINK, false, 0.25f, 10f, new Math.Range(10, 10), new Math.Range(0.5f, 0.5f), Graphic.DUMMY);

    [Fact]
    public void ParticleSystemEmitsForItsGroupAndFinishesOnce()
    {
        var em = new ParticleEmitterPoint(false, Vector2.zero, new Math.Range(10, 10), new Math.Range(0, 0), new Math.Range(0, 0));
        ParticleType pt = Sparks(em);
        var ps = new ParticleSystem(pt);
        // Finishing does not change the time left, while a time ratio of 2 halves it to 0.375.
        Assert.Equal(0.75f, ps.getTimeToFinishLoop());
        ps.finish();
        Assert.Equal(0.75f, ps.getTimeToFinishLoop());
        ps.setTimeRatio(2f);
        Assert.Equal(0.375f, ps.getTimeToFinishLoop());
        ps.setTimeRatio(1f);

        var so = new GraphicSceneObject(ps, SceneType.MENU);
        var calls = new List<bool>();
        Action<GraphicEventType, bool> once = null;
        // Removes itself on the first FINISHED, so only the second listener records whether the
        // event fired.
        once = (t, fired) => so.removeEventListener(once, t);
        so.addEventListener(once, GraphicEventType.FINISHED);
        so.addEventListener((t, fired) => calls.Add(fired), GraphicEventType.FINISHED);
        GraphicMgr.Instance.setGraphicGroup(GraphicGroup.PAUSE);
        // Under the PAUSE group even 5 s of updates do not advance the system.
        GraphicMgr.Instance.update(5f);
        Assert.False(so.isFinished());
        GraphicMgr.Instance.setGraphicGroup(GraphicGroup.DEFAULT);
        GraphicMgr.Instance.update(0.25f);
        Assert.Equal(2, so.gameObjRef_.transform.childCount);
        GraphicMgr.Instance.update(0.3f);
        Assert.Equal(2, so.gameObjRef_.transform.childCount);   // live particles stay under the system
        Assert.False(so.isFinished());
        Assert.Empty(calls);
        // DEFAULT updates total .25 + .3 = .55 s, still short of .75. The third brings .75 and one
        // FINISHED that fired.
        GraphicMgr.Instance.update(0.2f);
        Assert.True(so.isFinished());
        Assert.Equal(new[] { true }, calls);
        so.free();
        ps.free();
    }

    [Fact]
    public void OuterShapeEmitterSpawnsOnTheOutline()
    {
        var outline = new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(0, 1) };
        var em = new ParticleEmitterOuterShape(outline, false, Vector2.zero, new Math.Range(0, 0), new Math.Range(0, 0));
        for (int i = 0; i < 200; i++)
        {
            Vector2 pos = em.emit(Graphic.DUMMY, 1f, 1f).pos_;
            // Each of 200 emissions lands on one of the rectangle's four edges and inside its 2x1
            // box.
            bool onEdge = Mathf.Abs(pos.x) < 1e-4f || Mathf.Abs(pos.x - 2) < 1e-4f || Mathf.Abs(pos.y) < 1e-4f || Mathf.Abs(pos.y - 1) < 1e-4f;
            Assert.True(onEdge && pos.x > -1e-4f && pos.x < 2.0001f && pos.y > -1e-4f && pos.y < 1.0001f, pos.ToString());
        }
    }

    [Fact]
    public void ResDependentGraphicPicksTheAssetForTheScreenHeight()
    {
        // A unique temporary folder, deleted in the finally block.
        string root = Path.Combine(Path.GetTempPath(), "gfx-res-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "Prefabs"));
        // Empty files are enough, since loading a GameObject only needs a file with the stem's
        // name to exist.
        File.WriteAllText(Path.Combine(root, "Prefabs", "IconLow.prefab"), "");
        File.WriteAllText(Path.Combine(root, "Prefabs", "IconHigh.prefab"), "");
        const string json = "{\"T\":\"Loading.LoadableObjectBase\",\"V\":{\"N\":\"\",\"T\":\"Gfx.ResDependentGraphic\",\"P\":[" +
            "{\"T\":\"Gfx.LoadableResDependentGameObject\",\"V\":{\"N\":\"Graphic\",\"LP\":\"Assets/Resources/Prefabs/IconLow.prefab\",\"HP\":\"Assets/Resources/Prefabs/IconHigh.prefab\"}}]}}";
        // Points resource loading at the temporary folder instead of searching for
        // Assets/Resources.
        UnityEngine.StandIn.Player.ResourcesRoot = root;
        var names = new List<string>();
        try
        {
            // 320 and 749 pick the low prefab and 750 the high one, so the switch lies between 749
            // and 750.
            foreach (int height in new[] { 320, 749, 750 })
            {
                Screen.height = height;
                var g = (ResDependentGraphic)Loadable.FromJson(Json.Parse(json), false).getValue();
                names.Add(g.gameObj_.name);
                g.free();
            }
        }
        finally
        {
            // Restores the screen height and resource root even when an assertion fails.
            Screen.height = 320;
            UnityEngine.StandIn.Player.ResourcesRoot = null;
            Directory.Delete(root, true);
        }
        Assert.Equal(new[] { "IconLow(Clone)", "IconLow(Clone)", "IconHigh(Clone)" }, names);
    }

    [Fact]
    public void GraphicAndFontDataLoadThroughLoadableMgr()
    {
        foreach (Type type in new[] { typeof(GraphicMgr), typeof(FontMgr) })
        {
            // Draining each enumerator runs that type's background load to its end.
            foreach (VoidType step in LoadableMgr.Instance.loadTypeInBackground(type)) { }
        }
        Assert.NotNull(FontMgr.DROID);
        Assert.NotNull(FontMgr.RECKENER_BOLD);
    }

    [Fact]
    public void CollisionShapesBecomeDebugGraphics()
    {
        var c = new CollisionCircle(new Vector2(10, 20), 5);
        Graphic g = c.toGraphic(ColorUtil.RED);
        Assert.Equal(new Vector2(10, 20), g.getPosition());
        // A circle outline of 32 vertices and 96 indices.
        Assert.Equal(32, MeshOf(g.gameObj_).vertexCount);
        Assert.Equal(96, MeshOf(g.gameObj_).triangles.Length);

        GraphicSceneObject so = c.toSceneObject(SceneType.MENU, ColorUtil.RED, 2f, ZGroup.OVERLAY, 7.9f);
        // A z of 7.9 gives index 7.
        Assert.Equal(7, so.getZIndex());
        Assert.Same(ZGroup.OVERLAY, so.getZGroup());
        Assert.Equal(new Vector2(10, 20), so.getPosition());

        GraphicSceneObject box = new AABBox(0, 10, 0, 10).toSceneObject(SceneType.MENU, ColorUtil.RED);
        // With no width given, the outline is 1 wide and straddles the box edge by 0.5.
        Assert.StartsWith("-0.5,-0.5 0.5,0.5 10.5,-0.5", Xy(MeshOf(box.gameObjRef_)));
        // A clear colour throws here too.
        Assert.Throws<Exception>(() => new AABBox(0, 10, 0, 10).toSceneObject(SceneType.MENU, ColorUtil.CLEAR));

        // An assembly draws every child where it is, nested assemblies included.
        var nested = new CollisionShapeAssembly(new CollisionCircle(new Vector2(10, 0), 5), new CollisionCircle(new Vector2(30, 0), 5));
        var assembly = new CollisionShapeAssembly(nested, new CollisionCircle(new Vector2(100, 0), 5));
        Graphic union = assembly.toGraphic(ColorUtil.RED);
        // A nested assembly is flattened into drawings at each circle's own x.
        Assert.Equal(new[] { 10f, 30f, 100f }, union.gameObj_.GetComponentsInChildren<MeshFilter>(true).Select(f => f.transform.position.x));

        // The debug drawer shows a shape (its outline's art, active while in the scene) for its time.
        DebugDrawer.Instance.draw(new CollisionCircle(new Vector2(1, 2), 3), SceneType.MENU, ColorUtil.RED, 0.3f);
        var shown = new List<bool>();
        for (int i = 0; i < 3; i++)
        {
            SceneMgr.Instance.updateGraphics(0.2f);
            shown.Add(GameObject.Find("VArt(Clone)") != null);
        }
        // Drawn for 0.3 s, the shape is found after the first two updates of 0.2 s and gone after
        // the third.
        Assert.Equal(new[] { true, true, false }, shown);
        foreach (var o in new[] { so, box }) o.free();
        g.free();
        union.free();
    }
}
