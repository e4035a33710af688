/*
 * Adds extension overloads to DebugDrawer that wrap a line, circle or text in a scene object and
 * pass it to the drawer for a duration. The shorter line and circle overloads supply DEFAULT_COLOR
 * and DebugDrawer.SINGLE_FRAME_DURATION, then delegate to the full form.
 */
using UnityEngine;
using Scene;
using Util;

namespace Gfx {
	public static class DebugDrawerUtil {
		// Line drawing utils:
		
		public static readonly float BORDER_WIDTH = 1;
		public static readonly Color DEFAULT_COLOR = ColorUtil.RED;
		
		/// <summary>
		/// Builds an open two-point VectorArt with a BORDER_WIDTH outline and a clear fill, and
		/// wraps it for the given scene type. It passes the result by ref to the drawer and frees
		/// the VectorArt once that call returns.
		/// </summary>
		public static void draw(this DebugDrawer debugDrawer, Vector2 start, Vector2 end, SceneType sceneType, Color color, float duration) {
			VectorArt line = new VectorArt(ListUtil.Create<Vector2>(new Vector2[] {start, end}), false, color, BORDER_WIDTH, ColorUtil.CLEAR);
			
			SceneObject sceneObject = new GraphicSceneObject(line, sceneType);
			debugDrawer.draw(ref sceneObject, duration);
			
			line.free();
		}
		
		public static void draw(this DebugDrawer debugDrawer, Vector2 start, Vector2 end, SceneType sceneType, Color color) {
			draw(debugDrawer, start, end, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
		}
		
		public static void draw(this DebugDrawer debugDrawer, Vector2 start, Vector2 end, SceneType sceneType) {
			draw(debugDrawer, start, end, sceneType, DEFAULT_COLOR, DebugDrawer.SINGLE_FRAME_DURATION);
		}
		
		// Circle drawing utils:
		
		public static void draw(this DebugDrawer debugDrawer, Vector2 pos, float radius, SceneType sceneType, Color color, float duration) {
			// Follows the same path as the line overload, using the VectorArt form that takes a
			// center and a radius.
			VectorArt circle = new VectorArt(pos, radius, color, BORDER_WIDTH, ColorUtil.CLEAR);
			
			SceneObject sceneObject = new GraphicSceneObject(circle, sceneType);
			debugDrawer.draw(ref sceneObject, duration);
			
			circle.free();
		}
		public static void draw(this DebugDrawer debugDrawer, Vector2 pos, float radius, SceneType sceneType, Color color) {
			draw(debugDrawer, pos, radius, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
		}
		
		public static void draw(this DebugDrawer debugDrawer, Vector2 pos, float radius, SceneType sceneType) {
			draw(debugDrawer, pos, radius, sceneType, DEFAULT_COLOR, DebugDrawer.SINGLE_FRAME_DURATION);
		}
		
		// Text drawing utils:
		
		public static void draw(this DebugDrawer debugDrawer, string text, Vector2 pos, int fontSize, SceneType sceneType, Color color, float duration) {
			// Centers the text on pos in the DROID font. Unlike the line and circle forms, this
			// overload has no default-color or single-frame shorthand.
			Text textToDraw = new Text(text, FontMgr.DROID, fontSize, color, TextAlignment.Center);
			
			SceneObject sceneObject = new TextSceneObject(textToDraw, sceneType, pos);
			debugDrawer.draw(ref sceneObject, duration);
			
			textToDraw.free();
		}
	}
}
