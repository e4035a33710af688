using UnityEngine;
using Util;

namespace Scene
{
/// <summary>
/// A base position plus a shake offset. A shake lasts shakeTime seconds; the offset jumps
/// shakeCount times to a random direction and fades linearly to zero.
/// </summary>
public class PositionShaker
{
  private readonly float shakeTime_;
  private readonly int   shakeCount_;

  private Vector2 pos_;
  private Vector2 offset_    = Vector2.zero;
  private Vector2 direction_ = Vector2.zero;
  private float   magnitude_ = 0f;
  private float   timeLeft_  = 0f;
  private int     jump_      = -1;

  public PositionShaker( Vector2 pos, float shakeTime, int shakeCount )
  {
    pos_        = pos;
    shakeTime_  = shakeTime;
    shakeCount_ = shakeCount;
  }

  /// <summary>
  /// Starts a shake, or restarts the running one with the larger magnitude.
  /// </summary>
  public void shake( float magnitude )
  {
    magnitude_ = Mathf.Max( magnitude, magnitude_ * timeLeft_ / shakeTime_ );
    timeLeft_  = shakeTime_;
    jump_      = -1;
  }

  public void update( float elapsedTime )
  {
    if( timeLeft_ <= 0f )
      return;

    timeLeft_ -= elapsedTime;
    if( timeLeft_ <= 0f )
    {
      timeLeft_ = 0f;
      offset_   = Vector2.zero;
      return;
    }

    int jump = System.Math.Min( shakeCount_ - 1, (int)( ( shakeTime_ - timeLeft_ ) * shakeCount_ / shakeTime_ ) );
    if( jump != jump_ )
    {
      jump_ = jump;
      float angle = RandomMgr.Instance.gen_.randFloat() * 2f * Mathf.PI;
      direction_  = new Vector2( Mathf.Cos( angle ), Mathf.Sin( angle ) );
    }
    offset_ = direction_ * ( magnitude_ * timeLeft_ / shakeTime_ );
  }

  public void moveTo( Vector2 pos )
  {
    pos_ = pos;
  }

  public Vector2 getPosition()
  {
    return pos_ + offset_;
  }

  public Vector2 getOffset()
  {
    return offset_;
  }
}
}
