/*
 * A single particle: a cloned graphic with its own position, velocity and constant acceleration.
 * ParticleSystem integrates these each update and unlinks the particle once its kill time passes.
 * Particles form a singly linked list through next_, headed by an empty node built with the
 * parameterless constructor.
 */
using UnityEngine;
using Math;
using System;
using Util;

namespace Gfx {
    public class Particle : ICloneable {
        internal float killTime_;
        internal float lifeTime_;
        internal Vector2 accel_ = new Vector2();
        internal Vector2 speed_ = new Vector2();
        internal Vector2 pos_;
        internal Graphic gfx_;
        internal Particle next_ = null;

        /// <summary>
        /// Velocity and acceleration point along angle in degrees, and gravity is added on top. For
        /// angle 90, speed 2, accel 1 and gravity (0, -1), speed is about (0, 2) and acceleration
        /// about (0, 0).
        /// </summary>
        internal Particle(Graphic graphic, Vector2 pos, float lifeTime, float killTime, float angle, float speed, float accel, Vector2 gravity, bool orient) {
            lifeTime_ = lifeTime;
            killTime_ = killTime;

            accel_.x = gravity.x;

            float rad = angle * Mathf.Deg2Rad;
            float cos = Mathf.Cos(rad);
            float sin = Mathf.Sin(rad);

            speed_.x = cos * speed;
            speed_.y = sin * speed;

            accel_.x += cos * accel;
            accel_.y = sin * accel + gravity.y;

            pos_ = pos;

            gfx_ = graphic.Clone() as Graphic;
            gfx_.moveTo(pos_);

            if (orient) {
                gfx_.setOrientation(angle);
            }
        }

        private Particle(Particle o) {
            lifeTime_ = o.lifeTime_;
            killTime_ = o.killTime_;
            pos_ = o.pos_;
            accel_ = o.accel_;
            speed_ = o.speed_;

            gfx_ = o.gfx_.Clone() as Graphic;
        }

        internal void free() {
            next_ = null;
            gfx_.free();
        }

        public Particle() {}
		
		public object Clone() {
			return new Particle(this);
		}
    }
}
