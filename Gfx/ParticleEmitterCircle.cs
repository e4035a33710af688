/*
 * Spawns particles at random points inside a circle around the emitter and sends each one along
 * the same angle that placed it, so the spray leaves the center outward. The constructors and the
 * GetLoadableParams setters fill the same six fields. The private copy constructor, used by Clone,
 * copies those fields along with the base emitter state. Each emit call takes four draws from the
 * shared RandomMgr generator. Radius, speed and acceleration are multiplied by scale_, while
 * gravity is passed through unscaled.
 */
using System;
using System.Collections.Generic;
using Util;
using Loading;
using Math;

using UnityEngine;

namespace Gfx {
	public class ParticleEmitterCircle : ParticleEmitter{
		
		private bool orient_;
		private Vector2 gravity_;
		private Math.Range acceleration_;
		private Math.Range initialSpeed_;
		private Math.Range angleRng_;
		private float radius_;


		/// <summary>
		/// Leaves every field at its default value.
		/// </summary>
		private ParticleEmitterCircle() { }
		public ParticleEmitterCircle(float radius, bool orientParticles, 
		                             Vector2 gravity, Math.Range initialSpd, Math.Range accel) :
		this(radius, orientParticles, gravity, initialSpd, accel, Math.Range.ANGLE_RANGE_DEG) { }

		public ParticleEmitterCircle(float radius, bool orientParticles, Vector2 gravity, 
		                             Math.Range initialSpd, Math.Range accel, Math.Range angleRng) {
			this.radius_ = radius;
			this.orient_ = orientParticles;
			this.gravity_ = gravity;
			this.initialSpeed_ = initialSpd;
			this.acceleration_ = accel;
			this.angleRng_ = angleRng;
		}
		
		//for clones
		private ParticleEmitterCircle(ParticleEmitterCircle o):base(o) {
			orient_ = o.orient_;
			gravity_ = o.gravity_;
			acceleration_ = o.acceleration_;
			initialSpeed_ = o.initialSpeed_;
			angleRng_ = o.angleRng_;
			radius_ = o.radius_;
		}
		
		/// <summary>
		/// Each entry pairs a name and a default with a setter. The plain setters write the named
		/// private field directly. The Acceleration entry uses SetAcceleration instead, so the
		/// ranges get ordered as part of loading.
		/// </summary>
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> ret = new List<Loadable>();
			ret.Add( LoadableFloat.CreateInstance("Radius", 0, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, float>("radius_") ));
			ret.Add( LoadableBool.CreateInstance("OrientParticles", true, 
			                                     LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, bool>("orient_") ) );
			ret.Add( LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, 
                                                    LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, Vector2>("gravity_") ) );
			ret.Add( LoadableRange.CreateInstance("InitialSpeed", Math.Range.ZERO, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, Math.Range>("initialSpeed_") ) );		
			ret.Add( LoadableRange.CreateInstance("Acceleration", Math.Range.ZERO, 
			                                      SetAcceleration ) );	
			ret.Add( LoadableRange.CreateInstance("AngleRange", Math.Range.ANGLE_RANGE_DEG, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, Math.Range>("angleRng_") ) );	


			return ret;
		}
		
		/// <summary>
		/// Runs for the Acceleration entry and also orders initialSpeed_, whose entry comes earlier
		/// in the list. target must be a ParticleEmitterCircle, or emitter is null and the next
		/// line throws.
		/// </summary>
		private static void SetAcceleration(object target, Math.Range val) {
			ParticleEmitterCircle emitter = (target as ParticleEmitterCircle);
			emitter.acceleration_ = val;
			emitter.acceleration_.order();
			emitter.initialSpeed_.order();
			emitter.angleRng_.order();
		}
		
		internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
			//choose a random position within the circle radius
			float radius = RandomMgr.Instance.gen_.randFloatUpto( radius_ * scale_);
			//choose a random angle
			float angleRand = RandomMgr.Instance.gen_.randFloat();
			// The sampled angle sets both the offset direction and the particle's heading.
			// Example: angle_ 30 and a range sample of 15 give 45. A radius draw of 20 then puts
			// the particle about (14.14, 14.14) from pos_.
			float angle = this.angle_ + angleRng_.getValue(angleRand);
			//get the x and y offsets from this angle and radius
			float angleRad = (angle * Mathf.Deg2Rad);
			// The radius is drawn up to radius_ * scale_, so the disc grows with scale. Adding
			// pos_ makes the disc follow the emitter.
			Vector2 position = new Vector2 (Mathf.Cos(angleRad) * radius + pos_.x, 
			                                Mathf.Sin(angleRad) * radius + pos_.y);
			//choose a random speed
			float speedRand = RandomMgr.Instance.gen_.randFloat();
			float speed = initialSpeed_.getValue( speedRand ) * scale_;

			//choose a random acceleration
			float accelRand = RandomMgr.Instance.gen_.randFloat();
			// Draws happen in a fixed order on one shared generator: radius, angle, speed,
			// acceleration. Reordering them changes which draw feeds which value.
			float accel = acceleration_.getValue( accelRand ) * scale_;
			//return particle
			return new Particle(graphic, position, lifeTime, killTime, 
			                    angle, speed, accel, gravity_, orient_);
		}
		
		/// <summary>
		/// Builds a new emitter through the private copy constructor, which copies the base state
		/// and all six fields.
		/// </summary>
		public override System.Object Clone() { return new ParticleEmitterCircle(this); }
	}
}
