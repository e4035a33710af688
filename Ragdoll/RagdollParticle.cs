/*
 * Per-particle state for the ragdoll system. Velocity is a unit direction dir_ plus a scalar
 * speed_, so forces rebuild the vector, renormalise and store the magnitude back. force_ gathers
 * collision push-out offsets, and next_ chains particles in a list ending in null.
 */
using UnityEngine;

namespace Ragdoll
{
   public class RagdollParticle
   {
      //the higher this number, the faster the picture expands.
      public const float GRAPHIC_STRETCH_SPEED = 65;

      internal float killTime_;
      internal float lifeTime_;
      internal float deathTime_;

      internal float speed_;

      internal Vector2 pos_;
      internal Vector2 dir_;

      internal Vector2 force_;
      internal bool ignoreFriction_;

      internal RagdollParticle next_ = null;

      public RagdollParticle( float lifeTime, float killTime, Vector2 pos, Vector2 spd ) {
         this.lifeTime_ = lifeTime;
         this.killTime_ = killTime;
         this.deathTime_ = float.MaxValue;
         this.pos_ = pos;

         this.dir_ = spd;
         this.speed_ = this.dir_.magnitude;
         this.dir_.Normalize();

         this.force_.x = 0;
         this.force_.y = 0;
         this.ignoreFriction_ = false;
      }

      public RagdollParticle() {
      }
   }
}
