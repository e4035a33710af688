/*
 * Extension methods that turn collision shapes, collidable objects, axis-aligned boxes, broadphase
 * contents and nav-grid path data into drawable Graphic and GraphicSceneObject instances, plus
 * DebugDrawer helpers. Each family of overloads fills in defaults (border width 1, clear fill,
 * ZGroup.DEFAULT, z 0) and forwards to one full overload that does the work. Outlines become
 * closed VectorArt, and assemblies of shapes are flattened recursively into one union Graphic.
 * Once a temporary graphic has been wrapped by a scene object or merged into a union, it is freed
 * straight away.
 */
using System.Collections.Generic;
using UnityEngine;

using Collision;
using Gfx;
using Math;
using Scene;
using Util;
using Nav;

namespace GameUtil {
  public static class DrawUtil {
    /// <summary>
    /// Border width used by every overload that takes no width, including the DebugDrawer helpers.
    /// </summary>
    public static readonly float DEFAULT_BORDER_WIDTH = 1f;

    #region Extend CollisionShape
    public static Graphic toGraphic(this CollisionShape shape, Color borderColor) {
      return toGraphic(shape, borderColor, DEFAULT_BORDER_WIDTH, ColorUtil.CLEAR);
    }

    public static Graphic toGraphic(this CollisionShape shape,
        Color borderColor, float borderWidth) {
      return toGraphic(shape, borderColor, borderWidth, ColorUtil.CLEAR);
    }

