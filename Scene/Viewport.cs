/*
 * Pairs a scene with its own camera and view box; updateGraphics moves the camera first so the
 * scene renders with this frame's view.
 */
using UnityEngine;
using System;
using Util;
using Math;

namespace Scene
{
public class Viewport
{
  internal ViewportType type_;
  internal Math.AABBox dims_;
  internal Camera      camera_;
  internal bool        isVisible_ = false;
  internal Scene       scene_;
  internal Color       bgColor_;

  private int          showCount_;

  public Viewport( ViewportType type,
                   Scene scene )
  {
    type_      = type;
    scene_     = scene;
    dims_      = type.dims_;
    bgColor_   = type.bgColor_;
    isVisible_ = false;
    showCount_ = 0;
    camera_    = new Camera( this, dims_, type.bounds_ );
  }

  public bool isVisible()
  {
    return isVisible_;
  }

  public Camera getCamera()
  {
    return camera_;
  }

  public Math.AABBox getDims()
  {
    return dims_;
  }

  internal void show()
  {
    isVisible_ = true;
    camera_.show();
    // Shows are counted: after two shows and one hide the viewport stays visible, and only the
    // hide that brings the count to zero disables the camera.
    showCount_++;
  }

  internal void hide()
  {
    showCount_--;
    if( showCount_ == 0 )
    {
      camera_.hide();
      isVisible_ = false;
    }
  }

  internal void updateGraphics( float elapsedTime )
  {
    camera_.updateGraphics( elapsedTime );
    scene_.render( camera_ );
  }
}
}
