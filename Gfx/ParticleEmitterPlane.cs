/*
 * Spawns particles along a line segment of length width_ centered on the emitter and sends each
 * one off at 90 degrees to that line. The line is tilted by angle_ plus orientation_. The position
 * offset, speed and acceleration scale with scale_, but gravity does not. Each emit call takes
 * three draws from the shared generator, in the order position, speed, acceleration.
 */
using System;
using System.Collections.Generic;
using Util;
using Loading;
using Math;

using UnityEngine;

namespace Gfx {
	public class ParticleEmitterPlane : ParticleEmitter{

		private Vector2 gravity_;
		private Math.Range acceleration_;
		private Math.Range initialSpeed_;
		private float width_;
		private float orientation_;
		private bool orient_;

		private ParticleEmitterPlane() { }
		public ParticleEmitterPlane(float width, float orientation, bool orientParticles, Vector2 gravity, Math.Range initialSpd, Math.Range accel) {
			this.width_ = width;
			this.orientation_ = orientation;
			this.orient_ = orientParticles;
			this.gravity_ = gravity;
			this.initialSpeed_ = initialSpd;
			this.acceleration_ = accel;
		}

		//for clones
		private ParticleEmitterPlane(ParticleEmitterPlane o):base(o) {
			gravity_ = o.gravity_;
			acceleration_ = o.acceleration_;
			initialSpeed_ = o.initialSpeed_;
			width_ = o.width_;
			orientation_ = o.orientation_;
			orient_ = o.orient_;
		}
		
		/// <summary>
		/// Width and Orientation go straight into width_ and orientation_ with no conversion. The
		/// Acceleration entry goes through SetAcceleration.
		/// </summary>
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> ret = new List<Loadable>();
			ret.Add( LoadableFloat.CreateInstance("Width", 0, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, float>("width_") ));
			ret.Add( LoadableFloat.CreateInstance("Orientation", 0, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, float>("orientation_") ));
			ret.Add( LoadableBool.CreateInstance("OrientParticles", true, 
			                                     LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, bool>("orient_") ) );
			ret.Add( LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, 
                                                    LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, Vector2>("gravity_") ) );
			ret.Add( LoadableRange.CreateInstance("InitialSpeed", Math.Range.ZERO, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, Math.Range>("initialSpeed_") ) );		
			ret.Add( LoadableRange.CreateInstance("Acceleration", Math.Range.ZERO, 
			                                      SetAcceleration ) );	

			return ret;
		}
		
		/// <summary>
		/// Orders both the speed and acceleration ranges once Acceleration is loaded, after
		/// InitialSpeed has been set. target must be a ParticleEmitterPlane, or emitter is null and
		/// the next line throws.
		/// </summary>
		private static void SetAcceleration(object target, Math.Range val) {
			ParticleEmitterPlane emitter = (target as ParticleEmitterPlane);
			emitter.acceleration_ = val;
			emitter.acceleration_.order();
			emitter.initialSpeed_.order();
		}

		internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
			//choose a random position along the plane width
			float x_val = RandomMgr.Instance.gen_.randFloatUpto( width_ ) - width_ * 0.5f;
			// Subtracting half the width centers the offset on pos_. With width_ 10, a draw of 7
			// gives an offset of 2.
			x_val *= scale_;
			//get the angle of the plane
			float angle = this.angle_ + this.orientation_;

			float angleRad = (angle * Mathf.Deg2Rad);
			// The offset runs along the line's direction through pos_. With angle 0 and an offset
			// of 2, the particle starts at pos_ + (2, 0).
			Vector2 position = new Vector2 (Mathf.Cos(angleRad) * x_val + pos_.x, 
			                                Mathf.Sin(angleRad) * x_val + pos_.y);
			//choose a random speed
			float speedRand = RandomMgr.Instance.gen_.randFloat();
			float speed = initialSpeed_.getValue( speedRand ) * scale_;
			//choose a random acceleration
			float accelRand = RandomMgr.Instance.gen_.randFloat();
			float accel = acceleration_.getValue( accelRand ) * scale_;
			//particles are perpendicular to the origin x value
			angle += 90f; 
			// The heading is the line angle plus 90, so in the example above the particle leaves
			// at 90 degrees.
			return new Particle(graphic, position, lifeTime, killTime, 
			                    angle, speed, accel, gravity_, orient_);
		}
		
		/// <summary>
		/// Builds a new emitter through the private copy constructor, which copies the base state
		/// and all six fields.
		/// </summary>
		public override System.Object Clone() { return new ParticleEmitterPlane(this); }
	}
}
