using System;
using System.Collections.Generic;
using UnityEngine;
using Loading;
using Math;
using Util;

namespace Gfx
{
    /// <summary>
    /// A vector art object is a Graphic defined by a set of math primitive shapes.
    /// The definition is loaded from a VectorArtDefinition.
    /// </summary>
    public class VectorArt : Graphic
    {
        public VectorArt()
            : base()
        {

        }

        public VectorArt(Vector2 center, float radius, Color borderColor, float borderWidth) :
            this(center, radius, borderColor, borderWidth, ColorUtil.CLEAR)
        {

        }

        /// <summary>
        /// Segment count from radius: below 0.5 it is 12, otherwise (int)(radius * 3 + 1), so
        /// radius 10 gives 31. This must stay equal to GetCirclePrecision.
        /// </summary>
        public VectorArt(Vector2 center, float radius, Color borderColor, float borderWidth, Color fillColor) :
            this(center, radius,
                 radius < MINIMUM_CIRCLE_RADIUS ? MINIMUM_CIRCLE_PRECISION :
                                                (int)(radius * CIRCLE_PRECISION_MULTIPLIER + 1),
                 borderColor, borderWidth, fillColor)
        {

        }

        public VectorArt(Vector2 center, float radius, int precision, Color borderColor, float borderWidth) :
            this(center, radius, precision, borderColor, borderWidth, ColorUtil.CLEAR)
        {

        }

        public VectorArt(Vector2 center, float radius, int precision, Color borderColor, float borderWidth, Color fillColor)
        {
            setAsCircle(center, radius, precision, borderColor, borderWidth, fillColor);
        }

        public VectorArt(AABBox dims, Color borderColor, float borderWidth) :
            this(dims, borderColor, borderWidth, ColorUtil.CLEAR)
        {

        }

        public VectorArt(AABBox dims, Color borderColor, float borderWidth, Color fillColor) :
            this(dims.l_, dims.r_, dims.t_, dims.b_, borderColor, borderWidth, fillColor)
        {

        }

        public VectorArt(float left, float right, float top, float bot, Color borderColor, float borderWidth) :
            this(left, right, top, bot, borderColor, borderWidth, ColorUtil.CLEAR)
        {

        }

        public VectorArt(float left, float right, float top, float bot, Color borderColor, float borderWidth, Color fillColor)
        {
            setAsRectangle(left, right, top, bot, borderColor, borderWidth, fillColor);
        }

        /// <summary>
        /// Precision comes from the curve's approximate length. Length 7.4 gives 8 segments, and
        /// anything under 0.5 gives 2.
        /// </summary>
        public VectorArt(ICurve2D curve, Color lineColor, float lineWidth) :
            this(curve, GetCurvePrecision(curve), lineColor, lineWidth)
        {

        }

        public VectorArt(ICurve2D curve, int precision, Color lineColor, float lineWidth)
        {
            // Converting to Color32 quantizes each channel to 0-255.
            setAsCurveArt(curve, precision, lineColor, lineWidth);
        }

        public VectorArt(IList<Vector2> vertices, Color borderColor, float borderWidth) :
            this(vertices, true, borderColor, borderWidth)
        {

        }

        public VectorArt(IList<Vector2> vertices, bool closed, Color borderColor, float borderWidth) :
            this(vertices, closed, borderColor, borderWidth, ColorUtil.CLEAR)
        {

        }

        public VectorArt(IList<Vector2> vertices, Color borderColor, float borderWidth, Color fillColor) :
            this(vertices, true, borderColor, borderWidth, fillColor)
        {

        }

        public VectorArt(IList<Vector2> vertices, bool closed, Color borderColor, float borderWidth, Color fillColor)
        {
            setAsVectorArt(vertices, closed, borderColor, borderWidth, fillColor);
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        public VectorArt(VectorArt o) : base(o)
        {

        }

        /// <summary>
        /// Exposes a single loadable, Definition, whose value is applied to the target through
        /// SetDefinition.
        /// </summary>
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();
            loadables.Add(LoadableObject.CreateInstance<VectorArtDefinition>("Definition", SetDefinition));
            return loadables;
        }

