/*
 * Base for anything drawn through a scene: it stores the sorting keys, the group, the layer and
 * scene links, and the Unity GameObject that represents it. Z changes are staged in nextZ_ and
 * nextT_ and are applied only by the owning layer's next sort. Group changes are routed through
 * the scene so that the object moves between layers. The remaining methods mirror visibility,
 * active state, Unity layer and sorting order onto the Renderers or Transforms under gameObjRef_.
 */
using System;
using UnityEngine;
using Util;

namespace Scene
{
public abstract class SceneObject : ICloneable, IFreeable, IComparable<SceneObject>
{
  internal int nextZ_                     = 0;
  internal int zIndex_                    = 0;
  internal int nextT_                     = 0;
  internal int tIndex_                    = 0;
  internal bool visible_                  = true;
  internal bool dirty_                    = false;
  internal ZGroup zGroup_                 = null;
  internal SceneLayer layer_              = null;
  internal Scene scene_                   = null;
  internal int currIndex_                 = 0;
  internal SceneType sceneType_           = null;

  internal GameObject gameObjRef_         = null;

  public abstract object Clone();
  public abstract void render( int offsetX, int offsetY );

  public int CompareTo( SceneObject other )
  {
    // Orders by zIndex_, then by tIndex_; for example, z 3 against z 5 gives -2, so the first
    // object sorts earlier.
    int result = zIndex_ - other.zIndex_;
    if( result == 0 )
    {
      return tIndex_ - other.tIndex_;
    }
    else
      return result;
  }

  public SceneObject() : this( null, ZGroup.DEFAULT, 0 )
  {
  }

  public SceneObject( SceneType sceneType ) : this( sceneType, ZGroup.DEFAULT, 0 )
  {
  }

  public SceneObject( SceneType sceneType, ZGroup zGroup) : this( sceneType, zGroup, 0 )
  {
  }

  public SceneObject( SceneType sceneType, ZGroup zGroup, int z )
  {
    zIndex_    = z;
    nextZ_     = z;
    zGroup_    = zGroup;
    sceneType_ = sceneType;
  }

  /// <summary>
  /// tIndex_, nextT_, dirty_ and currIndex_ are not copied and keep their field defaults.
  /// </summary>
  protected SceneObject( SceneObject o ) 
  {
    nextZ_       = o.nextZ_;
    zIndex_      = o.zIndex_;
    zGroup_      = o.zGroup_;
    visible_     = o.visible_;
    layer_       = o.layer_;
    scene_       = o.scene_;
    sceneType_   = o.sceneType_;
    gameObjRef_ = o.gameObjRef_;
  }

  public void setZGroup( ZGroup group )
  {
    if( group == null )
      group = ZGroup.DEFAULT;

    if( scene_ != null )
    {
      // The scene is told before zGroup_ is assigned because moveToGroup compares against the old
      // group; a null group falls back to DEFAULT.
      scene_.moveToGroup( this, group );
    }
    zGroup_ = group;
  }

  public ZGroup getZGroup()
  {
    return zGroup_;
  }

  public void setZIndex( float z )
  {
    // The cast truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
    setZIndex( ( int )z );
  }
  
  public void setZIndex( int z )
  {
    // Inside a layer the new value is only staged in nextZ_ and applied at the layer's next sort;
    // outside a layer it is applied at once.
    if( layer_ != null )
    {
      layer_.dirty( this );
    }
    else
    {
      zIndex_ = z;
    }
    nextZ_  = z;
  }

  public int getZIndex()
  {
    // Returns the staged value, so a pending change is already visible here.
    return nextZ_;
  }
  
  public int setUnitySortingOrder( int sortingOrder )
  {
    // Each Renderer under the object, inactive ones included, takes consecutive orders; starting
    // at 10 with three renderers gives 10, 11 and 12, and the method returns 13.
    Renderer[] renderers = gameObjRef_.GetComponentsInChildren<Renderer>(true);
    foreach( Renderer r in renderers )
    {
      r.sortingOrder = sortingOrder;
      sortingOrder++;
    }
    return sortingOrder;
  }

  public void setVisible( bool visible )
  {
    visible_ = visible;
    Renderer[] renderers = gameObjRef_.GetComponentsInChildren< Renderer >(true);
    foreach( Renderer r in renderers )
    {
      r.enabled = visible_;
    }
  }

  public bool getVisible()
  {
    return visible_;
  }

  public void setSceneType( SceneType sceneType )
  {
    if( sceneType_ != sceneType )
    {
      sceneType_ = sceneType;
      // An object already in a layer is removed from its scene and passed to
      // SceneMgr.Instance.addSceneObject again.
      if( layer_ != null )
      {
        removeFromScene();
        SceneMgr.Instance.addSceneObject( this );
      }
    }
    
    if( gameObjRef_ != null )
    {
      gameObjRef_.layer = sceneType_.layer_;
      if( gameObjRef_.transform.childCount > 0 )
      {
        updateChildrenLayer( gameObjRef_.transform );
      }
    }
  }

  private void updateChildrenLayer( Transform parent )
  {
    foreach( Transform t in parent )
    {
      // Each child takes its parent's Unity layer, so the root's layer spreads down the whole
      // hierarchy.
      t.gameObject.layer = parent.gameObject.layer;
      if( t.gameObject.transform.childCount > 0 )
      {
        updateChildrenLayer( t.gameObject.transform );
      }
    }
  }

  internal void setSceneTypeToCover()
  {
    if( gameObjRef_ != null )
    {
      // Only the Unity layer changes; sceneType_ keeps its value.
      gameObjRef_.layer = SceneType.COVER.layer_;
      if( gameObjRef_.transform.childCount > 0 )
      {
        updateChildrenLayer( gameObjRef_.transform );
      }
    }
  }
  
  public SceneType getSceneType()
  {
    return sceneType_;
  }

  internal void setActive( bool active )
  {
    if( gameObjRef_ != null )
    {
      gameObjRef_.SetActive( active );
      if( gameObjRef_.transform.childCount > 0 )
      {
        setChildrenActive( gameObjRef_.transform, active );
      }
    }
  }

  internal void setChildrenActive( Transform parent, bool active )
  {
    foreach( Transform t in parent )
    {
      t.gameObject.SetActive( active );
      if( t.gameObject.transform.childCount > 0 )
      {
        setChildrenActive( t.gameObject.transform, active );
      }
    }
  }
  
  public bool inScene()
  {
    return ( scene_ != null );
  }
  
  public void removeFromScene()
  {
    if( scene_ != null )
    {
      scene_.removeSceneObject( this );
      scene_ = null;
    }
  }

  protected void setGameObjRef( GameObject gameObjRef )
  {
    if( gameObjRef_ != null )
    {
      // A replacement GameObject inherits the old one's active state.
      bool active = gameObjRef_.activeSelf;
      gameObjRef_ = gameObjRef;
      setActive( active );
    }
    else
    {
      gameObjRef_ = gameObjRef;
    }
    
    if( sceneType_ != null )
    {
      gameObjRef_.layer = sceneType_.layer_;
      if( gameObjRef_.transform.childCount > 0 )
      {
        updateChildrenLayer( gameObjRef_.transform );
      }
    }
  }
  
  public virtual void free()
  {
    removeFromScene();
    // Resets display state after the object leaves the scene; zGroup_ and the z keys keep their
    // values.
    visible_    = true;
    sceneType_  = null;
    gameObjRef_ = null;
  }
}
}
