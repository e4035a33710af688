namespace Ragdoll {
    using System.Collections.Generic;
    using Limbo;
    using Math;
    using UnityEngine;
    using Util;

    /// <summary> This class is an individual particle system and controls the particles of a
    /// single particle object (equally called a particle system). </summary>
    public class RagdollParticleObject : IFinishableObject, IFreeable {
        /// <summary> The maximum length of a particle. </summary>
        private const float MAX_PARTICLE_LENGTH = 100f;
        /// <summary> The coefficient of friction, gravity and all forces affecting the particle. </summary>
        private const float FRICTION = 65f;

        /// <summary> How long it takes from fading the particle out to it being despawned. </summary>
        internal const float FADE_OUT_TIME = 0.5f;
        /// <summary> The precalculated value to avoid division by FADE_OUT_TIME. </summary>
        private const float PRE_DIV_FADE_OUT_TIME = 0.0019607844f;

        /// <summary> At which speed the particle will start fading out. </summary>
        private const float FADE_OUT_SPEED = 20f;
        /// <summary> Constant to indicate what kind of alpha variation there will be between
        /// fastest particles and particles with at least MIN_SPEED_ALPHA_FACTOR speed,
        /// and particles with at least FADE_OUT_SPEED. </summary>
        private const float SPEED_ALPHA_VARIATION = 0.5f;
        /// <summary> The minimum speed factor of a particle when it goes below FADE_OUT_SPEED. </summary>
        private const float MIN_SPEED_ALPHA_FACTOR = 0.5f;

        /// <summary> For circular double-linked list, used by RagdollObjectList. </summary>
        internal RagdollParticleObject prev_, next_;

        /// <summary> The ragdoll manager instance that this ParticleObject works in. </summary>
        private RagdollMgr mgr_;
        /// <summary> The type of particle system this is from. </summary>
        internal RagdollParticleType type_;
        /// <summary> The current number of particles left. </summary>
        internal int particleCount_;
        /// <summary> The current number of particles that are fading out. Maximum value of particleCount_. </summary>
        internal int particlesFadingOut_;
        /// <summary> The total number of particles this system will emit. </summary>
        private int totalParticles_;
        /// <summary> The emitter instance that this ParticleObject uses to emit new particles. </summary>
        private RagdollParticleEmitter emitter_;
        /// <summary> At what current time in seconds the system is currently at. </summary>
        internal float currTime_;
        /// <summary> At what time in seconds the system will stop emitting new particles. </summary>
        private float endTime_;
        /// <summary> The default full duration of this object for getDurationLeft(). </summary>
        private float fullDuration_;

        /// <summary> The count of particles that this ParticleObject is <br/>
        ///           expected to contain without immediate performance issues. </summary>
        private float defaultParticleCount_;

        /// <summary> At what point in seconds the next particle will be emitted. </summary>
        private float emissionTime_;
        /// <summary> At what point in seconds the next particle will be emitted. </summary>
        private float nextEmit_;
        /// <summary> Useful for Limbo. </summary>
        private bool finished_;

        /// <summary>
        /// Unlinks this object from its circular list and points it at itself, so calling it again,
        /// or on a lone object, leaves the list unchanged.
        /// </summary>
        internal void removeFromList() {
            // Connect surrounding particles:
            prev_.next_ = next_;
            next_.prev_ = prev_;
            // "Disconnect" this particle from its surrounding particles:
            prev_ = this;
            next_ = this;
        }

        /// <summary>
        /// Links o in right after this object. o's own old neighbours are not touched, so o should
        /// already be alone in its list.
        /// </summary>
        internal void addAfter(RagdollParticleObject o) {
            o.next_ = next_;
            o.prev_ = this;

            next_.prev_ = o;
            next_ = o;
        }

        /// <summary>
        /// Links o in right before this object. When called on the list head this appends o at the
        /// tail of the circular list.
        /// </summary>
        internal void addBefore(RagdollParticleObject o) {
            o.next_ = this;
            o.prev_ = prev_;

            prev_.next_ = o;
            prev_ = o;
        }

        // Empty dummy object whose prev_ and next_ point to itself.
        internal static RagdollParticleObject DUMMY {
            // Each get builds a new self-linked object, so two reads never return the same head.
            get { return new RagdollParticleObject(); }
        }

        /// <summary>
        /// The particles form a singly linked, null-terminated list behind this dummy head, so
        /// removing any particle only needs its predecessor.
        /// </summary>
        internal RagdollParticle particles_ = new RagdollParticle(); // Dummy head.

        /// <summary>
        /// A self-linked node is what makes it a valid one-element circular list for
        /// removeFromList, addAfter and addBefore.
        /// </summary>
        private RagdollParticleObject() {
            next_ = this;
            prev_ = this;
        }

        internal RagdollParticleObject(RagdollParticleType type, RagdollMgr mgr, Vector2 pos) : this() {
            mgr_ = mgr;
            type_ = type;
            emitter_ = type.createEmitter();
            currTime_ = 0;
            particleCount_ = 0;
            particlesFadingOut_ = 0;
            endTime_ = type.emissionDuration_;
            // The last particle can be emitted at endTime_ and live up to the longest lifetime,
            // which gives the full duration.
            fullDuration_ = endTime_ + type_.particleLifeTime_.end_;

            float t = MathUtil.Rand();
            defaultParticleCount_ = type.totalParticles_.getValue(t);
            // Scales the count by the quality level, for example 35 particles at LOW (0.5) gives
            // 17 and at NONE (0) gives 0.
            totalParticles_ = (int)(defaultParticleCount_ * mgr.graphicLvl_.multiplier_);

            // Seconds between emissions. At NONE the multiplier is 0, so this becomes positive
            // infinity and no particle is ever emitted.
            emissionTime_ = 1 / (type.emissionRate_ * mgr.graphicLvl_.multiplier_);
            nextEmit_ = emissionTime_;
            finished_ = false;
            emitter_.moveTo(pos);

            float initialSpeed = emitter_.getSpeed();
            // The push starts taking effect at three quarters of the emitter's speed.
            float startOfAffect = initialSpeed * 0.75f;
            mgr.applyForcePush(pos, initialSpeed, startOfAffect);
        }

        public bool isFinished() {
            return finished_;
        }

        /// <summary> Finishes this particle object now, so no more particles will be emitted. </summary>
        public void finish() {
            // Emission stops because nextEmit_ is put past endTime_, while live particles still
            // run out their time. A late call leaves the time where it is.
            currTime_ = Mathf.Max(currTime_, endTime_);
            nextEmit_ = float.MaxValue;
        }

        /// <summary> Gets how many particles this object currently has. </summary>
        /// <returns> How many particles this object currently has. </returns>
        public int getParticleCount() {
            return particleCount_;
        }

        /// <summary> Gets how many particles of this object are currently fading out. </summary>
        /// <returns> How many particles of this object are currently fading out. </returns>
        public int getParticlesFadingOut() {
            return particlesFadingOut_;
        }

        /// <summary> Gets the total number of particles this object emits. </summary>
        /// <returns> The total number of particles this object emits. </returns>
        public int getTotalParticles() {
            return totalParticles_;
        }

        /// <summary> Gets how long this particle object has left. </summary>
        /// <returns> The duration left of this particle object. </returns>
        public float getDurationLeft() {
            // endTime_ is equal to emissionDuration_ and is when the particle object
            // will stop emitting new particles, though still have particles to process
            // after that, where the longest can live for particleLifeTime_.end_:
            return fullDuration_ - currTime_;
        }

        /// <summary> Fades out the desired amount of particles. </summary>
        /// <param name="particlesToFade"> The amount of particles to fade out. </param>
        /// <returns> The amount of particles that were over and not used. </returns>
        public int fadeParticlesOut(int particlesToFade) {
            // Fade out particles:
            int diff = particleCount_ - particlesFadingOut_;
            RagdollParticle p;
            // There are more full-alpha particles than requested, so the first particlesToFade of
            // them are marked and nothing is left over.
            if (diff > particlesToFade) {
                particlesFadingOut_ += particlesToFade;
                p = particles_.next_;

                while (particlesToFade > 0) {
                    if (p.deathTime_ == float.MaxValue) {
                        p.deathTime_ = currTime_ + FADE_OUT_TIME; // Fade out before dying.
                        --particlesToFade;
                    }

                    p = p.next_;
                }
            } else {
                // Every full-alpha particle is marked, and the part of the request that could not
                // be met is returned.
                particlesToFade -= diff;

                particlesFadingOut_ = particleCount_;
                p = particles_.next_;

                while (p != null) {
                    if (p.deathTime_ == float.MaxValue) {
                        p.deathTime_ = currTime_ + FADE_OUT_TIME; // Fade out before dying.
                    }

                    p = p.next_;
                }
            }
            return /* Particles to despawn: */particlesToFade;
        }

        /// <summary> Despawns the desired amount of particles. </summary>
        /// <param name="particlesToDespawn"> The amount of particles to despawn. </param>
        /// <returns> The amount of particles that were over and not used. </returns>
        public int despawnParticles(int particlesToDespawn) {
            // Particles are always taken from the front of the list, which holds the newest ones.
            RagdollParticle head = particles_;
            RagdollParticle p;
            // The request covers every particle, so the whole list is cleared and the part that
            // was not used is returned.
            if (particlesToDespawn >= particleCount_) {
                particlesToDespawn -= particleCount_;
                particleCount_ = 0;
                particlesFadingOut_ = 0;
                p = particles_.next_;
                while (p != null) {
                    head.next_ = p.next_;
                    p = p.next_;
                }
            } else {
                particleCount_ -= particlesToDespawn;

                p = particles_.next_;
                while (particlesToDespawn > 0) {
                    --particlesToDespawn;
                    // A particle that was already fading must also be taken off the fading count
                    // so particlesFadingOut_ stays no higher than particleCount_.
                    if (p.deathTime_ != float.MaxValue) {
                        --particlesFadingOut_;
                    }

                    head.next_ = p.next_;
                    p = p.next_;
                }

                particlesToDespawn = 0;
            }
            return particlesToDespawn;
        }

        /// <summary> Despawns the desired amount of fading out particles. </summary>
        /// <param name="particlesToDespawn"> The amount of fading out particles to despawn. </param>
        /// <returns> The amount of fading out particles that were over and not used. </returns>
        public int despawnFadingOutParticles(int particlesToDespawn) {
            // p always trails q as the last kept node, so unlinking q only needs p.next_ to be
            // changed.
            RagdollParticle p = particles_;
            RagdollParticle q;
            // Every fading particle is removed and full-alpha ones are kept. The counts are then
            // reduced by the old fading total.
            if (particlesToDespawn >= particlesFadingOut_) {

                q = particles_.next_;
                while (q != null) {
                    if (q.deathTime_ != float.MaxValue) {
                        p.next_ = q.next_;
                    } else {
                        p = q;
                    }

                    q = q.next_;
                }

                particleCount_ -= particlesFadingOut_;
                particlesToDespawn -= particlesFadingOut_;
                particlesFadingOut_ = 0;
            } else {
                // The counts are reduced first. The loop then unlinks exactly that many fading
                // particles, starting from the front.
                particleCount_ -= particlesToDespawn;
                particlesFadingOut_ -= particlesToDespawn;

                q = particles_.next_;
                while (particlesToDespawn > 0) {
                    if (q.deathTime_ != float.MaxValue) {
                        p.next_ = q.next_;
                        --particlesToDespawn;
                    } else {
                        p = q;
                    }

                    q = q.next_;
                }
            }
            return /* Particles to despawn: */particlesToDespawn;
        }

        /// <summary> Counts the particles and the fading out particles.
        /// Only for debug reasons, will take a lot of extra calculation power. </summary>
        public void validateCountValues() {
            int pCount = 0, fadeCount = 0;
            RagdollParticle p = particles_.next_;
            while (p != null) {
                ++pCount;
                if (p.deathTime_ != float.MaxValue) {
                    ++fadeCount;
                }

                p = p.next_;
            }
        }

        /// <summary> Update Graphics. </summary>
        /// <param name="elapsedTime"> The elapsed time since last update. </param>
        internal void updateGraphics(float elapsedTime) {
            if (!finished_) {
                currTime_ += elapsedTime;
                // Speed lost this frame. The speed is clamped at zero so friction never turns a
                // particle around.
                float particleCollisionFriction = FRICTION * elapsedTime;

                // Update and Despawn particles:
                RagdollParticle lastP = particles_, p = particles_.next_;
                while (p != null) {
                    // Until it is marked, deathTime_ is float.MaxValue, so only particles that are
                    // fading out and past their fade time get removed.
                    if (currTime_ < p.deathTime_) {
                        p.pos_ += (p.dir_ * p.speed_ + p.force_) * elapsedTime;

                        // The friction step is skipped for a single frame, after which friction
                        // applies again.
                        if (p.ignoreFriction_) {
                            p.ignoreFriction_ = false;
                        } else if (p.speed_ < particleCollisionFriction) { // Only friction, not gravity or other forces.
                            p.speed_ = 0;
                        } else {
                            p.speed_ -= particleCollisionFriction;
                        }

                        p.force_.x = 0f;
                        p.force_.y = 0f; // Assumed push force is instant.

                        // If should be fading out:
                        if (p.deathTime_ == float.MaxValue && currTime_ > p.killTime_) {
                            p.deathTime_ = currTime_ + FADE_OUT_TIME; // Fade out before dying.
                            ++particlesFadingOut_;
                        }

                        lastP = p;
                    } else {
                        // lastP is left where it is, so the following node is still checked
                        // against the kept predecessor.
                        lastP.next_ = p.next_;
                        --particleCount_;
                        // A particle is only removed after it has been marked as fading, so the
                        // fading count goes down along with the total count.
                        --particlesFadingOut_;
                    }

                    p = p.next_;
                }

                // Emit particles:
                while (nextEmit_ <= currTime_ && nextEmit_ <= endTime_) {
                    if (particleCount_ < totalParticles_) {
                        float emitRand = MathUtil.Rand();
                        // Squaring the random value makes short lifetimes more likely than long
                        // ones.
                        float life = type_.particleLifeTime_.getValue(emitRand * emitRand); // rand * rand = rand^2
                        float killTime = life + nextEmit_;

                        RagdollParticle newParticle = emitter_.emit(life, killTime);
                        newParticle.next_ = particles_.next_;
                        particles_.next_ = newParticle;

                        // The particle is moved forward by the time since its slot, so particles
                        // that were emitted late in a long frame do not bunch up at the emitter.
                        float timeInExcess = currTime_ - nextEmit_;
                        newParticle.pos_ += (newParticle.dir_ * newParticle.speed_ * timeInExcess);

                        nextEmit_ += emissionTime_;
                        ++particleCount_;
                    } else {
                        // When the cap is reached, the slots that were missed are skipped by
                        // rounding up to the next slot after currTime_, rather than emitting them
                        // later in one burst.
                        float remainder = currTime_ - nextEmit_;
                        remainder /= emissionTime_;
                        remainder = Mathf.Ceil(remainder);
                        nextEmit_ += remainder * emissionTime_;
                        break;

                    }
                }

                // Check if we're finished:
                finished_ = currTime_ >= endTime_ && particles_.next_ == null;
            }
        }

        /// <summary> Updates the mesh as Triangles </summary>
        /// <param name="nextIndex"> Index of next particle. </param>
        /// <param name="uvs"> The UVs. </param>
        /// <param name="colors"> The Colors. </param>
        /// <param name="vertices"> The Vertices. </param>
        /// <param name="indices"> The Indices. </param>
        /// <returns> nextIndex </returns>
        public int updateMeshAsTri(int nextIndex, Vector2[] uvs, Color32[] colors, Vector3[] vertices, int[] indices) {
            Color32 alphaUnchangedColor = type_.getColor();

            RagdollParticle p = particles_.next_;
            while (p != null) {
                // One triangle per particle. The arrays must hold 3 entries for each particle,
                // counted from nextIndex onward.
                int i0 = nextIndex * 3; // 3 vertices, yet to have Z
                int i1 = i0 + 1;
                int i2 = i0 + 2;

                // Update Alpha:
                float alpha = 255f;
                if (p.deathTime_ != float.MaxValue) {
                    // fading out
                    alpha = (p.deathTime_ - currTime_);
                    // The remaining fade time is scaled to 0..255. The multiplier 0.0019607844 is
                    // 0.5/255, so for example 0.25 s left gives 127.5.
                    alpha /= PRE_DIV_FADE_OUT_TIME; // precalculated FADE_OUT_TIME / 255f.
                }

                // Alpha: Speed increase = Alpha increase, to a point where alpha is -50%...
                if (p.speed_ < FADE_OUT_SPEED) { // Speed and alpha dependency starts at FADE_OUT_SPEED
                    // The alpha factor runs from 0.5 at zero speed up to 1.0 at FADE_OUT_SPEED.
                    // For example, a speed of 10 gives 0.75.
                    alpha *= MIN_SPEED_ALPHA_FACTOR + ((p.speed_ / FADE_OUT_SPEED) * MIN_SPEED_ALPHA_FACTOR);
                }

                alphaUnchangedColor.a = (byte)alpha;

                uvs[i0] = Vector2Util.ZERO;
                uvs[i1] = Vector2Util.UNIT_X;
                uvs[i2] = Vector2Util.UNIT_Y;

                colors[i0] = alphaUnchangedColor;
                colors[i1] = alphaUnchangedColor;
                colors[i2] = alphaUnchangedColor;

                // The tail grows by 1 unit for every 65 units of speed and is capped at
                // MAX_PARTICLE_LENGTH. For example, a speed of 65 gives about 0.87 + 1.
                float length = MathUtil.HALF_SQRT_3 + (p.speed_ / RagdollParticle.GRAPHIC_STRETCH_SPEED);
                if (length > MAX_PARTICLE_LENGTH) {
                    length = MAX_PARTICLE_LENGTH;
                }

                Vector2 halfPerpend = p.dir_.PerpCopy() * 0.5f;
                vertices[i0] = (p.pos_ - (p.dir_ * length));
                vertices[i1] = (p.pos_ + halfPerpend);
                vertices[i2] = (p.pos_ - halfPerpend);

                indices[i0] = i0;
                indices[i1] = i1;
                indices[i2] = i2;

                ++nextIndex;
                p = p.next_;
            }
            return nextIndex;
        }

        /// <summary> Updates the mesh as Quads </summary>
        /// <param name="nextIndex"> Index of next particle. </param>
        /// <param name="uvs"> The UVs. </param>
        /// <param name="colors"> The Colors. </param>
        /// <param name="vertices"> The Vertices. </param>
        /// <param name="indices"> The Indices. </param>
        /// <returns> nextIndex </returns>
        public int updateMeshAsQuad(int nextIndex, Vector2[] uvs, Color32[] colors, Vector3[] vertices, int[] indices) {
            Color32 alphaUnchangedColor = type_.getColor();

            RagdollParticle p = particles_.next_;
            while (p != null) {
                        // One quad per particle, so the arrays need 4 vertices and 6 indices for
                        // each particle, counted from nextIndex onward.
                        int i0 = nextIndex * 4; // 4 vertices, yet to have Z
                        int i1 = i0 + 1;
                        int i2 = i0 + 2;
                        int i3 = i0 + 3;

                int vi = nextIndex * 6; // 6 indices

                // Update Alpha:
                if (p.deathTime_ != float.MaxValue) {
                    // fading out
                    float alpha = p.deathTime_ - currTime_;
                    alphaUnchangedColor.a = (byte)(alpha / PRE_DIV_FADE_OUT_TIME); // precalculated FADE_OUT_TIME / 255f.
                } else {
                    alphaUnchangedColor.a = 255;
                }

                uvs[i0] = Vector2Util.ZERO;
                uvs[i1] = Vector2Util.UNIT_X;
                uvs[i2] = Vector2Util.UNIT_Y;
                uvs[i3] = Vector2Util.ONE;

                colors[i0] = alphaUnchangedColor;
                colors[i1] = alphaUnchangedColor;
                colors[i2] = alphaUnchangedColor;
                colors[i3] = alphaUnchangedColor;

                float length = 1f + (p.speed_ / RagdollParticle.GRAPHIC_STRETCH_SPEED);
                if (length > MAX_PARTICLE_LENGTH) {
                    length = MAX_PARTICLE_LENGTH;
                }

                // The length is halved because the quad is centred on pos_ and reaches half its
                // length each way.
                length *= 0.5f;
                Vector2 halfPerpend = p.dir_.PerpCopy() * 0.5f; // 0.5: half as wide as tall
                Vector2 dirLength = p.dir_ * length;
                Vector2 v0 = dirLength + halfPerpend;
                Vector2 v1 = dirLength - halfPerpend;

                vertices[i0] = (p.pos_ + v0);
                vertices[i1] = (p.pos_ + v1);
                vertices[i2] = (p.pos_ - v0);
                vertices[i3] = (p.pos_ - v1);

                // Two triangles, (0,1,3) and (1,2,3), share the diagonal from 1 to 3.
                indices[vi] = i0;
                indices[vi + 1] = i1;
                indices[vi + 2] = i3;

                indices[vi + 3] = i1;
                indices[vi + 4] = i2;
                indices[vi + 5] = i3;

                ++nextIndex;
                p = p.next_;
            }
            return nextIndex;
        }

        private Vector3[] to3D(IList<Vector2> vertices2D) {
            Vector3[] vertices3D = new Vector3[vertices2D.Count];
            for (int i = 0; i < vertices3D.Length; ++i) {
                vertices3D[i] = new Vector3(vertices2D[i].x, vertices2D[i].y);
            }
            return vertices3D;
        }

        public void free() {
            removeFromList();
        }
    }
}
