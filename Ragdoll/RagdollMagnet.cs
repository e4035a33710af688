/*
 * Magnets that pull ragdoll particles, kept in a circular doubly linked list whose head is a
 * self-linked sentinel made by the parameterless constructor. RagdollMgr walks from the head's
 * next_ until it returns to the head, and free() unlinks a magnet so it stops acting.
 */
using UnityEngine;

namespace Ragdoll
{
   public class RagdollMagnet
   {
      /**
       * Node used to provide a doubly linked list of ragdoll magnets.
       */
      internal RagdollMagnet prev_, next_;

      internal Vector2 pos_;
      internal float radius_;
      /// <summary>
      /// Radius squared, cached so distance checks need no square root.
      /// </summary>
      internal float rSqrd_;
      internal float force_;

      internal void removeFromList() {
         prev_.next_ = next_;
         next_.prev_ = prev_; 
         // Self-linking after unlinking makes a second removeFromList call harmless.
         prev_ = this;
         next_ = this;
      }

      internal void addAfter(RagdollMagnet o) {
         o.next_ = next_;
         o.prev_ = this;
         next_.prev_ = o;
         next_ = o;
      }

      internal void addBefore(RagdollMagnet o) {
         o.next_ = this;
         o.prev_ = prev_;
         prev_.next_ = o;
         prev_ = o;
      }

      internal RagdollMagnet() {
         next_ = this;
         prev_ = this;
      }

      internal RagdollMagnet(Vector2 pos, float radius, float force) : this() {
         pos_ = pos;
         radius_ = radius;
         rSqrd_ = radius * radius;
         force_ = force;
      }

      public void move(Vector2 dist) {
         pos_ += dist;
      }

      public void moveTo(Vector2 pos) {
         pos_ = pos;
      }

      public Vector2 getPosition() {
         return pos_;
      }

      public void free() {
         removeFromList();
      }
   }
}
