/*
 * Builds Unity mesh game objects for the Graphic base: either a box whose texture repeats across
 * it, or a strip along a polyline or a single segment. Each constructor computes vertices, UVs,
 * colors and triangle indices, writes them into the MeshFilter's mesh through setMesh, and hands
 * the game object to setGameObject. Two static materials hold a one-pixel-wide alpha column. Its
 * faded ends are stretched across a strip's width by the v coordinate, which runs from 0 to 1, and
 * they soften the strip's edges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Scene;
using Math;

namespace Gfx {
	public class TiledGraphic : Graphic {
		/// <summary>
		/// Built once when the type is initialized, so its row count depends on Screen.height at
		/// that moment.
		/// </summary>
		public static readonly Material FAKE_AA_MATERIAL = CreateFakeAAMaterial();
		public static readonly Material LOW_RES_FAKE_AA_MATERIAL = CreateLowResFakeAAMaterial();

		private static Material CreateFakeAAMaterial() {
			Color offColor = ColorUtil.CreateColor(ColorUtil.WHITE, 1f / 3f);
			Color halfColor = ColorUtil.CreateColor(ColorUtil.WHITE, 2f / 3f);
			Color fullColor = ColorUtil.WHITE;
			/* This is a bit of a hack to generate nicer looking textures for the fake AA on phones. */
			Texture2D fakeAATexture;
			// At 750 pixels or taller the column has 16 rows, so the partial-alpha rows cover 4 of
			// 16 rows instead of 4 of 8, which gives a narrower fade.
			if (Screen.height >= ResDependentConstants.HIGH_RES_HEIGHT) {
				fakeAATexture = new Texture2D(1, 16, TextureFormat.ARGB32, false);
				fakeAATexture.SetPixel(0, 0, offColor);
				fakeAATexture.SetPixel(0, 1, halfColor);
				fakeAATexture.SetPixel(0, 2, fullColor);
				fakeAATexture.SetPixel(0, 3, fullColor);
				fakeAATexture.SetPixel(0, 4, fullColor);
				fakeAATexture.SetPixel(0, 5, fullColor);
				fakeAATexture.SetPixel(0, 6, fullColor);
				fakeAATexture.SetPixel(0, 7, fullColor);
				fakeAATexture.SetPixel(0, 8, fullColor);
				fakeAATexture.SetPixel(0, 9, fullColor);
				fakeAATexture.SetPixel(0, 10, fullColor);
				fakeAATexture.SetPixel(0, 11, fullColor);
				fakeAATexture.SetPixel(0, 12, fullColor);
				fakeAATexture.SetPixel(0, 13, fullColor);
				fakeAATexture.SetPixel(0, 14, halfColor);
				fakeAATexture.SetPixel(0, 15, offColor);
			} else {
				fakeAATexture = new Texture2D(1, 8, TextureFormat.ARGB32, false);
				fakeAATexture.SetPixel(0, 0, offColor);
				fakeAATexture.SetPixel(0, 1, halfColor);
				fakeAATexture.SetPixel(0, 2, fullColor);
				fakeAATexture.SetPixel(0, 3, fullColor);
				fakeAATexture.SetPixel(0, 4, fullColor);
				fakeAATexture.SetPixel(0, 5, fullColor);
				fakeAATexture.SetPixel(0, 6, halfColor);
				fakeAATexture.SetPixel(0, 7, offColor);
			}
			// Apply uploads the SetPixel writes to the GPU; without it the texture would keep its
			// initial contents.
			fakeAATexture.Apply();
			Shader shader = Shader.Find("Sprites/Default");
			Material fakeAAMaterial = new Material(shader);
			fakeAAMaterial.mainTexture = fakeAATexture;
			// Bilinear filtering blends neighboring rows, turning the 1/3, 2/3 and full alpha
			// steps into a smooth ramp.
			fakeAAMaterial.mainTexture.filterMode = FilterMode.Bilinear;
			return fakeAAMaterial;
		}

		private static Material CreateLowResFakeAAMaterial() {
			Color offColor = ColorUtil.CreateColor(ColorUtil.WHITE, 1f / 3f);
			Color halfColor = ColorUtil.CreateColor(ColorUtil.WHITE, 2f / 3f);
			Color fullColor = ColorUtil.WHITE;
			Texture2D fakeAATexture;
			fakeAATexture = new Texture2D(1, 8, TextureFormat.ARGB32, false);
			fakeAATexture.SetPixel(0, 0, offColor);
			fakeAATexture.SetPixel(0, 1, halfColor);
			fakeAATexture.SetPixel(0, 2, fullColor);
			fakeAATexture.SetPixel(0, 3, fullColor);
			fakeAATexture.SetPixel(0, 4, fullColor);
			fakeAATexture.SetPixel(0, 5, fullColor);
			fakeAATexture.SetPixel(0, 6, halfColor);
			fakeAATexture.SetPixel(0, 7, offColor);
			fakeAATexture.Apply();
			Shader shader = Shader.Find("Sprites/Default");
			Material fakeAAMaterial = new Material(shader);
			fakeAAMaterial.mainTexture = fakeAATexture;
			fakeAAMaterial.mainTexture.filterMode = FilterMode.Bilinear;
			return fakeAAMaterial;
		}

		public TiledGraphic(AABBox dimensions, Material material) : this(dimensions, material, 1, Vector2Util.ZERO) {}
		public TiledGraphic(AABBox dimensions, Material material, float tileScale) : this(dimensions, material, tileScale, Vector2Util.ZERO) {}
		public TiledGraphic(AABBox dimensions, Material material, Vector2 tileOffset) : this(dimensions, material, 1, tileOffset) {}
		/// <summary>
		/// Tiles the texture over the box at its pixel size times tileScale. Outside game mode
		/// nothing is built and no game object is set.
		/// </summary>
		public TiledGraphic(AABBox dimensions, Material material, float tileScale, Vector2 tileOffset) {
			if (EditorUtilWrapper.IN_GAME_MODE) {
				GameObject gameObject = new GameObject("TiledGraphic", typeof(MeshRenderer), typeof(MeshFilter));
				MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
				MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
				
				// Gives the number of texture repeats across the box: for example, a width of 256
				// with a 64-pixel texture and tileScale 2 gives uvMaxX = 2.
				float uvMaxX = dimensions.width_ / (material.mainTexture.width * tileScale);
				float uvMaxY = dimensions.height_ / (material.mainTexture.height * tileScale);
				
				// Both offset components are divided by tileScale and by the texture height to
				// turn them into UV units.
				tileOffset = tileOffset / tileScale / material.mainTexture.height;
				Vector2[] uvs = {tileOffset + Vector2Util.ZERO, tileOffset + new Vector2(uvMaxX, 0), tileOffset + new Vector2(uvMaxX, uvMaxY), tileOffset + new Vector2(0, uvMaxY)};

				Vector3[] vertices = {dimensions.topLeft_, dimensions.topRight_, dimensions.bottomRight_, dimensions.bottomLeft_};
				Color32[] colors = {ColorUtil.WHITE, ColorUtil.WHITE, ColorUtil.WHITE, ColorUtil.WHITE};
				int[] indices = {0, 1, 2, 0, 2, 3};
				
				setMesh(vertices, uvs, colors, indices, meshFilter.mesh);
				
				meshRenderer.sharedMaterial = material;
				
				setGameObject(gameObject);
			}
		}
		
		public TiledGraphic(List<Vector2> points, Material material, float lineWidth) :
			this(points, material, lineWidth, ColorUtil.WHITE, true) {}
		public TiledGraphic(List<Vector2> points, Material material, float lineWidth, Color color) :
			this(points, material, lineWidth, color, true) {}
		/// <summary>
		/// Three or more points become a border strip, two become a single quad, and fewer than two
		/// throw. Unlike the box constructor, this one builds its game object whether or not the
		/// game is in game mode.
		/// </summary>
		public TiledGraphic(List<Vector2> points, Material material, float lineWidth, Color color, bool closed) {
			GameObject gameObject = new GameObject("TiledLineGraphic", typeof(MeshRenderer), typeof(MeshFilter));
			Renderer meshRenderer = gameObject.GetComponent<Renderer>();
			MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
				
			if (points.Count >= 3) {
				Vector3[] vertices = PolygonUtil.To3D(PolygonUtil.GetBorderVertices(points, lineWidth, closed));
				setShapeBorder(vertices, lineWidth, closed, color, meshFilter.mesh);
			} else if (points.Count == 2) {
				setLine(points[0], points[1], lineWidth, color, meshFilter.mesh);
			} else {
				throw new Exception("Cannot create VectorArt from a single point");
			}
			
			meshRenderer.sharedMaterial = material;
			
			setGameObject(gameObject);
		}
		
		/* assumes that the polygons where the vertices are going to be drawn are CCW */
		private void setShapeBorder(Vector3[] vertices, float lineWidth, bool closed, Color32 color, Mesh target) {
			// Vertices come in pairs, one pair per point, so a closed four-point shape gives 8
			// vertices, 4 edges and 24 index slots: 6 for the closing quad plus 6 for each of the
			// 3 loop steps. When the shape is not closed, the last 6 slots stay zero and form
			// degenerate triangles that cover no area.
			int edgeNumber = vertices.Length / 2;
			Color32[] colors = new Color32[vertices.Length];
			Vector2[] uvs = new Vector2[vertices.Length];
			int[] indices = new int[6 * edgeNumber]; // times six b/c 2 triangles per edge and 3 verts per triangle
			
			// Starts at -1 because every write pre-increments it.
			int currentIndicesIndex = -1;
			
			int lastVertex = vertices.Length - 1;
			
			colors[0] = color;
			colors[1] = color;
			uvs[0] = Vector2Util.ZERO;
			uvs[1] = Vector2Util.UNIT_Y;
			
			// The closing quad joins the last pair back to the first pair.
			if (closed) {
				indices[++currentIndicesIndex] = 0;
				indices[++currentIndicesIndex] = lastVertex;
				indices[++currentIndicesIndex] = 1;
							
				indices[++currentIndicesIndex] = 0;
				indices[++currentIndicesIndex] = lastVertex - 1;
				indices[++currentIndicesIndex] = lastVertex;
			}
			
			// Each step gives pair i the u value i, so the texture repeats once per edge, and v
			// values of 0 and 1 across the width. It then adds two triangles between pair i and
			// pair i-1.
			for (int i = 1; i < edgeNumber; ++i) {
				int currentVertex = i * 2;
				
				colors[currentVertex] = color;
				colors[currentVertex + 1] = color;
				uvs[currentVertex] = new Vector2(i, 0);
				uvs[currentVertex + 1] = new Vector2(i, 1);
				
				indices[++currentIndicesIndex] = currentVertex;
				indices[++currentIndicesIndex] = currentVertex - 1;
				indices[++currentIndicesIndex] = currentVertex + 1;
				
				indices[++currentIndicesIndex] = currentVertex;
				indices[++currentIndicesIndex] = currentVertex - 2;
				indices[++currentIndicesIndex] = currentVertex - 1;
			}
			
			setMesh(vertices, uvs, colors, indices, target);
		}
		
		private void setLine(Vector2 start, Vector2 end, float borderWidth, Color32 color, Mesh target) {
			// The normal becomes the unit perpendicular to the segment, scaled to half the width,
			// so the two corners at each end sit borderWidth apart.
			Vector2 normal = end - start;
			normal.Normalize();
			normal = Vector2Util.PerpCopy(normal);
			normal *= 0.5f * borderWidth;
			
			Vector3[] vertices = new Vector3[] {start - normal, start + normal, end - normal, end + normal};
			// As in setShapeBorder, v runs from 0 to 1 across the width, so the fake AA fade also
			// applies to single lines.
			Vector2[] uvs = new Vector2[] {Vector2Util.ZERO, Vector2Util.UNIT_Y, Vector2Util.UNIT_X, Vector2Util.ONE};
			int[] indices = new int[] {0, 1, 3, 0, 3, 2};
			
			Color32[] colors = new Color32[] {color, color, color, color};
			
			setMesh(vertices, uvs, colors, indices, target);
		}
		
		private void setMesh(Vector3[] verts, Vector2[] uvs, Color32[] colors, int[] indices, Mesh target) {
			// Clearing first stops the new vertices from clashing with triangles left from a
			// previous mesh. Vertices are set before triangles because Unity checks triangle
			// indices against the current vertex count.
			target.Clear();
		
			target.vertices = verts;
			target.triangles = indices;
			target.colors32 = colors;
			target.uv = uvs;
			
			// Recomputes normals and bounds from the new vertices; Unity culls by these bounds.
			target.RecalculateNormals();
			target.RecalculateBounds();
		}
	}
}
