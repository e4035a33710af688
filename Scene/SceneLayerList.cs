/*
 * Keeps a layer's objects in a list that is re-sorted lazily, right before render, by zIndex_ and
 * then tIndex_. Adding, removing or re-indexing an object marks it dirty. updateBroadphase gives
 * dirty objects their staged nextZ_/nextT_, sorts only them, and merges them with the clean
 * objects, which stay in order from the previous pass. currIndex_ holds an object's slot in
 * objects_, so removal can swap it with the last element in constant time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Util;
using Math;

namespace Scene
{



public class SceneLayerList : SceneLayer
{
  private List<SceneObject> objects_       = new List<SceneObject>();
  private List<SceneObject> orderedObjects_ = new List<SceneObject>();
  private List<SceneObject> tempObjects_;
  private List<SceneObject> dirtyObjs_     = new List<SceneObject>();
  private List<SceneObject> cleanObjs_     = new List<SceneObject>();
  
  private bool dirty_         = false;
  private int tIndexCounter_  = 0;
  
  private int objectCount_     = 0;

  public SceneLayerList()
  {
  }

  public override bool isEmpty()
  {
    return objectCount_ == 0;
  }
  
  internal override void addSceneObject( SceneObject obj )
  {
    System.Diagnostics.Debug.Assert( obj.layer_ == null, "Adding an object from another SceneBroadphase. Remove it first" );

    if( obj.layer_ != null )
      throw new Exception( "Adding an object from another SceneBroadphase. Remove it first" );

    obj.layer_ = this;

    objects_.Add( obj ); 
    dirty( obj );
    obj.setActive( true );

    // currIndex_ equals the slot just appended, because objectCount_ has not been incremented yet.
    obj.currIndex_ = objectCount_;
    objectCount_++;
  }

  internal override void removeSceneObject( SceneObject obj )
  {
    System.Diagnostics.Debug.Assert( obj.layer_ == this, "Trying to remove an object from the wrong SceneLayer" );
    objectCount_ --;
    // The last object is fetched before the swap because it takes the removed slot; it is marked
    // dirty so that it gets re-sorted, while clean objects keep their relative order for the
    // merge.
    SceneObject lastObj = objects_[objectCount_];
    ListUtil.RemoveAtWithLastSwap( objects_, obj.currIndex_ );
    lastObj.currIndex_ = obj.currIndex_;
    obj.currIndex_ = -1;
    lastObj.dirty_ = true;
    dirty_         = true;
    obj.dirty_     = false;
    obj.setActive( false );
  }

  
  private void updateBroadphase()
  {
    if( dirty_ )
    {
      // Setting the current zIndexes and properly classifing dirty
      // and clean objects
      for( int j = 0; j < objectCount_; j++ )
      {
        SceneObject currObj = objects_[j];
        if( currObj.dirty_ == true )
        {
          dirtyObjs_.Add( currObj );
          // Staged values from setZIndex and dirty take effect only here, so a pending z change
          // reorders nothing until the next render.
          currObj.zIndex_ = currObj.nextZ_;
          currObj.tIndex_ = currObj.nextT_;
          currObj.dirty_  = false;
        }
        else
        {
          cleanObjs_.Add( currObj );
        }
      }
      // Sorting the new list
      dirtyObjs_.Sort();
      
      //Merging objects
      int mergeIndex  = 0;
      int cleanIndex  = 0;
      int dirtyIndex  = 0;
      int totalDirty  = dirtyObjs_.Count;
      int totalClean  = cleanObjs_.Count;
      orderedObjects_.Clear();
      while(  cleanIndex < totalClean &&  dirtyIndex < totalDirty )
      {
        SceneObject currObj      = cleanObjs_[cleanIndex];
        SceneObject dirtyObj     = dirtyObjs_[dirtyIndex];
        // Ties on zIndex_ fall back to tIndex_, and an exact tie takes the dirty object first; for
        // example, clean (z 2, t 4) and dirty (z 2, t 7) emit the clean one first.
        if( currObj.zIndex_ < dirtyObj.zIndex_ )
        {
          orderedObjects_.Add( currObj );
          currObj.currIndex_ = mergeIndex;
          cleanIndex++;
        }
        else if( dirtyObj.zIndex_ < currObj.zIndex_ )
        {
          orderedObjects_.Add( dirtyObj );
          dirtyObj.currIndex_ = mergeIndex;
          dirtyIndex++;
        }
        else if( currObj.tIndex_ < dirtyObj.tIndex_ )
        {
          orderedObjects_.Add( currObj );
          currObj.currIndex_  = mergeIndex;
          cleanIndex++;
        }
        else
        {
          orderedObjects_.Add( dirtyObj );
          dirtyObj.currIndex_ = mergeIndex;
          dirtyIndex++;
        }
        mergeIndex++;
      }
      while( cleanIndex < totalClean )
      {
        SceneObject clean         = cleanObjs_[cleanIndex];
        orderedObjects_.Add( clean );
        clean.currIndex_          = mergeIndex;
        mergeIndex++;
        cleanIndex++;
      }
      while( dirtyIndex < totalDirty )
      {
        SceneObject dirtyObj         = dirtyObjs_[dirtyIndex];
        orderedObjects_.Add( dirtyObj );
        dirtyObj.currIndex_          = mergeIndex;
        mergeIndex++;
        dirtyIndex++;
      }
      cleanObjs_.Clear();
      dirtyObjs_.Clear();

      // Swapping objects
      tempObjects_              = objects_;
      objects_                  = orderedObjects_;
      orderedObjects_           = tempObjects_;
      dirty_                    = false;
    }
  }

  public override void render( Camera cam, ref int unitySortingOrder )
  {
    updateBroadphase();

    // The offsets shift world positions into view space; a view left edge of 100.4 gives an
    // xOffset of -100.
    int xOffset = -MathUtil.RoundToInt(cam.vField_.l_);
    int yOffset = -MathUtil.RoundToInt(cam.vField_.t_);

    for( int i = 0; i < objectCount_ ; i++ )
    {
      SceneObject currSceneObj = objects_[i];
      if( currSceneObj.visible_ == true )
      {
        unitySortingOrder = currSceneObj.setUnitySortingOrder( unitySortingOrder ); 
        currSceneObj.render( xOffset, yOffset );
      }
    }
  }
  
  internal override void dirty( SceneObject obj )
  {
    dirty_        = true;
    // The counter rises on each call, so the most recently dirtied object sorts last among objects
    // with equal z; a counter at 5 gives nextT_ 6.
    obj.nextT_    = ++tIndexCounter_;
    obj.dirty_    = true;
  }
}
}
