/*
 * Splits a scene into one SceneLayer of type T per ZGroup, indexed by the group's integer value,
 * and routes each object to the layer of its zGroup_. Rendering walks the layers in index order
 * and threads one sorting counter through them. As a result, every object in a later group gets a
 * higher Unity sorting order than every object in earlier groups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Util;
using Math;

namespace Scene
{
public class LayeredScene<T> : Scene where T : SceneLayer, new()
{
  private List<T> layers_  = new List<T>();

  public LayeredScene()
  {
    for( int i = 0; i < ( int )ZGroup.SIZE; i++ )
    {
      T newLayer = new T();
      layers_.Add( newLayer );
    }
  }

  public override void addSceneObject( SceneObject obj )
  {
    System.Diagnostics.Debug.Assert( obj.scene_ == null, "Adding an object from another Scene. Remove it first" );
    if( obj.scene_ != null )
      throw new Exception( "Adding an object from another Scene. Remove it first" );

    obj.scene_  = this;
    SceneLayer objLayer = layers_[( int )obj.zGroup_];
    objLayer.addSceneObject( obj );
    objCount_++;
  }

  public override void removeSceneObject( SceneObject obj )
  {
    System.Diagnostics.Debug.Assert( obj.scene_ == this, "Trying to remove an object from the wrong SceneLayer" );
    if( obj.scene_ != this )
      throw new Exception( "Trying to remove an object from the wrong SceneLayer" );

    SceneLayer objLayer = layers_[( int )obj.zGroup_];
    objLayer.removeSceneObject( obj );
    obj.scene_          = null;
    obj.layer_          = null;
    objCount_--;
  }

  public override void render( Camera cam )
  {
    int unitySortingOrder = 0;
    for( int i = 0; i < ( int )ZGroup.SIZE; i++ )
    {
      SceneLayer currentLayer = layers_[i];
      currentLayer.render( cam, ref unitySortingOrder );
    }
  }

  internal override void moveToGroup( SceneObject obj, ZGroup newGroup )
  {
    // setZGroup calls this before it stores the new group, so obj.zGroup_ still names the old
    // group here. When the group is unchanged, the object is only re-dirtied, which gives it a
    // fresh tIndex_ and moves it after objects with the same z.
    if( obj.zGroup_ != newGroup )
    {
      obj.layer_.removeSceneObject( obj );
      obj.layer_ = null;
      SceneLayer newGroupLayer = layers_[( int )newGroup];
      newGroupLayer.addSceneObject( obj );
    }
    else
    {
      obj.layer_.dirty( obj );
    }
  }
}
}
