/*
 * Abstract base for scenes: subclasses place objects into layers and render them, and they must
 * keep objCount_ current because isEmpty reads only that counter.
 */
using UnityEngine;
using Util;
using Math;

namespace Scene
{
public abstract class Scene
{

  protected int objCount_ = 0;
  
  public abstract void addSceneObject( SceneObject obj );
  public abstract void removeSceneObject( SceneObject obj );
  public abstract void render( Camera cam );
  internal abstract void moveToGroup( SceneObject obj, ZGroup newGroup );
  
  public bool isEmpty()
  {
    return objCount_ == 0;
  }
}
}