    /// <summary>
    /// Entry point for building a bare Graphic; the other toGraphic overloads only supply default
    /// width and clear fill.
    /// </summary>
    public static Graphic toGraphic(this CollisionShape shape,
        Color borderColor, float borderWidth, Color fillColor) {
      Graphic result;
      // Assemblies go through the recursive union builder. Any other shape is drawn from its
      // relative outline points and then moved to the shape's position.
      if (shape is CollisionShapeAssembly) {
        CollisionShapeAssembly assembly = shape as CollisionShapeAssembly;
        result = CreateAssemblyGraphic(assembly, borderColor, borderWidth, fillColor);
      } else {
        List<Vector2> pts = shape.getRelativeOutlinePoints();
        // The true argument is passed for every outline in this class, so each shape is drawn as a
        // closed loop.
        result = new VectorArt(pts, true, borderColor, borderWidth, fillColor);
        result.moveTo(shape.getPosition());
      }
      return result;
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape,
        SceneType sceneType, Color borderColor) {
      return toSceneObject(shape, sceneType, borderColor, DEFAULT_BORDER_WIDTH, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape,
        SceneType sceneType, Color borderColor, float borderWidth) {
      return toSceneObject(shape, sceneType, borderColor, borderWidth, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup) {
      return toSceneObject(shape, sceneType, borderColor, borderWidth, zGroup, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup,
        int z) {
      return toSceneObject(shape, sceneType, borderColor, borderWidth, zGroup, z, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup,
        float z) {
      // The float z is cast to int, which truncates toward zero: 2.7f becomes 2 and -1.5f becomes
      // -1.
      return toSceneObject(shape, sceneType, borderColor, borderWidth, zGroup, (int)z, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup,
        float z, Color fillColor) {
      return toSceneObject(shape, sceneType, borderColor, borderWidth, zGroup, (int)z, fillColor);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup,
        int z, Color fillColor) {
      // The graphic is built first, wrapped by the scene object, and only then freed. Freeing it
      // before the constructor call would hand the scene object a freed graphic.
      Graphic graphic = toGraphic(shape, borderColor, borderWidth, fillColor);
      GraphicSceneObject result = new GraphicSceneObject(graphic, sceneType, zGroup, z);
      graphic.free();
      return result;
    }

    private static Graphic CreateAssemblyGraphic(CollisionShapeAssembly assembly
        , Color borderColor, float borderWidth, Color fillColor) {
      // Nested assemblies are allowed; each one is drawn by a recursive call, so any depth
      // flattens into one Graphic.
      List<CollisionShape> shapes = assembly.getShapes();
      int numShapes = shapes.Count;
      if (numShapes > 0) {
        // Since this is all immediate drawing, and our task is to return a Graphic (not a
        // SceneObject), we memory manage by creating one big union graphic and freeing all
        // the shape Graphics as we go along
        CollisionShape shape = shapes[0];
        Graphic sg;
        if (shape is CollisionShapeAssembly) {
          sg = CreateAssemblyGraphic(shape as CollisionShapeAssembly, borderColor, borderWidth, fillColor);
        } else {
          List<Vector2> pts = shape.getRelativeOutlinePoints();
          sg = new VectorArt(pts, true, borderColor, borderWidth, fillColor);
          sg.moveTo(shape.getPosition());
        }
        // The first shape's graphic seeds the union, and the loop below starts at index 1 to add
        // the rest. For shapes A, B and C, the result is built from A and then gets B and C added.
        Graphic result = new Graphic(sg);
        sg.free();
        for (int i = 1; i < numShapes; i++) {
          shape = shapes[i];
          if (shape is CollisionShapeAssembly) {
            sg = CreateAssemblyGraphic(shape as CollisionShapeAssembly, borderColor, borderWidth, fillColor);
          } else {
            List<Vector2> pts = shape.getRelativeOutlinePoints();
            sg = new VectorArt(pts, true, borderColor, borderWidth, fillColor);
            // moveTo only applies to plain shapes; a nested assembly's union already holds its
            // children at their own positions.
            sg.moveTo(shape.getPosition());
          }
          // Each child graphic is freed right after being added, so only the union stays alive.
          result.addGraphic(sg);
          sg.free();
        }
        return result;
      } else {
        // An empty assembly yields the shared Graphic.DUMMY instead of a new graphic.
        return Graphic.DUMMY;
      }
    }
    #endregion

    #region Extend CollidableObject<T>
    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj,
        SceneType sceneType, Color borderColor) where T : CollidableObject<T> {
      return toSceneObject<T>(obj, sceneType, borderColor, DEFAULT_BORDER_WIDTH, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj,
        SceneType sceneType, Color borderColor, float borderWidth) where T : CollidableObject<T> {
      return toSceneObject<T>(obj, sceneType, borderColor, borderWidth, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj,
        SceneType sceneType, Color borderColor, float borderWidth,
        ZGroup zGroup) where T : CollidableObject<T> {
      return toSceneObject<T>(obj, sceneType, borderColor, borderWidth, zGroup, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj,
        SceneType sceneType, Color borderColor, float borderWidth,
        ZGroup zGroup, int z) where T : CollidableObject<T> {
      return toSceneObject<T>(obj, sceneType, borderColor, borderWidth, zGroup, z, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup,
        int z, Color fillColor) where T : CollidableObject<T> {
      // Unlike the CollisionShape path, this takes the object's shape outline directly: the shape
      // is not checked for being an assembly and the graphic is not moved to the shape's position.
      List<Vector2> pts = obj.getShape().getRelativeOutlinePoints();
      VectorArt vg = new VectorArt(pts, true, borderColor, borderWidth, fillColor);
      GraphicSceneObject result = new GraphicSceneObject(vg, sceneType, zGroup, z);
      // Freed only after the scene object has been built from it, as in the other full overloads.
      vg.free();
      return result;
    }
    #endregion

    #region Extend AABBox
    public static GraphicSceneObject toSceneObject(this AABBox dims,
        SceneType sceneType, Color borderColor) {
      return toSceneObject(dims, sceneType, borderColor, DEFAULT_BORDER_WIDTH, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this AABBox dims,
        SceneType sceneType, Color borderColor, float borderWidth) {
      return toSceneObject(dims, sceneType, borderColor, borderWidth, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this AABBox dims,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup) {
      return toSceneObject(dims, sceneType, borderColor, borderWidth, zGroup, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this AABBox dims,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup,
        int z) {
      return toSceneObject(dims, sceneType, borderColor, borderWidth, zGroup, z, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this AABBox dims,
        SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup,
        int z, Color fillColor) {
      // The box is passed straight to the VectorArt constructor that takes an AABBox, with no
      // outline points computed here.
      VectorArt vg = new VectorArt(dims, borderColor, borderWidth, fillColor);
      GraphicSceneObject result = new GraphicSceneObject(vg, sceneType, zGroup, z);
      vg.free();
      return result;
    }
    #endregion

    #region Extend Broadphase<T>
    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase
        , SceneType sceneType, Color borderColor) where T : CollidableObject<T> {
      return toSceneObjects<T>(broadphase, sceneType, borderColor, DEFAULT_BORDER_WIDTH, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase
        , SceneType sceneType, Color borderColor, float borderWidth) where T : CollidableObject<T> {
      return toSceneObjects<T>(broadphase, sceneType, borderColor, borderWidth, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase
        , SceneType sceneType, Color borderColor, float borderWidth
        , ZGroup zGroup) where T : CollidableObject<T> {
      return toSceneObjects<T>(broadphase, sceneType, borderColor, borderWidth, zGroup, 0, ColorUtil.CLEAR);
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase
        , SceneType sceneType, Color borderColor, float borderWidth
        , ZGroup zGroup, int z) where T : CollidableObject<T> {
      return toSceneObjects<T>(broadphase, sceneType, borderColor, borderWidth, zGroup, z, ColorUtil.CLEAR);
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase
        , SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup
        , int z, Color fillColor) where T : CollidableObject<T> {
      List<GraphicSceneObject> result = new List<GraphicSceneObject>();
      // The explicit enumerator in a using block walks the list the same way a foreach would and
      // disposes it at the end. An empty broadphase yields an empty list.
      using (List<T>.Enumerator it = broadphase.getObjects().GetEnumerator()) {
        T obj;
        while (it.MoveNext()) {
          obj = it.Current;
          // Each object gets its own scene object with identical styling, in the order getObjects
          // returns them.
          result.Add(toSceneObject<T>(obj, sceneType, borderColor, borderWidth, zGroup, z, fillColor));
        }
      }
      return result;
    }
    #endregion

    #region Extend NavGrid
    // For debugging, returns a list of SceneObjects that displays the direction from each cell toward the goal
    public static List<GraphicSceneObject> getPathDisplays(this NavGrid navGrid, int layer, SceneType sceneType) {
      // Obstacle cells are skipped, so the result holds at most one arrow per non-obstacle cell.
      List<NavGridCell> cells = navGrid.getCells();
      List<GraphicSceneObject> result = new List<GraphicSceneObject>();
      Vector2 midPt = Vector2Util.ZERO;
      Vector2 from = Vector2Util.ZERO;
      // One triangle is reset for each cell rather than a new one being allocated per cell; its
      // starting corners are only placeholders.
      CollisionTriangle tri = new CollisionTriangle(Vector2Util.ZERO, Vector2Util.UNIT_X, Vector2Util.UNIT_Y);
      foreach (NavGridCell cell in cells) {
        if (!cell.isObstacle()) {
          // Path info is read per layer, so the same grid can show different arrows for different
          // layers.
          NavGridCellPathInfo info = cell.getPathInfo(layer);
          NavGridCell cellToGoal = info.getCellToGoal();
          float g = info.getG();
          Vector2 cellPos = cell.getPosition();
          Vector2 nextPos = cellToGoal.getPosition();
          // The arrow tip sits halfway between this cell and the next cell toward the goal. For a
          // cell at (0,0) whose next cell is at (2,0), the tip is (1,0).
          midPt = (cellPos + nextPos) * 0.5f;
          from = cellPos;
          // The base is centred on the cell position and built from a quarter of PerpCopy's result
          // for the cell-to-midpoint vector. With the example above, that vector is (1,0) before
          // scaling.
          Vector2 perp = Vector2Util.PerpCopy(midPt - from) * 0.25f;
          tri.reset(from + perp, from - perp, midPt);
          // Colour follows g, clamped to 0..1 over the range 0..20. A g of 5 gives 0.25, a quarter
          // of the way from green toward red, and any g of 20 or more is drawn fully red.
          float normFactor = Mathf.Clamp01(g / 20f);
          // Arrows have no border, only a fill, and sit in the overlay group at the largest int z.
          result.Add(tri.toSceneObject(sceneType, ColorUtil.CLEAR, 0f, ZGroup.OVERLAY, int.MaxValue, ColorUtil.LerpColor(ColorUtil.GREEN, ColorUtil.RED, normFactor)));
        }
      }
      return result;
    }
    #endregion

    #region Extend DebugDrawer
    // Helper functions to have DebugDrawer draw collision shapes
    public static void draw(this DebugDrawer debugDrawer, CollisionShape shape, SceneType sceneType, Color color, float duration) {
      // The result is held in a variable of type SceneObject so it can be passed by ref. C#
      // requires a ref argument to be a variable of exactly the parameter's type.
      SceneObject sceneObj = shape.toSceneObject(sceneType, color, DEFAULT_BORDER_WIDTH);
      // A new scene object is built on every call, so drawing the same shape each frame creates a
      // fresh one each time.
      debugDrawer.draw(ref sceneObj, duration);
    }

    public static void draw(this DebugDrawer debugDrawer, CollisionShape shape, SceneType sceneType, Color color) {
      // Uses the drawer's single-frame duration, so the shape has to be drawn again each frame to
      // stay visible.
      debugDrawer.draw(shape, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, CollisionShape shape, SceneType sceneType) {
      // Adds the DebugDrawerUtil default colour on top of the single-frame duration.
      debugDrawer.draw(shape, sceneType, DebugDrawerUtil.DEFAULT_COLOR, DebugDrawer.SINGLE_FRAME_DURATION);
    }
    #endregion
  }
}
