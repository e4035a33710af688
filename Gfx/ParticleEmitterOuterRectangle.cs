/*
 * Spawns particles on the perimeter of a rectangle centered on the emitter. emit picks a random
 * direction and stretches it until it meets the nearest edge. It then rotates that point by the
 * emitter angle, scales it and moves it to pos_. The particle heading is that same random
 * direction plus angle_, so particles leave from the edge. Sizes are kept as half-extents. The
 * constructor halves its arguments, while the loading path stores raw Width and Height and relies
 * on SetAcceleration to halve them.
 */
using System;
using System.Collections.Generic;
using Util;
using Loading;
using Math;

using UnityEngine;

namespace Gfx {
	public class ParticleEmitterOuterRectangle : ParticleEmitter{

		private bool orient_;
		private Vector2 gravity_;
		private Math.Range acceleration_;
		private Math.Range initialSpeed_;
		private float halfWidth_;
		private float halfHeight_;

		private ParticleEmitterOuterRectangle() { }
		public ParticleEmitterOuterRectangle(float width, float height, bool orientParticles, 
		                                     Vector2 gravity, Math.Range initialSpd, Math.Range accel) {
			this.halfWidth_ = width/2;
			this.halfHeight_ = height/2;
			this.orient_ = orientParticles;
			this.acceleration_ = accel;
			this.gravity_ = gravity;
			this.initialSpeed_ = initialSpd;
		}
		
		//for clones
		private ParticleEmitterOuterRectangle(ParticleEmitterOuterRectangle o):base(o) {
			halfWidth_ = o.halfWidth_;
			halfHeight_ = o.halfHeight_;
			orient_ = o.orient_;
			acceleration_ = o.acceleration_;
			gravity_ = o.gravity_;
			initialSpeed_ = o.initialSpeed_;
		}

		private static List<Loadable> GetLoadableParams() {
			List<Loadable> ret = new List<Loadable>();
			ret.Add( LoadableFloat.CreateInstance("Width", 0, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, float>("halfWidth_") ));
			ret.Add( LoadableFloat.CreateInstance("Height", 0, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, float>("halfHeight_") ));
			ret.Add( LoadableBool.CreateInstance("OrientParticles", true, 
			                                     LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, bool>("orient_") ) );
			ret.Add( LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, 
                                                    LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, Vector2>("gravity_") ) );
			ret.Add( LoadableRange.CreateInstance("InitialSpeed", Math.Range.ZERO, 
			                                      LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, Math.Range>("initialSpeed_") ) );		
			ret.Add( LoadableRange.CreateInstance("Acceleration", Math.Range.ZERO, 
			                                      SetAcceleration ) );	

			return ret;
		}

		/// <summary>
		/// Width and Height load straight into halfWidth_ and halfHeight_, and this method halves
		/// them, so a Width of 8 becomes a halfWidth_ of 4. It must run once per load, after those
		/// entries, because every call halves again. target must be this type, or emitter is null
		/// and the next line throws.
		/// </summary>
		private static void SetAcceleration(object target, Math.Range val) {
			ParticleEmitterOuterRectangle emitter = (target as ParticleEmitterOuterRectangle);
			emitter.acceleration_ = val;
			emitter.acceleration_.order();
			emitter.initialSpeed_.order();		
			emitter.halfWidth_ *= .5f;
			emitter.halfHeight_ *= .5f;
		}

		internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
			//choose a random angle
			float angle = RandomMgr.Instance.gen_.randFloatUpto(360);
			// The random direction starts as the unit vector along x, rotated by the random angle.
			Vector2 position = new Vector2(1,0);
			position = position.RotateCopy( angle );
			// A direction with x exactly 0 can't be divided by x. It goes straight to the top or
			// bottom edge, with x left at 0.
			if (position.x == 0) {
				if (position.y < 0) 
					position.y = -halfHeight_;
				else
					position.y = halfHeight_;
			} 
			else {
				float scalar;
				// Scales the direction so that |x| reaches halfWidth_, which places the point on a
				// side edge.
				if (position.x < 0) 
					scalar = halfWidth_ / -position.x;
				else
					scalar = halfWidth_ / position.x;

				float y = position.y * scalar;
				// If that overshoots the top or bottom, the direction is scaled to the horizontal
				// edge instead. Example: halfWidth_ 4, halfHeight_ 2 and direction (0.707, 0.707)
				// give y = 4, which is beyond 2. The scalar becomes 2/0.707 and the point is (2,
				// 2). A nearly vertical direction also ends up here.
				if (y > halfHeight_ || y < -halfHeight_) {
					if (position.y < 0)
						scalar = halfHeight_ / -position.y;
					else
						scalar = halfHeight_ / position.y;
				}
				position.y = position.y * scalar;
				position.x = position.x * scalar;
			}

			//rotate and offset the position
			position = position.RotateCopy( this.angle_ );

			// Rotating before scaling and offsetting turns the rectangle about its own center.
			position *= scale_;
			position += pos_;

			// The heading follows the same frame as the rotated position.
			angle += this.angle_;

			//choose a random speed
			float speedRand = RandomMgr.Instance.gen_.randFloat();
			float speed = initialSpeed_.getValue( speedRand ) * scale_;
			//choose a random acceleration
			float accelRand = RandomMgr.Instance.gen_.randFloat();
			float accel = acceleration_.getValue( accelRand ) * scale_;
			//return particle
			return new Particle(graphic, position, lifeTime, killTime, 
			                    angle, speed, accel, gravity_, orient_);
		}
		
		/// <summary>
		/// The copy constructor copies the stored half-extents, so a clone is not halved again.
		/// </summary>
		public override System.Object Clone() { return new ParticleEmitterOuterRectangle(this); }
	}
}
