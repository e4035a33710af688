/*
 * Runs a particle effect as a Graphic, with settings from a ParticleType and a cloned emitter that
 * creates particles at fixed time slots. Live particles sit in a linked list behind the empty head
 * node particles_. Each doUpdate moves and fades live particles, removes expired ones and emits
 * due slots up to the particle cap. It then either extends the emission window when looping or
 * marks the system finished once no particles remain.
 */
using UnityEngine;
using System.Collections.Generic;
using Math;
using System;
using Loading;
using Util;

namespace Gfx {
    public class ParticleSystem : Graphic {
        /// <summary>
        /// Empty head node that never holds a graphic; real particles start at particles_.next_.
        /// </summary>
        Particle particles_ = new Particle();
        // Useful for changing the graphic scale after the
        // particle emitter has been declared
        float oldScale_;

        bool finished_;
        bool loopable_;
        ParticleType particleType_;
        int particleCount_;
        float currTime_;
        float endTime_;
        ParticleEmitter emitter_;
        Graphic particleGfx_;
        int totalParticles_;
        float emissionTime_;
        float nextEmit_;

        ParticleSystem() {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                setGameObject(new GameObject("ParticleSystem", typeof(SpriteRenderer)));
            }
        }

        /// <summary>
        /// Clones the type's graphic and emitter so each system holds its own copies. The first
        /// slot is one period in: at 10 particles per second, emissionTime_ is 0.1 and nothing is
        /// emitted before currTime_ reaches 0.1.
        /// </summary>
        public ParticleSystem(ParticleType particleType) {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                setGameObject(new GameObject("ParticleSystem", typeof(SpriteRenderer)));
                oldScale_ = getScale();

                particleType_ = particleType;
                particleGfx_ = particleType.graphic_.Clone() as Graphic;
                emitter_ = particleType.createEmitter();

                loopable_ = particleType.loopable_;

                currTime_ = 0.0f;
                particleCount_ = 0;
                endTime_ = particleType_.emitDuration_;

                float rand = RandomMgr.Instance.gen_.randFloat();
                totalParticles_ = Mathf.FloorToInt(particleType.totalParticles_.getValue(rand));

                emissionTime_ = 1.0f / particleType.emitRate_;
                nextEmit_ = emissionTime_;

                finished_ = false;
            }
        }

        /// <summary>
        /// The game object left by the base copy is destroyed and replaced with a new one carrying
        /// the same transform. Each live particle is then cloned in list order and reparented under
        /// it.
        /// </summary>
        public ParticleSystem(ParticleSystem o) : base(o) {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                UnityEngine.Object.Destroy(gameObj_);
                setGameObject(new GameObject("ParticleSystem", typeof(SpriteRenderer)));
                gameObj_.transform.position = o.gameObj_.transform.position;
                gameObj_.transform.localScale = o.gameObj_.transform.localScale;
                gameObj_.transform.rotation = o.gameObj_.transform.rotation;

                oldScale_ = o.oldScale_;

                particleType_ = o.particleType_;
                finished_ = o.finished_;
                loopable_ = o.loopable_;

                emitter_ = o.emitter_.Clone() as ParticleEmitter;

                currTime_ = o.currTime_;
                particleCount_ = o.particleCount_;
                endTime_ = o.endTime_;
                totalParticles_ = o.totalParticles_;

                if (o.particles_.next_ != null) {
                    Particle thisPtr = particles_;
                    Particle otherPtr = o.particles_.next_;
                    while (otherPtr != null) {
                        thisPtr.next_ = otherPtr.Clone() as Particle;
                        thisPtr = thisPtr.next_;
                        thisPtr.gfx_.gameObj_.transform.parent = gameObj_.transform;
                        thisPtr.gfx_.gameObj_.SetActive(true);

                        otherPtr = otherPtr.next_;
                    }
                }
                particleGfx_ = o.particleGfx_.Clone() as Graphic;
                emissionTime_ = o.emissionTime_;
                nextEmit_ = o.nextEmit_;
            }
        }
		
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> list = new List<Loadable>();
			list.Add(LoadableParticleTypeName.CreateInstance("ParticleType", null, SetParticleType));

			return list;
		}

		/// <summary>
		/// Loader callback. The type is looked up by name even outside game mode, but the graphic,
		/// emitter and timers are set only in game mode, as in the typed constructor.
		/// </summary>
		private static void SetParticleType(object target, string particleTypeName) {
			ParticleSystem self = target as ParticleSystem;
			
			self.oldScale_ = self.getScale();
			
			self.particleType_ = GraphicMgr.Instance.getParticleType(particleTypeName);
			
			if (EditorUtilWrapper.IN_GAME_MODE) {
				self.particleGfx_ = self.particleType_.graphic_.Clone() as Graphic;
				self.emitter_ = self.particleType_.createEmitter();

				self.loopable_ = self.particleType_.loopable_;

				self.currTime_ = 0.0f;
				self.particleCount_ = 0;
				self.endTime_ = self.particleType_.emitDuration_;

				float rand = RandomMgr.Instance.gen_.randFloat();
				self.totalParticles_ = Mathf.FloorToInt(self.particleType_.totalParticles_.getValue(rand));

				self.emissionTime_ = 1.0f / self.particleType_.emitRate_;
				self.nextEmit_ = self.emissionTime_;

				self.finished_ = false;
			}
		}

        public override float getTimeToFinishLoop() {
            // Remaining emission time plus the longest particle lifetime, in real time at the time
            // ratio. For example, (10 - 4 + 0.4) / 2 = 3.2.
            return (endTime_ - currTime_ + particleType_.particleLifetime_.end_) / getTimeRatio();
        }
        public override bool isFinished() {
            return finished_;
        }
        /// <summary>
        /// For a looping system, cutting endTime_ to the current time also ends emission. Live
        /// particles run out their lifetimes, and doUpdate reports FINISHED once the list is empty.
        /// A non-looping system is left unchanged.
        /// </summary>
        public override void finish() {
            // Stop it from Looping
            if (loopable_) {
                loopable_ = false;
                endTime_ = currTime_;
            }
        }
		
		/// <summary>
		/// Starts a new run from time zero: looping and the window come back from the type, the cap
		/// is drawn again, and every live particle is unlinked and freed. emissionTime_ is kept, as
		/// it depends only on the type's rate.
		/// </summary>
		public override void restart() {
			finished_ = false;
			
			endTime_ = particleType_.emitDuration_;
			currTime_ = 0.0f;
			particleCount_ = 0;
			loopable_ = particleType_.loopable_;
			
			nextEmit_ = emissionTime_;
			
			float rand = RandomMgr.Instance.gen_.randFloat();
			totalParticles_ = Mathf.FloorToInt(particleType_.totalParticles_.getValue(rand));
			
			// Remove old particles and free resources
			while (particles_.next_ != null) {
				Particle p = particles_.next_;
				particles_.next_ = p.next_;
				p.free();
			}
		}

        /// <summary>
        /// Sets each live particle to the system alpha; the next doUpdate replaces that with the
        /// faded value times the system alpha.
        /// </summary>
        protected override void SetAlphaToGameObject() {
            float a = getAlpha();
            for (Particle p = particles_.next_; p != null; p = p.next_) {
                p.gfx_.setAlpha(a);
            }
        }
        /// <summary>
        /// The template particleGfx_ is colored too, so particles emitted later start with the new
        /// color.
        /// </summary>
        protected override void SetColorToGameObject(Color color) {
            particleGfx_.setColor(color);
            for (Particle p = particles_.next_; p != null; p = p.next_) {
                p.gfx_.setColor(color);
            }
        }

        /// <summary>
        /// Time is scaled by the time ratio first, so motion, lifetimes and emission slots all run
        /// in scaled time.
        /// </summary>
        protected override void doUpdate(float elapsedTime) {
            elapsedTime *= getTimeRatio();
            currTime_ += elapsedTime;


            emitter_.moveTo(getPosition());
            emitter_.setScale(getScale());
            emitter_.rotateTo(getOrientation());

            float currAlpha = getAlpha();

            Particle prev = particles_;
            Particle p = particles_.next_;
            while (p != null) {
                if (currTime_ < p.killTime_) {
                    p.speed_ = p.speed_ + p.accel_ * elapsedTime;
                    p.pos_ = p.pos_ + p.speed_ * elapsedTime;
                    p.gfx_.moveTo(p.pos_);
                    p.gfx_.update(elapsedTime);

                    // progress runs from 0 at birth to 1 at death. For lifeTime 0.4 and killTime
                    // 5.4 at currTime_ 5.1, it is 1 - 0.3 / 0.4 = 0.25.
                    float progress = 1.0f - (p.killTime_ - currTime_) / p.lifeTime_;
                    float alpha = particleType_.alphaProgression_.getValue(progress);
                    alpha *= currAlpha;
                    p.gfx_.setAlpha(alpha);

                    prev = p;
                    p = p.next_;
                }
                else { // Kills the particle
                    prev.next_ = p.next_;
                    Particle aux = p;
                    p = p.next_;
                    particleCount_--;
                    aux.free();
                }
            }

            // New Particles: Next Emit Particle
            while ((nextEmit_ <= currTime_) && (nextEmit_ <= endTime_)) {
                // Each pass handles one slot, taken only while it is at or before both the current
                // time and the end of the emission window.
                if (particleCount_ < totalParticles_) {
                    float rand = RandomMgr.Instance.gen_.randFloat();
                    float lifeTime = particleType_.particleLifetime_.getValue(rand);
                    // Kill time counts from the slot time, not from currTime_, so a particle
                    // emitted late within a long frame does not live longer.
                    float killTime = lifeTime + nextEmit_;

                    Particle newParticle = emitter_.emit(particleGfx_, lifeTime, killTime);
                    newParticle.next_ = particles_.next_;
                    particles_.next_ = newParticle;

                    // The new particle is advanced by the time since its slot, so particles
                    // emitted in one long frame spread out instead of stacking. With slots at 1.0
                    // and 1.1 and currTime_ 1.25, they move by 0.25 and 0.15.
                    float timeSinceSlot = currTime_ - nextEmit_;
                    newParticle.speed_ = newParticle.speed_ + newParticle.accel_ * timeSinceSlot;
                    newParticle.pos_ = newParticle.pos_ + newParticle.speed_ * timeSinceSlot;

                    float alpha = particleType_.alphaProgression_.getValue(timeSinceSlot / lifeTime);
                    alpha *= currAlpha;
                    newParticle.gfx_.setAlpha(alpha);
                    newParticle.gfx_.update(timeSinceSlot);
                    newParticle.gfx_.moveTo(newParticle.pos_);

                    newParticle.gfx_.gameObj_.transform.parent = gameObj_.transform;
                    newParticle.gfx_.gameObj_.SetActive(true);
                    // I don't know why, but they do not have the same layer
                    // when emitted
                    newParticle.gfx_.setGameObjectLayer(gameObj_.layer);

                    nextEmit_ += emissionTime_;
                    particleCount_++;
                }
                else {
                    // If no life available, next particle, then later
                    float timeDiff = currTime_ - nextEmit_;
                    // At the cap, missed slots are skipped in whole periods to the first slot at
                    // or after the current time. With emissionTime_ 0.1, nextEmit_ 1.0 and
                    // currTime_ 1.25, 2.5 rounds up to 3 and nextEmit_ becomes 1.3.
                    timeDiff = timeDiff / emissionTime_;
                    timeDiff = Mathf.Ceil(timeDiff);
                    nextEmit_ += timeDiff * emissionTime_;
                    break;
                }
            }

            // A looping system fires FINISHED at the end of each window and extends endTime_ by
            // one emission duration, while currTime_ keeps counting up.
            if (currTime_ >= endTime_) {
                // Re-start the emission time, if loopable
                if (loopable_) {
                    callEventListeners(GraphicEventType.FINISHED);
                    endTime_ += particleType_.emitDuration_;
                }
                else {
                    // Stops the Object (finish) if no particles remain
                    if (particles_.next_ == null) {
                        callEventListeners(GraphicEventType.FINISHED);
                        finished_ = true;
                    }
                }
            }
        }

        public override object Clone() {
            return new ParticleSystem(this);
        }

        public override void free() {
            base.free();
            // Remove all particles and free resources
            while (particles_.next_ != null) {
                Particle p = particles_.next_;
                particles_.next_ = p.next_;
                p.free();
            }
            if (EditorUtilWrapper.IN_GAME_MODE) {
                particleGfx_.free();
            }
        }
		
		public string getName() {
			return particleType_.name_;
		}
    }
}
