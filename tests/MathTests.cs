/*
 * Pins the Math helpers to exact worked cases: box edge rules and edits, polygon measures, vector
 * and scalar helpers, text round trips, tweeners, ranges and a quadratic Bézier curve. Floats are
 * checked through Near with a 1e-4 tolerance, and boxes through their text form, so a change in
 * rounding or formatting fails here.
 */
using System.Collections.Generic;
using Math;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MathTests
    {
        static void Near(float e, float a) { Assert.True(Mathf.Abs(e - a) < 1e-4f, e + " != " + a); }
        static void Near(Vector2 e, Vector2 a) { Near(e.x, a.x); Near(e.y, a.y); }
        /// <summary>
        /// Two boxes count as equal when their default ToString texts match, so any difference
        /// finer than that text's precision is not checked.
        /// </summary>
        static void Box(AABBox e, AABBox a) { Assert.Equal(e.ToString(), a.ToString()); }

        /// <summary>
        /// The ToString at 254 shows the arguments as min x, max x, min y, max y, so A spans x 0..4
        /// and y 0..2.
        /// </summary>
        static readonly AABBox A = new AABBox(0, 4, 0, 2);

        [Fact]
        public void BoxTestsTreatEdgesAsDocumented()
        {
            // Boxes that only share the edge x = 4 do not collide, and contains is strict, so A
            // does not contain itself. containsPosPartialEdges accepts the min corner (0,0) but
            // not a point on the max edge x = 4.
            Assert.True(A.collidesWith(new AABBox(3, 6, 1, 5)));
            Assert.False(A.collidesWith(new AABBox(4, 6, 0, 2)));
            Assert.True(new AABBox(0, 10, 0, 10).contains(new AABBox(1, 2, 1, 2)));
            Assert.False(A.contains(A));
            Assert.False(A.containsPos(new Vector2(4, 1)));
            Assert.True(A.containsPosWithEdge(new Vector2(4, 1)));
            Assert.True(A.containsPosPartialEdges(new Vector2(0, 0)));
            Assert.False(A.containsPosPartialEdges(new Vector2(4, 1)));
        }

        [Fact]
        public void BoxEditsMergeClampScaleAndMove()
        {
            // Merging with UNCOLLIDABLE leaves A unchanged.
            var m = A; m.merge(new AABBox(3, 6, 1, 5)); Box(new AABBox(0, 6, 0, 5), m);
            m = A; m.merge(AABBox.UNCOLLIDABLE); Box(A, m);
            // The clamped point lands just inside the box, not on its edge: (5,-1) becomes
            // (3.999998, 0.000001).
            Near(new Vector2(3.999998f, 0.000001f), A.clampPosInsideCopy(new Vector2(5, -1)));
            // scale grows the box about its centre: (0..2) has centre 1 and half-size 1, which
            // doubles to 2, giving -1..3. moveTo keeps the size and centres the box: A's half-size
            // (2,1) around (10,10) gives 8..12 and 9..11.
            m = new AABBox(0, 2, 0, 2); m.scale(2); Box(new AABBox(-1, 3, -1, 3), m);
            m = new AABBox(0, 4, 0, 4); m.erode(1); Box(new AABBox(1, 3, 1, 3), m);
            m = A; m.moveTo(new Vector2(10, 10)); Box(new AABBox(8, 12, 9, 11), m);
            // 0.5 and 2.5 both go down to 0 and 2, so the halves here do not round up the way
            // MathUtil.Round does at 243.
            Box(new AABBox(0, 2, 1, 4), AABBox.CreateIntAABBox(0.5f, 2.5f, 1.4f, 3.6f));
        }

        [Fact]
        public void PolygonAreaWindingCentroidTriangulationAndBorder()
        {
            var sq = new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            Near(1, PolygonUtil.ComputeArea(sq));
            Assert.True(PolygonUtil.Clockwise(sq));
            Near(new Vector2(0.5f, 0.5f), PolygonUtil.ComputeCentroid(sq));
            // The square splits into two triangles, 3-2-1 and 1-0-3, that share the diagonal 1-3.
            // Fewer than three points give no triangles.
            Assert.Equal(new[] { 3, 2, 1, 1, 0, 3 }, PolygonUtil.Triangulate(sq));
            Assert.Empty(PolygonUtil.Triangulate(sq.GetRange(0, 2)));
            // With width 1, each vertex of the open line gets two points 0.5 to either side. The
            // corner (2,0) gets the mitred pair (2.5,-0.5) and (1.5,0.5), and the end (2,2) is
            // offset along x.
            var border = PolygonUtil.GetBorderVertices(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2) }, 1, false);
            var expected = new[] { new Vector2(0, -0.5f), new Vector2(0, 0.5f), new Vector2(2.5f, -0.5f), new Vector2(1.5f, 0.5f), new Vector2(2.5f, 2), new Vector2(1.5f, 2) };
            Assert.Equal(expected.Length, border.Length);
            for (int i = 0; i < expected.Length; i++) Near(expected[i], border[i]);
        }

        [Fact]
        public void VectorAndScalarHelpers()
        {
            // Angles are in degrees and turn counter-clockwise: (1,0) at 90 gives (0,1). Cross
            // gives 0·0 − 1·1 = -1.
            Near(new Vector2(0, 1), Vector2Util.RotateCopy(new Vector2(1, 0), 90));
            Assert.Equal(-1, Vector2Util.Cross(new Vector2(0, 1), new Vector2(1, 0)));
            Assert.True(Vector2Util.InLine(Vector2.zero, new Vector2(1, 1), new Vector2(2, 2)));
            Assert.False(Vector2Util.InLine(Vector2.zero, new Vector2(1, 1), new Vector2(2, 2.001f)));
            // Lerp does not clamp t, so 1.5 gives (15,30).
            Near(new Vector2(15, 30), Vector2Util.Lerp(Vector2.zero, new Vector2(10, 20), 1.5f));
            // Halves round upward: 2.5 gives 3 and -2.5 gives -2. PositiveAngle wraps into 0..360,
            // so -30 gives 330 and 725 gives 5.
            Assert.Equal(new[] { 3f, -2 }, new[] { MathUtil.Round(2.5f), MathUtil.Round(-2.5f) });
            Assert.Equal(new[] { 330f, 5 }, new[] { MathUtil.PositiveAngle(-30), MathUtil.PositiveAngle(725) });
        }

        [Fact]
        public void TextFormsReadBackWhatTheyWrite()
        {
            Assert.Equal("(1.50, -2.00)", Vector2Util.ToString(new Vector2(1.5f, -2), 2));
            // The default text forms read back to the same values through FromString and Parse.
            Assert.Equal(new Vector2(1.5f, -2), Vector2Util.FromString(Vector2Util.ToString(new Vector2(1.5f, -2))));
            Assert.Equal(new Vector3(1, 2, 3), Vector3Util.Parse(Vector3Util.ToString(new Vector3(1, 2, 3), 1)));
            Assert.Equal(new Vector4(1, 2, 3, 4), Vector4Util.Parse(Vector4Util.ToString(new Vector4(1, 2, 3, 4))));
            Assert.Equal("[(0.0, 0.0) - (4.0, 2.0)]", A.ToString(1));
            Box(A, AABBox.Parse(A.ToString()));
            Assert.Equal("[0.50, 1.00]", new Math.Range(0.5f, 1).ToString(2));
            var r = Math.Range.Parse(new Math.Range(2, 5).ToString());
            Assert.Equal(new[] { 2f, 5 }, new[] { r.start_, r.end_ });
        }

        [Fact]
        public void TweenersAndBezierCurve()
        {
            var lin = new LinearTweener(2);
            // LinearTweener(2) scales t by 2 and clamps t to 0..1, so 1.5 gives 2 and -1 gives 0.
            // getInvValue(.25) is 2·(1−.25) = 1.5.
            Assert.Equal(new[] { 0.5f, 2, 0, 1.5f }, new[] { lin.getValue(.25f), lin.getValue(1.5f), lin.getValue(-1), lin.getInvValue(.25f) });
            Assert.Equal(new[] { 0.25f, 1 }, new[] { SquareTweener.DEFAULT.getInvValue(.5f), SquareTweener.DEFAULT.getInvValue(-1) });
            var range = new Math.Range(2, 6);
            // For Range(2,6), getValue(.25) = 2 + 4·.25 = 3 and getInvValue(.25) = 6 − 1 = 5.
            // getBoundedValue clamps t, so 2 gives 6.
            Assert.Equal(new[] { 3f, 5, 6, 6 }, new[] { range.getValue(.25f), range.getInvValue(.25f), range.getBoundedValue(2), range.clamp(7) });
            range = new Math.Range(5, 2);
            // clamp also works on a reversed range (5..2). order then swaps the range to start 2
            // with diff 3.
            Assert.Equal(new[] { 3f, 5 }, new[] { range.clamp(3), range.clamp(7) });
            range.order();
            Assert.Equal(new[] { 2f, 3 }, new[] { range.start_, range.diff_ });
            var curve = new BezierCurve2D(Vector2.zero, new Vector2(1, 2), new Vector2(2, 0));
            // At t = .5 the weights .25, .5 and .25 give (1,1). Two segments, (0,0)→(1,1)→(2,0),
            // measure 2√2 ≈ 2.828427.
            Near(new Vector2(1, 1), curve.getValue(.5f));
            Near(2.828427f, curve.getApproxLength(2));
            var line = new CustomTweener(Vector2.zero, Vector2Util.ONE);
            Assert.Equal(new[] { 0.25f, 0, 1, 0.75f }, new[] { line.getValue(.25f), line.getValue(-1), line.getValue(2), line.getInvValue(.25f) });
            // The extra middle point bends the result, so t = .5 gives about 0.8828 rather than
            // 0.5.
            var bump = new CustomTweener(Vector2.zero, new Vector2(2, 0), Vector2Util.ONE);
            Near(1, bump.getValue(1));
            Near(0.882772f, bump.getValue(.5f));
        }
    }
}
