/*
 * Contract for one draw layer that holds objects, re-sorts them after dirty marks and renders them
 * while advancing a shared sorting counter.
 */
using UnityEngine;
using Util;
using Math;

namespace Scene
{
public abstract class SceneLayer
{
  public abstract bool isEmpty();
  internal abstract void addSceneObject( SceneObject obj );
  internal abstract void removeSceneObject( SceneObject obj );
  public abstract void render( Camera cam, ref int unitySortingOrder );
  internal abstract void dirty( SceneObject obj );
}
}
