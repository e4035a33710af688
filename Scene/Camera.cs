/*
 * Positions a Unity orthographic camera over one viewport. The constructor turns the viewport's
 * box into a letterboxed pixel rectangle and sets up the Unity camera. The move methods keep a
 * view box inside the bounds box. vPos_ holds the clamped, unshaken centre, and each move rebuilds
 * vField_ from it or from a target, clamps, then adds the shaker's offset. updateGraphics advances
 * the shaker each frame and places the Unity camera at the result, rounded to whole units.
 */
using UnityEngine;
using Util;
using Math;

namespace Scene
{
public class Camera
{
  private const float SHAKE_TIME  = 0.125f;
  private const int   SHAKE_COUNT = 4;

  internal Viewport           vPort_;
  internal Math.AABBox        bounds_;
  internal Vector2            vPos_   = default( Vector2 );
  internal Math.AABBox        vField_ = default( Math.AABBox );

  private PositionShaker      positionShaker_;
  private GameObject          unityCamObj_;
  private UnityEngine.Camera  unityCam_;

  public Camera( Viewport vPort, Math.AABBox vField ) : this( vPort, vField, Math.AABBox.UNLIMITED )
  {
  }

  public Camera( Viewport vPort, Math.AABBox vField, Math.AABBox bounds )
  {
    vPort_  = vPort;
    vField_ = vField;
    vPos_   = vField_.center_;
    bounds_ = bounds;

    // Screen rects grow upwards, so top and bottom are flipped
    Math.AABBox camRect = vPort_.dims_;
    float flippedBottom = ViewportType.DEFAULT_DIMS.height_ - camRect.t_;
    camRect.t_          = ViewportType.DEFAULT_DIMS.height_ - camRect.b_;
    camRect.b_          = flippedBottom;

    // The design size is fitted inside the screen using the smaller of the two scales, and the
    // leftover space is split evenly as offset; for a 480-by-320 design on a 1024-by-768 screen,
    // scaleX is about 2.133 and scaleY 2.4, so scale is 2.133 and the rectangle is shifted about
    // 42.7 pixels vertically.
    float scaleX = Screen.width / ViewportType.DEFAULT_DIMS.width_;
    float scaleY = Screen.height / ViewportType.DEFAULT_DIMS.height_;
    float scale  = ( scaleX < scaleY ) ? scaleX : scaleY;

    Vector2 offset = new Vector2( ( Screen.width - ViewportType.DEFAULT_DIMS.width_ * scale ) / 2f,
                                  ( Screen.height - ViewportType.DEFAULT_DIMS.height_ * scale ) / 2f );
    camRect.scaleFromOrigin( scale );
    camRect.floor();
    camRect.move( offset );

    unityCamObj_ = new GameObject( vPort_.type_.name_ + "Camera", typeof( UnityEngine.Camera ) );
    unityCam_    = unityCamObj_.GetComponent<UnityEngine.Camera>();
    if( vPort.type_ == ViewportType.COVER )
    {
      unityCamObj_.AddComponent<GUILayer>();
    }

    unityCam_.backgroundColor     = vPort_.bgColor_;
    unityCam_.orthographic        = true;
    unityCam_.cullingMask         = vPort_.type_.sceneType_.cullingMask_;
    unityCam_.pixelRect           = ( Rect )camRect;
    unityCam_.useOcclusionCulling = false;

    // A transparent background colour leaves the buffer uncleared, so whatever is already drawn
    // there shows through.
    if( vPort_.bgColor_.a > 0f )
      unityCam_.clearFlags = CameraClearFlags.SolidColor;
    else
      unityCam_.clearFlags = CameraClearFlags.Nothing;

    // Half the viewport height makes one world unit match one viewport unit vertically.
    unityCam_.orthographicSize      = vPort_.dims_.height_ / 2f;
    unityCam_.enabled               = false;
    unityCam_.transform.position    = Vector3Util.RoundCopy( new Vector3( vField_.center_.x, vField_.center_.y, 10f ) );
    // These angles equal a half turn about x: the camera at z 10 looks toward negative z and world
    // y grows down the screen, which matches boxes whose t_ is smaller than b_.
    unityCam_.transform.eulerAngles = new Vector3( 0f, 180f, 180f );

    positionShaker_ = new PositionShaker( vPos_, SHAKE_TIME, SHAKE_COUNT );
  }

  public void shake( float magnitude )
  {
    positionShaker_.shake( magnitude );
  }

  public void move( Vector2 dist )
  {
    // Starting from vPos_ drops the previous shake offset, so shake offsets do not accumulate
    // across calls.
    vField_.moveTo( vPos_ );
    vField_.move( dist );
    clampToBounds();
    // clampToBounds stores vPos_ before the shake is added, so the shaken view may leave the bounds.
    vField_.move( positionShaker_.getOffset() );
    unityCam_.transform.position = Vector3Util.RoundCopy( new Vector3( vField_.center_.x, vField_.center_.y, 10f ) );
  }

  public void moveTo( Vector2 pos )
  {
    vField_.moveTo( pos );
    clampToBounds();
    vField_.move( positionShaker_.getOffset() );
    unityCam_.transform.position = Vector3Util.RoundCopy( new Vector3( vField_.center_.x, vField_.center_.y, 10f ) );
  }

  public Vector2 getPosition()
  {
    return vField_.center_;
  }

  public Math.AABBox getView()
  {
    return vField_;
  }

  internal void show()
  {
    unityCam_.enabled = true;
  }

  internal void hide()
  {
    unityCam_.enabled = false;
  }

  internal void refreshCamOnTop()
  {
    if( unityCam_.enabled )
    {
      unityCam_.enabled = false;
      unityCam_.enabled = true;
    }
  }

  internal void clampToBounds()
  {
    Vector2 correction = Vector2.zero;

    // Within an EPSILON tolerance, the left edge is checked before the right and the top before
    // the bottom, so a view wider than the bounds aligns to bounds_.l_; for example, bounds
    // 0..1000 and a view of -20..460 give correction.x = 20.
    if( vField_.l_ < bounds_.l_ - MathUtil.EPSILON )
      correction.x = bounds_.l_ - vField_.l_;
    else if( vField_.r_ > bounds_.r_ + MathUtil.EPSILON )
      correction.x = bounds_.r_ - vField_.r_;

    if( vField_.t_ < bounds_.t_ - MathUtil.EPSILON )
      correction.y = bounds_.t_ - vField_.t_;
    else if( vField_.b_ > bounds_.b_ + MathUtil.EPSILON )
      correction.y = bounds_.b_ - vField_.b_;

    vField_.move( correction );
    // The clamped centre is stored in vPos_ and in the shaker, making it the base that the next
    // move and shake start from.
    vPos_ = vField_.center_;
    positionShaker_.moveTo( vField_.center_ );
    unityCam_.transform.position = Vector3Util.FloorCopy( new Vector3( vField_.center_.x, vField_.center_.y, 10f ) );
  }

  internal void updateGraphics( float elapsedTime )
  {
    positionShaker_.update( elapsedTime );
    // The view follows whatever position the shaker reports after advancing by elapsedTime.
    vField_.moveTo( positionShaker_.getPosition() );
    unityCam_.transform.position = Vector3Util.RoundCopy( new Vector3( vField_.center_.x, vField_.center_.y, 10f ) );
  }

  public float getFarClippingPlane()
  {
    return unityCam_.farClipPlane;
  }
}
}
