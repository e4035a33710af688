/*
 * Emits particles from random points in a disc around the emitter position. Each particle moves
 * straight outward from the centre at a speed drawn from a range, and scale_ stretches both the
 * disc radius and the speed.
 */
using Util;
using Math;


using UnityEngine;

namespace Ragdoll
{
   public class RagdollParticleEmitterCircle : RagdollParticleEmitter
   {
      private float radius_;
      private Range initialSpeed_;

      private Vector2 emitPos_;
      private Vector2 emitSpd_;

      public RagdollParticleEmitterCircle( float radius, Range initialSpeed ) : base() {
         this.radius_ = radius;
         this.initialSpeed_ = initialSpeed;
      }

      public override float getSpeed() {
         float r = MathUtil.Rand();
         return initialSpeed_.getValue( r )*scale_;
      }

      internal override RagdollParticle emit( float lifeTime, float killTime ) {
         //get primary particle position
         float r = MathUtil.Rand();

         // The distance is uniform along the radius rather than over the area, so points gather
         // near the centre.
         float emitRadius = MathUtil.Rand()*this.radius_*this.scale_;
         float speed = initialSpeed_.getValue( r )*scale_;

         float a = MathUtil.Rand()*360;
         float angle = a*Mathf.Deg2Rad;

         float cos = Mathf.Cos( angle );
         float sin = Mathf.Sin( angle );

         emitPos_.x = cos*emitRadius + pos_.x;
         emitPos_.y = sin*emitRadius + pos_.y;

         emitSpd_.x = cos*speed;
         emitSpd_.y = sin*speed;

         return new RagdollParticle( lifeTime, killTime, emitPos_, emitSpd_ );
      }

      /// <summary>
      /// Only the radius and speed range are copied; position, angle and scale start at their
      /// defaults.
      /// </summary>
      public override object Clone() {
         return new RagdollParticleEmitterCircle( radius_, initialSpeed_ );
      }
   }
}
