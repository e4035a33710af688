/*
 * Checks the collision library through small shapes written as text specs. It covers overlap tests
 * run both ways round, overlap depth and axis, shapes after moving, rotating and scaling, moment
 * of inertia and segment crossings. It also checks the CollisionTree broadphase, which reports
 * overlapping pairs as objects move, leave or are freed inside a callback. S parses a spec into a
 * shape and Near compares two vectors within a tolerance. The "Engine" collection keeps these
 * tests from running in parallel with the other engine tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Collision;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CollisionTests {
	// "c x y r" circle, "b x y ex ey" box, "g x y x y ..." polygon, "p x y" point, "r x1 y1 x2 y2" ray,
	// "t ax ay bx by cx cy" triangle, "a shape|shape..." assembly (";" parts an assembly inside one)
	internal static CollisionShape S(string spec) {
		// The text after "a " is split on '|' into parts, and each part has its ';' turned into
		// '|' before recursing. So "a c 20 0 1|a c 0 0 1;c 10 0 1" gives a circle plus a nested
		// assembly of two circles, and only one level of nesting can be written.
		if (spec.StartsWith("a ")) return new CollisionShapeAssembly(spec.Substring(2).Split('|').Select(p => S(p.Replace(';', '|'))).ToArray());
		// Numbers are parsed with the invariant culture so ".5" and "-2" read the same on any
		// machine, and each spec must carry as many numbers as its letter reads.
		var f = spec.Split(' ').Skip(1).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
		Vector2 V(int i) => new Vector2(f[i], f[i + 1]);
		switch (spec[0]) {
			case 'c': return new CollisionCircle(V(0), f[2]);
			// Centre then half extents: "b 5 5 2 1" below spans x 3..7 and y 4..6.
			case 'b': return new CollisionPoly(V(0), V(2));
			// Numbers are taken in x,y pairs in order, and an odd trailing number is dropped by
			// the integer division.
			case 'g': return new CollisionPoly(Enumerable.Range(0, f.Length / 2).Select(i => V(2 * i)).ToList());
			case 'p': return new CollisionPoint(V(0));
			case 'r': return new CollisionRay(V(0), V(2));
			// Any letter not matched above, 't' included, builds a triangle.
			default: return new CollisionTriangle(V(0), V(2), V(4));
		}
	}

	internal static void Near(Vector2 expected, Vector2 actual) {
		Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected}, got {actual}");
	}

	/// <summary>
	/// Circles of radius 1 at 0 and 1.5 overlap, while at 2 they only touch and count as apart. A
	/// point on a triangle edge or on a ray counts as a hit. "c 2 0 .5" spans 1.5..2.5, which falls
	/// in the gap between the assembly's circles ending at 1 and starting at 3.
	/// </summary>
	[Theory]
	[InlineData("c 0 0 1", "c 1.5 0 1", true)]
	[InlineData("c 0 0 1", "c 2 0 1", false)]
	[InlineData("b 0 0 1 1", "c 1.5 0 .6", true)]
	[InlineData("c 12.3 1.97 1", "b 10 0 2 1", false)]
	[InlineData("c 14.5 .3 .55", "t 10 0 14 0 10 1", false)]
	[InlineData("b 0 0 1 1", "b 1.5 .5 1 1", true)]
	[InlineData("b 0 0 1 1", "b 2.5 0 1 1", false)]
	[InlineData("g 0 0 4 0 4 2 0 2", "c 4.5 1 .6", true)]
	[InlineData("g 0 0 4 0 4 2 0 2", "p 4.5 1", false)]
	[InlineData("p 1 1", "t 0 0 4 0 0 4", true)]
	[InlineData("p 3 3", "t 0 0 4 0 0 4", false)]
	[InlineData("p 2 0", "t 0 0 4 0 0 4", true)]
	[InlineData("t 0 0 4 0 0 4", "t 1 1 5 1 1 5", true)]
	[InlineData("r 0 0 4 0", "r 2 -2 2 2", true)]
	[InlineData("r 0 0 4 0", "r 0 1 4 1", false)]
	[InlineData("p 12 0", "r 10 0 14 0", true)]
	[InlineData("a c 0 0 1|c 4 0 1", "c 4 .5 .2", true)]
	[InlineData("a c 0 0 1|c 4 0 1", "c 2 0 .5", false)]
	[InlineData("a c 0 0 1|c 4 0 1", "p 2 0", false)]
	public void ShapesOverlapFromEitherSide(string lhs, string rhs, bool expected) {
		Assert.Equal(expected, S(lhs).collidesWith(S(rhs)));
		Assert.Equal(expected, S(rhs).collidesWith(S(lhs)));
	}

	/// <summary>
	/// Depth is how far the shapes overlap along the reported axis. For circles at 0 and 1.5 it is
	/// 2 - 1.5 = .5. In the triangle case the two shapes span x+y of 2..6 and 0..4 along the
	/// diagonal, an overlap of 2, or 2/√2 = 1.4142. In the nested case only the circle at the
	/// origin overlaps.
	/// </summary>
	[Theory]
	[InlineData("c 0 0 1", "c 1.5 0 1", .5f, 1, 0)]
	[InlineData("c 1.5 0 .6", "b 0 0 1 1", .1f, 1, 0)]
	[InlineData("b 0 0 1 1", "b 1.5 .5 1 1", .5f, 1, 0)]
	[InlineData("p 1 1", "t 0 0 4 0 0 4", 1f, 0, 1)]
	[InlineData("c 2 .5 1", "r 0 0 4 0", .5f, 0, -1)]
	[InlineData("c 1.5 0 1", "a c 0 0 1", .5f, -1, 0)]
	[InlineData("c 1.5 0 1", "a c 20 0 1|a c 0 0 1;c 10 0 1", .5f, -1, 0)]
	[InlineData("t 3 3 -1 3 3 -1", "a t 0 0 4 0 0 4", 1.4142f, -.7071f, -.7071f)]
	public void OverlapDepthAndAxis(string lhs, string rhs, float depth, float ax, float ay) {
		// Filled through the ref argument.
		Vector2 axis = Vector2.zero;
		Assert.Equal(depth, S(lhs).getOverlap(S(rhs), ref axis), 4);
		Near(new Vector2(ax, ay), axis);
	}

	[Fact]
	public void MovedRotatedAndScaledShapesOverlapWhereTheyNowAre() {
		var box = S("b 5 5 2 1");
		// Far away at (5,5). Moved to the origin and turned 90 degrees, the box spans x -1..1 and
		// y -2..2, so the circle at (0,1.8) reaches it and the one at (1.8,0), starting at 1.5,
		// does not.
		Assert.False(box.collidesWith(S("c 0 1.8 .3")));
		box.moveTo(Vector2.zero);
		box.rotate(90);
		Assert.Equal(90, box.getOrientation(), 3);
		Assert.True(box.collidesWith(S("c 0 1.8 .3")));
		Assert.False(box.collidesWith(S("c 1.8 0 .3")));
		// Doubling gives half extents 2 and 4: radius √(4²+2²) = 4.472 and bounds -2..2 by -4..4.
		box.setScale(2);
		Assert.Equal(4.472136f, box.getRadius(), 4);
		var b = box.getBounds();
		// Rounded to four places before the exact comparison.
		Assert.Equal(new[] { -2f, 2, -4, 4 }, new[] { b.l_, b.r_, b.t_, b.b_ }.Select(v => (float)System.Math.Round(v, 4)));

		var ray = S("r 0 0 4 0");
		// At scale 2 the ray reaches past x 4.5, where the circle at 5 of radius .5 begins.
		ray.setScale(2);
		Assert.True(ray.collidesWith(S("c 5 0 .5")));

		var asm = S("a c 0 0 1|c 4 0 1");
		asm.moveTo(new Vector2(12, 0));
		Assert.True(asm.collidesWith(S("c 15.5 0 .6")));
		// The assembly's parts turn with it, so the hit moves from the x axis to above the new
		// position.
		asm.rotate(90);
		Assert.True(asm.collidesWith(S("c 12 2.5 .6")));
		Assert.False(asm.collidesWith(S("c 15.5 0 .6")));
	}

	/// <summary>
	/// The triangle's value matches b·h·(b²+h²)/36 about its centroid: 4·3·25/36 = 8.333.
	/// </summary>
	[Theory]
	[InlineData("g 0 0 0 2 4 2 6 0", 25.7778f)]
	[InlineData("t 0 0 4 0 0 3", 8.3333f)]
	public void MomentOfInertiaOfAnIrregularShape(string shape, float expected) {
		Assert.Equal(expected, S(shape).computeMomentOfInertia(), 3);
	}

	[Fact]
	public void CrossingPointOfTwoSegments() {
		// A horizontal and a vertical segment cross at (2,0), and the two diagonals of a 4x4
		// square cross at (2,2).
		Near(new Vector2(2, 0), ((CollisionRay)S("r 0 0 4 0")).getIntersectionOfCollidingRays((CollisionRay)S("r 2 -2 2 2")));
		Near(new Vector2(2, 2), ((CollisionRay)S("r 0 0 4 4")).getIntersectionOfCollidingRays((CollisionRay)S("r 0 4 4 0")));
	}

	class Obj : CollidableObject<Obj> {
		internal string name_;
		public Obj(string name, string shape) : base(S(shape)) { name_ = name; }
	}

	/// <summary>
	/// Pairs are sorted so the tree's visiting order does not matter.
	/// </summary>
	static string Pairs(CollisionTree<Obj> tree) {
		var pairs = new List<string>();
		tree.onCollisionsSelf((f, s) => pairs.Add(f.name_ + s.name_));
		return string.Join(",", pairs.OrderBy(p => p));
	}

	[Fact]
	public void TreeReportsPairsOfObjectsThatMoveOrLeave() {
		var tree = new CollisionTree<Obj>(true);
		var a = new Obj("A", "c 0 0 1");
		var b = new Obj("B", "c 1.5 0 1");
		var c = new Obj("C", "c 10 0 1");
		foreach (var o in new[] { a, b, c }) tree.addObject(o);
		// Only A and B are within 2 of each other; C at 10 is alone.
		Assert.Equal("AB", Pairs(tree));
		Assert.True(tree.hasCollision(S("c 11 0 .5")));
		Assert.False(tree.hasCollision(S("c 30 0 .5")));
		var hits = new List<string>();
		tree.onCollisions(S("c .75 0 .3"), o => hits.Add(o.name_));
		Assert.Equal("AB", string.Concat(hits.OrderBy(h => h)));
		int calls = 0;
		// Returning false stops the walk: the first call returns 1 > 1, which is false, so calls
		// stays 1 although two objects overlap.
		tree.onCondCollisions(S("c .75 0 .3"), o => ++calls > 1);
		Assert.Equal(1, calls);

		// C at 2.5 is 1 from B and 2.5 from A.
		c.moveTo(new Vector2(2.5f, 0));
		Assert.Equal("AB,BC", Pairs(tree));
		b.free();
		Assert.False(b.inBroadphase());
		Assert.Equal("", Pairs(tree));
		Assert.Equal(2, tree.getObjects().Count);
		// C moves by -2 to 0.5, within reach of A.
		c.move(new Vector2(-2, 0));
		Assert.Equal("AC", Pairs(tree));

		var d = new Obj("D", "c 0 0 1");
		tree.addObject(d);
		// An object added then removed leaves the earlier pairs as they were.
		tree.removeObject(d);
		Assert.Equal("AC", Pairs(tree));
		a.free();
		c.removeFromBroadphase();
		Assert.False(tree.hasCollision(S("c 0 0 5")));

		// a callback frees an object: its other pair is skipped, the rest are all reported
		foreach (var cond in new[] { false, true }) {
			var e = new Obj("E", "c 0 0 1");
			var f = new Obj("F", "c .5 0 1");
			var g = new Obj("G", "c 1 0 1");
			foreach (var o in new[] { e, f, g }) tree.addObject(o);
			var seen = new List<string>();
			// All three circles overlap each other, giving pairs EF, FG and EG. The first pair
			// with F frees F, so the second is skipped, while EG still comes, making two.
			Action<Obj, Obj> freeF = (p, q) => { seen.Add(p.name_ + q.name_); if (p == f || q == f) f.free(); };
			// The conditional walk returns true so that it carries on.
			if (cond) tree.onCondCollisionsSelf((p, q) => { freeF(p, q); return true; }); else tree.onCollisionsSelf(freeF);
			Assert.Equal(2, seen.Count);
			Assert.Single(seen, p => p.Contains('F'));
			// Freeing E and G leaves the tree empty for the next round.
			e.free();
			g.free();
		}
	}
}
