/*
 * Abstract base for particle emitters. It holds a position, angle and scale that ParticleSystem
 * overwrites from its own transform before each update, and subclasses turn these into particles
 * through emit. Clone lets each ParticleSystem own a separate emitter copy taken from its
 * ParticleType.
 */
using UnityEngine;
using System;
using Util;

namespace Gfx {
    public abstract class ParticleEmitter : IFreeable, ICloneable {
        internal abstract Particle emit(Graphic graphic, float lifeTime, float killTime);

        protected float angle_ = 0.0f;
        protected float scale_ = 1.0f;
        protected Vector2 pos_ = new Vector2();

        public ParticleEmitter() {}
        protected ParticleEmitter(ParticleEmitter o) {
            angle_ = o.angle_;
            scale_ = o.scale_;
            pos_ = o.pos_;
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

        public void rotate(float angleDegrees) {
            angle_ += angleDegrees;
        }

        public void rotateTo(float angleDegrees) {
            angle_ = angleDegrees;
        }
		
		/**
		 * @param scale: scale can't be 0.0f or less
		 */
        public void setScale(float scale) {
            scale_ = scale;
        }

        public float getScale() {
            return scale_;
        }

        /// <summary>
        /// Resets to the values a new emitter starts with: no rotation, scale 1, position at the
        /// origin.
        /// </summary>
        public virtual void free() {
            angle_ = 0.0f;
            scale_ = 1.0f;
            pos_.x = 0.0f;
            pos_.y = 0.0f;
        }

        public abstract object Clone();
    }
}
