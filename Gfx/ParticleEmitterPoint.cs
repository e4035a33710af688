/*
 * Spawns every particle at the emitter position pos_ and varies only its heading, speed and
 * acceleration. The heading is angle_ plus a sample from angleRng_. Speed and acceleration are
 * sampled from their ranges and multiplied by scale_, while gravity is passed as is. The
 * constructors, the loadable setters and the copy constructor used by Clone all fill the same five
 * fields.
 */
using System;
using System.Collections.Generic;
using Util;
using Loading;
using Math;

using UnityEngine;

namespace Gfx {
	public class ParticleEmitterPoint : ParticleEmitter{

		private bool orient_;
		private Vector2 gravity_;
		private Math.Range acceleration_;
		private Math.Range initialSpeed_;
		private Math.Range angleRng_;

		private ParticleEmitterPoint() { }
		/// <summary>
		/// Without an explicit angle range, it uses Math.Range.ANGLE_RANGE_DEG, the same default
		/// the AngleRange entry loads.
		/// </summary>
		public ParticleEmitterPoint(bool orientParticles, Vector2 gravity, Math.Range initialSpd, Math.Range accel) : 
		this(orientParticles, gravity, initialSpd, accel, Math.Range.ANGLE_RANGE_DEG) { }

		public ParticleEmitterPoint(bool orientParticles, Vector2 gravity, Math.Range initialSpd, Math.Range accel, Math.Range angleRng) {
			this.orient_ = orientParticles;
			this.gravity_ = gravity;
			this.initialSpeed_ = initialSpd;
			this.acceleration_ = accel;
			this.angleRng_ = angleRng;
		}

		//for clones
		private ParticleEmitterPoint(ParticleEmitterPoint o):base(o) {
			orient_ = o.orient_;
			gravity_ = o.gravity_;
			initialSpeed_ = o.initialSpeed_;
			acceleration_ = o.acceleration_;
			angleRng_ = o.angleRng_;
		}
		
		/// <summary>
		/// Every entry writes its named field directly, except Acceleration, which goes through
		/// SetAcceleration.
		/// </summary>
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> ret = new List<Loadable>();
			ret.Add( LoadableBool.CreateInstance("OrientParticles", true, 
			                                     LoadableUtil.SetVarByNameCallback<ParticleEmitterPoint, bool>("orient_") ) );
			ret.Add( LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, 
                                                    LoadableUtil.SetVarByNameCallback<ParticleEmitterPoint, Vector2>("gravity_") ) );
			ret.Add( LoadableRange.CreateInstance("InitialSpeed", Math.Range.ZERO, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterPoint, Math.Range>("initialSpeed_") ) );		
			ret.Add( LoadableRange.CreateInstance("Acceleration", Math.Range.ZERO, 
			                                      SetAcceleration ) );	
			ret.Add( LoadableRange.CreateInstance("AngleRange", Math.Range.ANGLE_RANGE_DEG, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterPoint, Math.Range>("angleRng_") ) );	

			return ret;
		}
		
		/// <summary>
		/// Runs for the Acceleration entry and orders the acceleration, speed and angle ranges in
		/// one place. target must be a ParticleEmitterPoint, or emitter is null and the next line
		/// throws.
		/// </summary>
		private static void SetAcceleration(object target, Math.Range val) {
			ParticleEmitterPoint emitter = (target as ParticleEmitterPoint);
			emitter.acceleration_ = val;
			emitter.acceleration_.order();
			emitter.initialSpeed_.order();
			emitter.angleRng_.order();
		}

		internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
			//choose a random angle
			float angleRand = RandomMgr.Instance.gen_.randFloat();
			// Example: angle_ 90 and a range sample of -10 give a heading of 80.
			float angle = this.angle_ + angleRng_.getValue(angleRand);
			//choose a random speed
			float speedRand = RandomMgr.Instance.gen_.randFloat();
			float speed = initialSpeed_.getValue( speedRand ) * scale_;
			//choose a random acceleration
			float accelRand = RandomMgr.Instance.gen_.randFloat();
			// Draws happen in a fixed order on the shared generator: angle, speed, acceleration.
			float accel = acceleration_.getValue( accelRand ) * scale_;
			//return particle
			return new Particle(graphic, pos_, lifeTime, killTime, 
			                    angle, speed, accel, gravity_, orient_);
		}
		
		/// <summary>
		/// Builds a new emitter through the private copy constructor, which copies the base state
		/// and all five fields.
		/// </summary>
		public override System.Object Clone() { return new ParticleEmitterPoint(this); }
	}
}
