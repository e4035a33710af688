/*
 * Spawns particles at random points inside an axis-aligned rectangle centered on pos_. Each
 * heading is drawn from angleRng_ plus angle_ and does not depend on where the particle starts.
 * Sizes are kept as half-extents: the constructor halves its width and height, and the loading
 * path stores raw Width and Height, which SetAcceleration then halves. Speed and acceleration are
 * multiplied by scale_. The position offset is added to pos_ as drawn, with no rotation or
 * scaling.
 */
using System;
using System.Collections.Generic;
using Util;
using Loading;
using Math;

using UnityEngine;

namespace Gfx {
	public class ParticleEmitterRectangle : ParticleEmitter{
		private bool orient_;
		private Vector2 gravity_;
		private Math.Range acceleration_;
		private Math.Range initialSpeed_;
		private float halfWidth_;
		private float halfHeight_;
		private Math.Range angleRng_;

		private ParticleEmitterRectangle() { }
		/// <summary>
		/// Falls back to ANGLE_RANGE_DEG, the same default the AngleRange entry loads.
		/// </summary>
		public ParticleEmitterRectangle(float width, float height, bool orientParticles, Vector2 gravity, 
		                                Math.Range initialSpd, Math.Range accel) : 
		this(width, height, orientParticles, gravity, initialSpd, accel, Math.Range.ANGLE_RANGE_DEG) { }

		public ParticleEmitterRectangle(float width, float height, bool orientParticles, Vector2 gravity, 
		                                Math.Range initialSpd, Math.Range accel, Math.Range angleRange) {
			// A width of 6 and a height of 4 give half-extents of 3 and 2.
			this.halfWidth_ = width/2;
			this.halfHeight_ = height/2;
			this.orient_ = orientParticles;
			this.acceleration_ = accel;
			this.gravity_ = gravity;
			this.initialSpeed_ = initialSpd;
			this.angleRng_ = angleRange;
		}

		//for clones
		private ParticleEmitterRectangle(ParticleEmitterRectangle o):base(o) {
			halfWidth_ = o.halfWidth_;
			halfHeight_ = o.halfHeight_;
			orient_ = o.orient_;
			acceleration_ = o.acceleration_;
			gravity_ = o.gravity_;
			initialSpeed_ = o.initialSpeed_;
			angleRng_ = o.angleRng_;
		}
		
		/// <summary>
		/// Width and Height write raw values into the half-extent fields, and the halving happens
		/// later in SetAcceleration.
		/// </summary>
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> ret = new List<Loadable>();
			ret.Add( LoadableFloat.CreateInstance("Width", 0, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, float>("halfWidth_") ));
			ret.Add( LoadableFloat.CreateInstance("Height", 0, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, float>("halfHeight_") ));
			ret.Add( LoadableBool.CreateInstance("OrientParticles", true, 
			                                     LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, bool>("orient_") ) );
			ret.Add( LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, 
                                                    LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, Vector2>("gravity_") ) );
			ret.Add( LoadableRange.CreateInstance("InitialSpeed", Math.Range.ZERO, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, Math.Range>("initialSpeed_") ) );		
			ret.Add( LoadableRange.CreateInstance("Acceleration", Math.Range.ZERO, 
			                                      SetAcceleration ) );	
			ret.Add( LoadableRange.CreateInstance("AngleRange", Math.Range.ANGLE_RANGE_DEG, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, Math.Range>("angleRng_") ) );	


			return ret;
		}
		
		/// <summary>
		/// Width and Height come before Acceleration in the list, so they are halved here, once per
		/// call. target must be a ParticleEmitterRectangle, or emitter is null and the next line
		/// throws.
		/// </summary>
		private static void SetAcceleration(object target, Math.Range val) {
			ParticleEmitterRectangle emitter = (target as ParticleEmitterRectangle);
			emitter.acceleration_ = val;
			emitter.acceleration_.order();
			emitter.initialSpeed_.order();
			emitter.angleRng_.order();
			emitter.halfHeight_ *= .5f;
			emitter.halfWidth_ *= .5f;
		}
		
		internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
			
			// Each axis is drawn on its own, between the negative and positive half-extent. For a
			// 6 by 4 rectangle, x falls in -3..3 and y in -2..2.
			Vector2 position;
			//choose a random position within the rectangle
			
			position.x = RandomMgr.Instance.gen_.randFloatBetween( -halfWidth_, halfWidth_ );
			position.y = RandomMgr.Instance.gen_.randFloatBetween( -halfHeight_, halfHeight_ );
			//choose a random angle
			float angleRand = RandomMgr.Instance.gen_.randFloat();
			// The heading comes only from the angle range plus angle_, not from the chosen
			// position.
			float angle = angleRng_.getValue(angleRand);

			// The offset is added unrotated and unscaled, so angle_ and scale_ don't affect where
			// particles start.
			position += pos_;
			angle += this.angle_;

			//choose a random speed
			float speedRand = RandomMgr.Instance.gen_.randFloat();
			float speed = initialSpeed_.getValue( speedRand ) * scale_;
			//choose a random acceleration
			float accelRand = RandomMgr.Instance.gen_.randFloat();
			// Draws happen in a fixed order on the shared generator: x, y, angle, speed,
			// acceleration.
			float accel = acceleration_.getValue( accelRand ) * scale_;
			//return particle
			return new Particle(graphic, position, lifeTime, killTime, 
			                    angle, speed, accel, gravity_, orient_);
		}
		
		/// <summary>
		/// The copy constructor copies the stored half-extents, so a clone is not halved again.
		/// </summary>
		public override System.Object Clone() { return new ParticleEmitterRectangle(this); }
	}
}
