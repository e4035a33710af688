/*
 * Base for emitters that create ragdoll particles. It holds a position, an angle and a scale, and
 * subclasses supply emit and getSpeed.
 */
using Math;

using UnityEngine;

namespace Ragdoll
{
   public abstract class RagdollParticleEmitter
   {
      protected Vector2 pos_;
      protected float angle_ = 0;
      /// <summary>
      /// Multiplier that RagdollParticleEmitterCircle applies to both its emit radius and its
      /// speeds.
      /// </summary>
      protected float scale_ = 1;

      public abstract float getSpeed();
      internal abstract RagdollParticle emit( float lifeTime, float killTime );

      public abstract object Clone();

      public RagdollParticleEmitter() {
      }

      public void move( Vector2 dist ) {
         this.pos_ += dist;
      }

      public void moveTo( Vector2 pos ) {
         this.pos_ = pos;
      }

      public Vector2 getPosition() {
         return pos_;
      }

      /// <summary>
      /// Adds to the current angle, where rotateTo replaces it.
      /// </summary>
      public void rotate( float angle ) {
         angle_ += angle;
      }

      public void rotateTo( float angle ) {
         this.angle_ = angle;
      }

      public void setScale( float scale ) {
         this.scale_ = scale;
      }

      public float getScale() {
         return scale_;
      }

   }
}