        private static void SetDefinition(object target, VectorArtDefinition val)
        {
            // Outside game mode the definition is not applied, so no mesh objects are created.
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                val.define(target as VectorArt);
            }
        }

        /// <summary>
        /// Set the underlying output to be a mesh of a circle.
        /// </summary>
        /// <param name="center">Offset from center</param>
        /// <param name="radius">Radius following local coordinate system</param>
        /// <param name="precision">Number of segments</param>
        /// <param name="borderColor">Border color</param>
        /// <param name="borderWidth">Border width in local coordinate system</param>
        /// <param name="fillColor">Fill color</param>
        internal void setAsCircle(Vector2 center, float radius, int precision, Color32 borderColor, float borderWidth, Color32 fillColor)
        {
            // Every setAs method builds geometry only in game mode. Otherwise it leaves the
            // graphic without a new game object.
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                GameObject gameObj = new GameObject("CircleVArt", typeof(MeshRenderer), typeof(MeshFilter));
                MeshRenderer renderer = gameObj.GetComponent<MeshRenderer>();
                MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();

                // With both border and fill, the fill goes on this object and the border on a
                // child mesh. The fill gets the border width so it shrinks to the ring's inner
                // edge. The fill-only branch passes 0, so the fill reaches the full radius.
                if (borderColor.a > 0 && borderWidth > 0 && fillColor.a > 0)
                {
                    /* border and fill */
                    setCircleFill(center, radius, precision, borderWidth, fillColor, meshFilter.mesh);
                    renderer.sharedMaterial = WHITE_MATERIAL;

                    GameObject gameObjChild = new GameObject("CircleVArtChild", typeof(MeshRenderer), typeof(MeshFilter));
                    MeshRenderer rendererChild = gameObjChild.GetComponent<MeshRenderer>();
                    gameObjChild.transform.parent = gameObj.transform;
                    gameObjChild.transform.Translate(ChildOffset);
                    // meshFilter now refers to the child, so the border is written into the
                    // child's mesh and not over the fill.
                    meshFilter = gameObjChild.GetComponent<MeshFilter>();
                    setCircleBorder(center, radius, precision, borderWidth, borderColor, meshFilter.mesh);
                    rendererChild.sharedMaterial = WHITE_MATERIAL;
                }
                else if (borderColor.a > 0 && borderWidth > 0)
                {
                    /* border only */
                    setCircleBorder(center, radius, precision, borderWidth, borderColor, meshFilter.mesh);
                    renderer.sharedMaterial = WHITE_MATERIAL;
                }
                else if (fillColor.a > 0)
                {
                    /* fill only */
                    setCircleFill(center, radius, precision, 0, fillColor, meshFilter.mesh);
                    renderer.sharedMaterial = WHITE_MATERIAL;
                }

                // Also reached when neither border nor fill is visible. The object is then kept
                // with an empty mesh and no material, whereas setAsRectangle throws in that case.
                setGameObject(gameObj);
            }
        }

        /// <summary>
        /// Set the underlying output to be a mesh of a rectangle.
        /// </summary>
        /// <param name="left">Left edge of outer border in world coordinates</param>
        /// <param name="right">Right edge of outer border in world coordinates</param>
        /// <param name="top">Top edge of outer border in world coordinates</param>
        /// <param name="bot">Bottom edge of outer border in world coordinates</param>
        /// <param name="borderColor">Border color</param>
        /// <param name="borderWidth">Border width in world coordinates</param>
        /// <param name="fillColor">Fill color</param>
        internal void setAsRectangle(float left, float right, float top, float bot, Color32 borderColor, float borderWidth, Color32 fillColor)
        {
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                GameObject gameObj = new GameObject("RectVArt", typeof(MeshRenderer), typeof(MeshFilter));
                MeshRenderer renderer = gameObj.GetComponent<MeshRenderer>();
                MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();

                // The fill is inset by half the border width so it ends at the border's inner
                // edge, and the border is centered on the given edges. For left 0, right 10 and
                // width 2, the fill spans 1 to 9 and the border spans -1 to 1 and 9 to 11. The
                // inset assumes left < right and top < bot.
                if (borderColor.a > 0 && borderWidth > 0 && fillColor.a > 0)
                {
                    /* border and fill */
                    float halfWidth = borderWidth * 0.5f;
                    setRectFill(left + halfWidth, right - halfWidth, top + halfWidth, bot - halfWidth,
                                fillColor, meshFilter.mesh);
                    renderer.sharedMaterial = WHITE_MATERIAL;
                    GameObject gameObjChild = new GameObject("RectVArtChild", typeof(MeshRenderer), typeof(MeshFilter));
                    Renderer rendererChild = gameObjChild.GetComponent<Renderer>();
                    gameObjChild.transform.parent = gameObj.transform;
                    gameObjChild.transform.Translate(ChildOffset);
                    // Switched to the child, so the border mesh is separate from the fill.
                    meshFilter = gameObjChild.GetComponent<MeshFilter>();
                    setRectBorder(left, right, top, bot, borderWidth, borderColor, meshFilter.mesh);
                    rendererChild.sharedMaterial = WHITE_MATERIAL;
                }
                else if (borderColor.a > 0 && borderWidth > 0)
                {
                    /* border only */
                    setRectBorder(left, right, top, bot, borderWidth, borderColor, meshFilter.mesh);
                    renderer.sharedMaterial = WHITE_MATERIAL;
                }
                else if (fillColor.a > 0)
                {
                    /* fill only */
                    setRectFill(left, right, top, bot, fillColor, meshFilter.mesh);
                    renderer.sharedMaterial = WHITE_MATERIAL;
                }
                else
                {
                    throw new Exception("Cannot create a fully transparent VectorArt");
                }

                setGameObject(gameObj);
            }
        }

        /// <summary>
        /// Set the underlying output to be a mesh of a curve.
        /// </summary>
        /// <param name="curve">Underlying curve</param>
        /// <param name="precision">Number of segments</param>
        /// <param name="lineColor">Line color</param>
        /// <param name="lineWidth">Line width in world coordinates</param>
        internal void setAsCurveArt(ICurve2D curve, int precision, Color32 lineColor, float lineWidth)
        {
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                GameObject gameObj = new GameObject("CurveVArt", typeof(MeshRenderer), typeof(MeshFilter));
                Renderer renderer = gameObj.GetComponent<Renderer>();
                MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();

                setCurve(curve, precision, lineWidth, lineColor, meshFilter.mesh);
                renderer.sharedMaterial = WHITE_MATERIAL;

                setGameObject(gameObj);
            }
        }

        /// <summary>
        /// Set the underlying output to be a mesh of a line or polygon given a set of vertices.
        /// </summary>
        /// <param name="vertices">The vertices that make up the line or polygon in world coordinates.</param>
        /// <param name="closed">If true, the vertices make up a polygon. Otherwise, they make up a connected line</param>
        /// <param name="borderColor">Border color</param>
        /// <param name="borderWidth">Border width in world coordinates</param>
        /// <param name="fillColor">Fill color</param>
        internal void setAsVectorArt(IList<Vector2> vertices, bool closed, Color32 borderColor, float borderWidth, Color32 fillColor)
        {
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                GameObject gameObj = new GameObject("VArt", typeof(MeshRenderer), typeof(MeshFilter));
                Renderer renderer = gameObj.GetComponent<Renderer>();
                MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();

                // Fewer than three points cannot form a polygon. Two points make a line using
                // borderWidth and borderColor, ignoring fill and closed. Zero or one point throws.
                if (vertices.Count < 3)
                {
                    if (vertices.Count == 2)
                    {
                        /* line */
                        setLine(vertices[0], vertices[1], borderWidth, borderColor, meshFilter.mesh);
                        renderer.sharedMaterial = WHITE_MATERIAL;
                    }
                    else
                    {
                        throw new Exception("Cannot create VectorArt from a single point");
                    }
                }
                else
                {
                    // The fill reuses indices computed for the input vertices but takes positions
                    // from every even border vertex. This relies on border vertex 2i pairing with
                    // input vertex i.
                    if (closed && borderColor.a > 0 && borderWidth > 0 && fillColor.a > 0)
                    {
                        /* border and fill */
                        int[] indices = PolygonUtil.Triangulate(vertices);
                        Vector2[] borderVertices = PolygonUtil.GetBorderVertices(vertices, borderWidth, closed);
                        setShapeFill(borderVertices, indices, fillColor, meshFilter.mesh);
                        renderer.sharedMaterial = WHITE_MATERIAL;

                        GameObject gameObjChild = new GameObject("VArtChild", typeof(MeshRenderer), typeof(MeshFilter));
                        Renderer rendererChild = gameObjChild.GetComponent<Renderer>();
                        gameObjChild.transform.parent = gameObj.transform;
                        gameObjChild.transform.Translate(ChildOffset);
                        meshFilter = gameObjChild.GetComponent<MeshFilter>();
                        setShapeBorder(borderVertices, borderWidth, closed, borderColor, meshFilter.mesh);
                        rendererChild.sharedMaterial = WHITE_MATERIAL;
                    }
                    else if (closed && fillColor.a > 0)
                    {
                        /* fill only */
                        int[] indices = PolygonUtil.Triangulate(vertices);
                        setMesh(vertices, indices, fillColor, meshFilter.mesh);
                        renderer.sharedMaterial = WHITE_MATERIAL;
                    }
                    else if (borderColor.a > 0 && borderWidth > 0)
                    {
                        /* border only */
                        Vector2[] borderVertices = PolygonUtil.GetBorderVertices(vertices, borderWidth, closed);
                        setShapeBorder(borderVertices, borderWidth, closed, borderColor, meshFilter.mesh);
                        renderer.sharedMaterial = WHITE_MATERIAL;
                    }
                }

                setGameObject(gameObj);
            }
        }

        /// <summary>
        /// Set a shape to be filled with borderVertices and triangulated mesh. Note, use half of the border vertices.
        /// </summary>
        /// <param name="borderVertices">Vertices of the outline of the mesh.</param>
        /// <param name="indices">The triangulation vertex indices describing the filled polygon.</param>
        /// <param name="color">The fill color</param>
        /// <param name="target">The mesh target to set</param>
        private void setShapeFill(Vector2[] borderVertices, int[] indices, Color32 color, Mesh target)
        {
            // Takes one border vertex per input vertex, so indices built for the input vertices
            // stay valid.
            int size = borderVertices.Length / 2;
            Vector2[] vertices = new Vector2[size];
            Color32[] colors = new Color32[size];

            for (int i = 0; i < size; i++)
            {
                vertices[i] = borderVertices[i * 2];
                colors[i] = color;
            }

            setMesh(vertices, indices, colors, target);
        }

        /// <summary>
        /// Set a shape to be shapeless, only measured by a border
        /// </summary>
        /// <param name="borderVertices">Vertices of the outline of the mesh</param>
        /// <param name="borderWidth">Border width</param>
        /// <param name="closed">Whether the outline is closed on itself</param>
        /// <param name="color">The border color</param>
        /// <param name="target">The mesh target to set</param>
        private void setShapeBorder(IList<Vector2> borderVertices, float borderWidth, bool closed, Color32 color, Mesh target)
        {
            // borderVertices holds two entries per outline point, with pair j at 2j and 2j + 1.
            // Each step from pair j - 1 to pair j gets a quad of two triangles.
            var size = borderVertices.Count / 2;
            Color32[] colors = new Color32[borderVertices.Count];
            // Sized for one quad per pair. For an open outline only size - 1 quads are written,
            // and the last six entries stay 0, a degenerate triangle that covers no pixels.
            int[] indices = new int[6 * size];
            int i = -1;
            int last = borderVertices.Count - 1;

            // The loop starts at pair 1, so pair 0's colors are set here.
            colors[0] = color;
            colors[1] = color;

            // The extra quad joins the last pair back to the first. A closed 3-point outline has 6
            // border vertices and uses all 18 indices.
            if (closed)
            {
                /* Closed shapes need an extra triangle to the mesh to make them seamless */
                indices[++i] = 0;
                indices[++i] = last;
                indices[++i] = 1;
                indices[++i] = 0;
                indices[++i] = last - 1;
                indices[++i] = last;
            }

            for (var j = 1; j < size; j++)
            {
                var v = j * 2;
                colors[v] = color;
                colors[v + 1] = color;
                indices[++i] = v;
                indices[++i] = v - 1;
                indices[++i] = v + 1;
                indices[++i] = v;
                indices[++i] = v - 2;
                indices[++i] = v - 1;
            }


            setMesh(borderVertices, indices, colors, target);
        }

        /// <summary>
        /// Set the mesh to be a line, otherwise known as a rectangle.
        /// </summary>
        /// <param name="start">Starting point</param>
        /// <param name="end">Ending point</param>
        /// <param name="borderWidth">Border/line width.</param>
        /// <param name="color">The line color</param>
        /// <param name="target">The mesh target to set</param>
        private void setLine(Vector2 start, Vector2 end, float borderWidth, Color32 color, Mesh target)
        {
            // offset is half the width, turned across the line by PerpCopy. The four corners form
            // a quad split into triangles 0-1-3 and 0-2-3. If start equals end, Normalize leaves a
            // zero vector and all four corners coincide.
            Vector2 offset = end - start;
            offset.Normalize();
            offset = Vector2Util.PerpCopy(offset);
            offset *= (0.5f * borderWidth);

            Vector2[] vertices = new Vector2[4];
            vertices[0] = start - offset;
            vertices[1] = start + offset;
            vertices[2] = end - offset;
            vertices[3] = end + offset;
            int[] indices = new int[6] { 0, 1, 3, 0, 2, 3 };
            Color32[] colors = new Color32[4] { color, color, color, color };

            setMesh(vertices, indices, colors, target);
        }

        /// <summary>
        /// Set the mesh to be a curve.
        /// </summary>
        /// <param name="curve">Underlying curve</param>
        /// <param name="precision">Number of line segments</param>
        /// <param name="borderWidth">Border/line width</param>
        /// <param name="color">The line color</param>
        /// <param name="target">The mesh target to set</param>
        private void setCurve(ICurve2D curve, int precision, float borderWidth, Color32 color, Mesh target)
        {
            float halfWidth = 0.5f * borderWidth;
            int vIndex = -1;
            int iIndex = -1;
            float dt = 1.0f / precision;
            int[] indices = new int[6 * precision];
            // precision segments use precision + 1 sample points with two vertices each. Precision
            // 8 gives 18 vertices and 48 indices.
            Vector2[] vertices = new Vector2[2 * precision + 2];
            Color32[] colors = new Color32[2 * precision + 2];
            // Zero on the first step, so the first pair is offset by the plain half width.
            Vector2 prevDirection = new Vector2();
            Vector2 pos0 = curve.getValue(0.0f);

            for (int i = 0; i < precision; i++)
            {
                Vector2 pos1 = curve.getValue((i + 1) * dt);
                Vector2 direction = pos1 - pos0;
                direction.Normalize();
                // Miter at the joint. dir bisects the previous and current directions, and
                // dividing by its dot with the current direction keeps the strip at full width
                // after the turn. A 90 degree turn gives a dot of about 0.707, so half width 0.5
                // becomes about 0.707.
                Vector2 dir = direction + prevDirection;
                dir.Normalize();
                var dot = Vector2Util.Dot(direction, dir);
                if (dot > 0)
                {
                    dir *= halfWidth / dot;
                }
                else if (dot < 0)
                {
                    dir *= halfWidth / -dot;
                }
                else
                {
                    // The dot is 0 when the curve doubles back exactly. The sum cancels, dir stays
                    // zero and both vertices fall on pos0.
                    dir *= halfWidth;
                }
                dir = Vector2Util.PerpCopy(dir);

                vertices[++vIndex] = pos0 - dir;
                colors[vIndex] = color;
                vertices[++vIndex] = pos0 + dir;
                colors[vIndex] = color;

                prevDirection = direction;
                pos0 = pos1;

                // Triangles reach forward to the next pair (vIndex + 1 and vIndex + 2), which the
                // next iteration or the end cap below writes.
                indices[++iIndex] = vIndex-1;
                indices[++iIndex] = vIndex+1;
                indices[++iIndex] = vIndex+2;
                indices[++iIndex] = vIndex-1;
                indices[++iIndex] = vIndex+2;
                indices[++iIndex] = vIndex;
            }

            // The end cap uses the last segment's direction without a miter.
            prevDirection *= 0.5f * borderWidth;
            prevDirection = Vector2Util.PerpCopy(prevDirection);

            vertices[++vIndex] = pos0 - prevDirection;
            colors[vIndex] = color;
            vertices[++vIndex] = pos0 + prevDirection;
            colors[vIndex] = color;

            setMesh(vertices, indices, colors, target);
        }

        /// <summary>
        /// Set the mesh to be a rectangle.
        /// </summary>
        /// <param name="left">Left edge (virtual world coordinates)</param>
        /// <param name="right">Right edge (virtual world coordinates)</param>
        /// <param name="top">Top edge (virtual world coordinates)</param>
        /// <param name="bot">Bottom edge (virtual world coordinates)</param>
        /// <param name="color">The fill color</param>
        /// <param name="target">The mesh target to set</param>
        private void setRectFill(float left, float right, float top, float bot, Color32 color, Mesh target)
        {
            Vector2[] vertices = new Vector2[4]
            {
                new Vector2(left, top),
                new Vector2(right, top),
                new Vector2(right, bot),
                new Vector2(left, bot)
            };
            Color32[] colors = new Color32[] { color, color, color, color };
            int[] indices = new int[] { 0, 1, 2, 0, 2, 3 };

            setMesh(vertices, indices, colors, target);
        }

        /// <summary>
        /// Set a rectangle to be shapeless, only measured by a border.
        /// </summary>
        /// <param name="left">Left edge of rectangle (virtual world coordinates)</param>
        /// <param name="right">Right edge of rectangle (virtual world coordinates)</param>
        /// <param name="top">Top edge of rectangle (virtual world coordinates)</param>
        /// <param name="bot">Bottom edge of rectangle (virtual world coordinates)</param>
        /// <param name="borderWidth">Thickness of the border (virtual world coordinates)</param>
        /// <param name="color">The border color</param>
        /// <param name="target">The mesh target to set</param>
        private void setRectBorder(float left, float right, float top, float bot, float borderWidth, Color32 color, Mesh target)
        {
            float halfWidth = borderWidth * 0.5f;
            // Even indices are outer corners and odd indices inner ones, going top-left,
            // top-right, bottom-right, bottom-left. Outer corners use top - halfWidth, so top is
            // the smaller y. The band is centered on each edge: left 0 with width 2 spans -1 to 1.
            Vector2[] vertices = new Vector2[8]
            {
                new Vector2(left - halfWidth, top - halfWidth),
                new Vector2(left + halfWidth, top + halfWidth),
                new Vector2(right + halfWidth, top - halfWidth),
                new Vector2(right - halfWidth, top + halfWidth),
                new Vector2(right + halfWidth, bot + halfWidth),
                new Vector2(right - halfWidth, bot - halfWidth),
                new Vector2(left - halfWidth, bot + halfWidth),
                new Vector2(left + halfWidth, bot - halfWidth)
            };
            Color32[] colors = new Color32[] { color, color, color, color, color, color, color, color };
            // Two triangles per side join consecutive corner pairs. The last side wraps from pair
            // 6/7 back to 0/1.
            int[] indices = new int[] { 1, 0, 2,    1, 2, 3,
                                        3, 2, 4,    3, 4, 5,
                                        5, 4, 6,    5, 6, 7,
                                        7, 6, 0,    7, 0, 1 };

            setMesh(vertices, indices, colors, target);
        }

        /// <summary>
        /// Set the mesh to be a filled circle.
        /// </summary>
        /// <param name="center">The center position of the circle</param>
        /// <param name="radius">Radius of the outer border of the circle</param>
        /// <param name="precision">Number of segments that the circle will be drawn with</param>
        /// <param name="borderWidth">Width of the border</param>
        /// <param name="color">The fill color</param>
        /// <param name="target">The mesh target to set</param>
        private void setCircleFill(Vector2 center, float radius, int precision, float borderWidth, Color32 color, Mesh target)
        {
            // Widens the border by half the extra length a segment needs compared with the true
            // arc. At precision 12, rot is 30 degrees and cos is about 0.866, so width 1 becomes
            // about 1.077.
            float rot = 2 * Mathf.PI / precision;
            float cos = Mathf.Cos(rot); // divide border width by this number to make it wider
            // Skipped for precision 3 or less, where cos is negative.
            if (cos > 0)
            {
                borderWidth += (borderWidth / cos - borderWidth) * 0.5f;
            }
            // The fill stops at the inner edge of the ring that setCircleBorder draws with the
            // same width, or at the full radius when the width is 0.
            radius -= borderWidth * 0.5f;
            int[] indices = new int[3 * precision];
            Vector2[] vertices = new Vector2[precision + 1];
            Color32[] colors = new Color32[precision + 1];
            // The center is stored last, after the rim points. Rim point i sits at angle rot * (i
            // + 1).
            vertices[precision] = center;
            colors[precision] = color;

            for (int i = 0; i < precision; i++)
            {
                float a = rot * (i + 1);
                float a_cos = Mathf.Cos(a);
                float a_sin = Mathf.Sin(a);
                vertices[i] = new Vector2(center.x + a_cos * radius, center.y + a_sin * radius);
                colors[i] = color;

                int iStart = i * 3;
                indices[iStart] = precision;
                indices[iStart + 1] = i + 1;
                indices[iStart + 2] = i;
            }
            // The last triangle's i + 1 equals precision, which is the center. This points it back
            // to rim vertex 0 to close the fan.
            indices[precision * 3 - 2] = 0;

            setMesh(vertices, indices, colors, target);
        }

        /// <summary>
        /// Set the mesh to be a shapeless ring represetnting the border of a circle.
        /// </summary>
        /// <param name="center">The center position of the circle</param>
        /// <param name="radius">Radius of the outer border of the circle</param>
        /// <param name="precision">Number of segments that the circle will be drawn with</param>
        /// <param name="borderWidth">Width of the border</param>
        /// <param name="color">The border color</param>
        /// <param name="target">The mesh target to set</param>
        private void setCircleBorder(Vector2 center, float radius, int precision, float borderWidth, Color32 color, Mesh target)
        {
            float rot = 2 * Mathf.PI / precision;
            float cos = Mathf.Cos(rot);
            if (cos > 0)
            {
                borderWidth += (borderWidth / cos - borderWidth) * 0.5f;
            }
            // The ring is centered on radius: radius 5 with widened width 1 spans 4.5 to 5.5.
            float rad_inner = radius - borderWidth * 0.5f;
            float rad_outer = radius + borderWidth * 0.5f;

            int[] indices = new int[6 * precision];
            Vector2[] vertices = new Vector2[2 * precision];
            Color32[] colors = new Color32[2 * precision];
            int last_i = 2 * precision - 1;

            // Pair i has its inner vertex at 2i and its outer vertex at 2i + 1, at angle rot * i.
            // Pair 0 is at angle 0.
            vertices[0] = new Vector2(center.x + rad_inner, center.y);
            vertices[1] = new Vector2(center.x + rad_outer, center.y);
            colors[0] = color;
            colors[1] = color;

            // The first quad joins pair 0 to the last pair to close the ring, and the loop covers
            // the rest.
            indices[0] = 0;
            indices[1] = last_i;
            indices[2] = 1;
            indices[3] = 0;
            indices[4] = last_i - 1;
            indices[5] = last_i;

            for (int i = 1; i < precision; i++)
            {
                float a = rot * i;
                float a_cos = Mathf.Cos(a);
                float a_sin = Mathf.Sin(a);

                int iStart = i * 2;
                vertices[iStart] = new Vector2(center.x + a_cos * rad_inner, center.y + a_sin * rad_inner);
                vertices[iStart + 1] = new Vector2(center.x + a_cos * rad_outer, center.y + a_sin * rad_outer);
                colors[iStart] = color;
                colors[iStart + 1] = color;

                iStart = i * 6;
                // iStart / 3 equals 2i, the inner vertex of pair i. The two triangles link it to
                // pair i - 1.
                indices[iStart + 0] = iStart / 3;
                indices[iStart + 1] = indices[iStart + 0] - 1;
                indices[iStart + 2] = indices[iStart + 0] + 1;
                indices[iStart + 3] = indices[iStart + 0];
                indices[iStart + 4] = indices[iStart + 0] - 2;
                indices[iStart + 5] = indices[iStart + 0] - 1;
            }

            setMesh(vertices, indices, colors, target);
        }

        private void setMesh(IList<Vector2> vertices, int[] indices, Color32 color, Mesh target)
        {
            int size = vertices.Count;
            Color32[] colors = new Color32[size];
            for (int i = 0; i < size; i++)
            {
                colors[i] = color;
            }

            setMesh(vertices, indices, colors, target);
        }

        private void setMesh(IList<Vector2> vertices, int[] indices, Color32[] colors, Mesh target)
        {
            Vector3[] v3Vertices = PolygonUtil.To3D(vertices);
            // Clear runs first so old triangles cannot refer to vertices beyond the new count.
            // Vertices are set before triangles for the same reason.
            target.Clear();
            target.vertices = v3Vertices;
            target.triangles = indices;
            // Needs exactly one color per vertex.
            target.colors32 = colors;
            // UVs are the raw 2D positions and are not scaled to 0-1.
            target.uv = ListUtil.ToArray<Vector2>(vertices); // just in case we want to render a gradient of some kind
            target.RecalculateNormals();
            target.RecalculateBounds();
        }

        public override object Clone()
        {
            return new VectorArt(this);
        }

        private static Material CreateWhiteMaterial()
        {
            // Sprites/Default multiplies the texture by vertex color, so a white texture leaves
            // the per-vertex colors from setMesh as the visible color. All VectorArt renderers
            // share this material.
            Shader shader = Shader.Find("Sprites/Default");
            Material mat = new Material(shader);
            mat.mainTexture = ColorUtil.GetColorTexture(ColorUtil.WHITE);
            mat.mainTexture.filterMode = FilterMode.Bilinear;
            return mat;
        }

        /// <summary>
        /// For debugging: get the precision for generating a circle.
        /// </summary>
        public static int GetCirclePrecision(float radius)
        {
            // Same formula as the circle constructor, and the two must be kept equal. Radius 4
            // gives 13 segments.
            return radius < MINIMUM_CIRCLE_RADIUS ? MINIMUM_CIRCLE_PRECISION :
                                                    (int)(radius * CIRCLE_PRECISION_MULTIPLIER + 1);
        }

        /// <summary>
        /// For debugging: get the precision for generating a curve.
        /// </summary>
        public static int GetCurvePrecision(ICurve2D curve)
        {
            float approxLength = curve.getApproxLength();
            return approxLength < MINIMUM_CURVE_LENGTH ? MINIMUM_CURVE_PRECISION :
                                                    (int)(approxLength * CURVE_PRECISION_MULTIPLIER + 1);
        }

        /// <summary>
        /// Get the extremely simple shader and return a material to be applied to a graphic.
        /// </summary>
        public static readonly Material WHITE_MATERIAL = CreateWhiteMaterial();

        /// <summary>
        /// Minimum values to default to when presetting.
        /// </summary>
        private const float MINIMUM_CIRCLE_RADIUS = 0.5f;
        private const int MINIMUM_CIRCLE_PRECISION = 12;
        private const float CIRCLE_PRECISION_MULTIPLIER = 3.0f;
        private const float MINIMUM_CURVE_LENGTH = 0.5f;
        private const int MINIMUM_CURVE_PRECISION = 2;
        private const float CURVE_PRECISION_MULTIPLIER = 1.0f;
        /// <summary>
        /// A tiny step along -z that puts child meshes at a separate depth from their coplanar
        /// parent.
        /// </summary>
        private readonly Vector3 ChildOffset = new Vector3(0, 0, -0.00001f);
    }
}
