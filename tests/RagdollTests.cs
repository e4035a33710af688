using System.Collections.Generic;
using System.Linq;
using Collision;
using Math;
using Ragdoll;
using Scene;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RagdollTests : System.IDisposable
{
    static readonly Vector2 Middle = new Vector2(240, 160);

    // What a test adds to the shared manager and scene, taken out again after it.
    readonly List<System.Action> undo_ = new List<System.Action>();

    public void Dispose() => undo_.ForEach(a => a());

    T Keep<T>(T o) where T : Util.IFreeable { undo_.Add(o.free); return o; }

    RagdollMgr Start(RagdollGraphicLevel level)
    {
        Stage.Up();
        RagdollMgr mgr = RagdollMgr.Instance;
        mgr.setGraphicLevel(level);
        mgr.setBounds(new AABBox(0, 480, 0, 320), SceneType.COMBAT);
        return mgr;
    }

    static float Dist(Vector2 a, Vector2 b) => (a - b).magnitude;

    static Mesh Mesh() => GameObject.Find("RagdollMgr").GetComponent<MeshFilter>().mesh;

    // Each particle's triangle has its last two corners either side of the particle.
    static List<Vector2> Positions()
    {
        RagdollMgr.Instance.render(0, 0);
        Vector3[] v = Mesh().vertices;
        return Mesh().triangles.Where((_, i) => i % 3 == 0).Select(i => (Vector2)(v[i + 1] + v[i + 2]) * 0.5f).ToList();
    }

    [Fact]
    public void BurstsEmitUnderQualityLimits()
    {
        RagdollMgr mgr = Start(RagdollGraphicLevel.NONE);
        var burst = new RagdollParticleType(new Range(4, 4), new Range(100, 100), Color.white);
        Assert.Equal(0, Keep(mgr.createRagdollParticleObject(burst, Middle)).getTotalParticles());
        mgr.setGraphicLevel(RagdollGraphicLevel.MID);
        RagdollParticleObject o = Keep(mgr.createRagdollParticleObject(burst, Middle));
        Assert.Equal((4, 0, 75.1f), (o.getTotalParticles(), o.getParticleCount(), o.getDurationLeft()));
        RagdollParticleObject cut = Keep(mgr.createRagdollParticleObject(burst, Middle));
        mgr.updateGraphics(0.06f);
        Assert.Equal(2, o.getParticleCount());
        // Finished early, a burst emits nothing more.
        cut.finish();
        mgr.updateGraphics(0.5f);
        Assert.Equal((4, 2), (o.getParticleCount(), cut.getParticleCount()));
        cut.free();
        // Finishing after the emission keeps the time reached.
        o.finish();
        Assert.Equal(74.54f, o.getDurationLeft(), 3);
        Assert.False(o.isFinished());
        // A burst emitted during one long frame: each particle moves on from its slot at its speed.
        RagdollParticleObject late = Keep(mgr.createRagdollParticleObject(burst, Middle));
        mgr.updateGraphics(1f);
        Assert.All(Positions().Skip(4), p => Assert.InRange(Dist(p, Middle), 85f, 103f));
        // LOW halves the bursts to 300 each, keeps 500 particles at most, taking them first from the
        // bursts due to end soonest, and fades all but 250.
        mgr.setGraphicLevel(RagdollGraphicLevel.LOW);
        var big = new RagdollParticleType(new Range(600, 600), new Range(100, 100), Color.white);
        var all = new[] { o, late, Keep(mgr.createRagdollParticleObject(big, Middle)), Keep(mgr.createRagdollParticleObject(big, Middle)) };
        Assert.Equal(300, all[2].getTotalParticles());
        mgr.updateGraphics(0.2f);
        Assert.Equal((0, 0), (o.getParticleCount(), late.getParticleCount()));
        Assert.Equal((500, 250), (all.Sum(x => x.getParticleCount()), all.Sum(x => x.getParticlesFadingOut())));
    }

    [Fact]
    public void ParticlesMeetObstaclesBoundsAndMagnets()
    {
        RagdollMgr mgr = Start(RagdollGraphicLevel.MID);
        Assert.Equal((true, false), (mgr.insideBounds(new Vector2(10, 10)), mgr.insideBounds(new Vector2(0, 10))));
        Assert.Equal((false, true), (mgr.collidesWithBounds(new AABBox(479, 600, 0, 10)), mgr.collidesWithBounds(new AABBox(470, 600, 0, 10))));
        // Still particles spawned in the left wall, in a box, in a circle and near a magnet.
        var still = new RagdollParticleType(new Range(10, 10), new Range(0, 0), Color.white);
        RagdollObstacle box = Keep(mgr.createRagdollObstacle(new AABBox(100, 140, 100, 220)));
        box.move(new Vector2(10, 0));
        Keep(mgr.createRagdollObstacle(new CollisionCircle(new Vector2(300, 160), 20)));
        undo_.Add(mgr.createRagdollMagnet(new Vector2(400, 160), 50, 100).free);
        foreach (float x in new[] { -3f, 118f, 300f, 380f }) Keep(mgr.createRagdollParticleObject(still, new Vector2(x, 160)));
        mgr.updateGraphics(0.2f);
        mgr.updateGraphics(1f);
        List<Vector2> at = Positions();
        Assert.Equal(40, at.Count);
        Assert.All(at.Take(10), p => Assert.InRange(p.x, -0.001f, 2f));
        Assert.All(at.Skip(10).Take(10), p => Assert.Equal(110f, p.x, 3));
        Assert.All(at.Skip(20).Take(10), p => Assert.Equal(20f, Dist(p, new Vector2(300, 160)), 3));
        Assert.All(at.Skip(30), p => Assert.InRange(Dist(p, new Vector2(400, 160)), 0f, 5.01f));
    }

    [Fact]
    public void PushesPastTheSpeedLimitKeepIt()
    {
        RagdollMgr mgr = Start(RagdollGraphicLevel.MID);
        var one = new RagdollParticleType(new Range(1, 1), new Range(0, 0), Color.white);
        foreach (Vector2 at in new[] { new Vector2(100, 100), new Vector2(300, 100), new Vector2(420, 250) }) Keep(mgr.createRagdollParticleObject(one, at));
        mgr.updateGraphics(0.2f);
        // A cone across the 0/360 seam, a push all round and an area push each take a still particle
        // to 250 plus the root of the rest, a tail of about 0.87 + 265/65.
        mgr.applyForcePush(new Vector2(0, 110), 150, 1000, 10, 30);
        mgr.applyForcePush(new Vector2(300, 100), 50, 400);
        mgr.applyForcePush(new CollisionCircle(new Vector2(420, 250), 50), 400);
        mgr.render(0, 0);
        Vector3[] v = Mesh().vertices;
        Assert.All(new[] { 0, 3, 6 }, i => Assert.InRange(Dist(v[i], (Vector2)(v[i + 1] + v[i + 2]) * 0.5f), 4.7f, 5.1f));
    }

    [Fact]
    public void AllParticlesDrawAsOneMesh()
    {
        RagdollMgr mgr = Start(RagdollGraphicLevel.MID);
        SceneMgr.Instance.showViewport(ViewportType.COMBAT_AREA);
        undo_.Add(() => SceneMgr.Instance.hideViewport(ViewportType.COMBAT_AREA));
        var pair = new RagdollParticleType(new Range(2, 2), new Range(100, 100), Util.ColorUtil.RED);
        RagdollParticleObject fading = Keep(mgr.createRagdollParticleObject(pair, new Vector2(100, 100)));
        Keep(mgr.createRagdollParticleObject(pair, new Vector2(300, 200)));
        mgr.updateGraphics(0.2f);
        SceneMgr.Instance.updateGraphics(0.2f);
        Vector3[] v = Mesh().vertices;
        // The vertex arrays only grow, so earlier bursts leave unused room after the 12 in use.
        Assert.Equal(Enumerable.Range(0, 12), Mesh().triangles);
        Assert.All(Mesh().colors32.Take(12), c => Assert.Equal((255, 0, 0, 255), (c.r, c.g, c.b, c.a)));
        // The tail grows with speed (100 here) and the triangle is one unit wide.
        Assert.Equal(0.866f + 100f / 65f, Dist(v[0], (Vector2)(v[1] + v[2]) * 0.5f), 3);
        Assert.Equal(1f, Dist(v[1], v[2]), 3);
        Assert.InRange(Dist(v[9], new Vector2(300, 200)), 0f, 20f);
        fading.fadeParticlesOut(2);
        mgr.updateGraphics(0.25f);
        SceneMgr.Instance.updateGraphics(0.25f);
        Assert.Equal(new byte[] { 127, 127, 127, 127, 127, 127, 255, 255, 255, 255, 255, 255 }, Mesh().colors32.Take(12).Select(c => c.a));
    }
}
