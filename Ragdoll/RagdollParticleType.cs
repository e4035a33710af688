namespace Ragdoll {
    using System;
    using System.Collections.Generic;
    using Math;
    using Loading;
    using UnityEngine;
    using Util;

    /// <summary>This class determines the type of particle that a ParticleObject has. This is
    /// a template since many ParticleObjects may use the same type of ParticleType.</summary>
    public class RagdollParticleType {

    /// <summary>The name of this particle type.</summary>
    internal string name_;

        /// <summary> The default color of this particle type. </summary>
        private Color color_;

    /// <summary>The default emitter for particles.</summary>
    private RagdollParticleEmitter emitter_;
        /// <summary> The default rate of emitting particles in particles per second </summary>
        internal float emissionRate_;
        /// <summary> The duration in seconds of emitting particles </summary>
        internal float emissionDuration_;
        /// <summary> The default amount of particles. </summary>
        internal Range totalParticles_;
    /// <summary>The default lifetime for particles.</summary>
    internal Range particleLifeTime_;
    /// <summary>The default alpha progression values.</summary>
    internal Range alphaProgression_;

    private RagdollParticleType() { }

    public RagdollParticleType(Range totalParticles, Range initialSpeed, Color color) {
        name_ = "ProgrammaticParticleType";
        color_ = color;
        totalParticles_ = totalParticles;
        totalParticles_.order();

        emissionDuration_ = PARTICLE_EMISSION_DURATION;
        // The rate is set so the largest count fits into the duration. For example, 40 particles
        // over 0.1 s gives 400 per second.
        emissionRate_ = totalParticles_.end_ / PARTICLE_EMISSION_DURATION;

        // The emitter is built once here and cloned for each particle object by createEmitter.
        emitter_ = new RagdollParticleEmitterCircle(5, initialSpeed);
        particleLifeTime_ = PARTICLE_LIFETIME_RANGE;
        alphaProgression_ = PARTICLE_ALPHA_PROGRESSION;
    }

    /* Static Initialized */
    private static readonly Range DEFAULT_TOTAL_PARTICLES = new Range(30, 40);
    private static readonly Range DEFAULT_INITIAL_SPEED = new Range(50, 75);
    private static readonly Range PARTICLE_LIFETIME_RANGE = new Range(15, 75);
    private static readonly Range PARTICLE_ALPHA_PROGRESSION = new Range(50, 0);
    private static readonly float PARTICLE_EMISSION_DURATION = 0.1f;
    /// <summary>
    /// This relies on the static fields above already being set, because static initializers run in
    /// the order they are written.
    /// </summary>
    public static readonly RagdollParticleType DEFAULT_PARTICLE_TYPE = new RagdollParticleType(DEFAULT_TOTAL_PARTICLES, DEFAULT_INITIAL_SPEED, ColorUtil.LIGHT_BLUE);

    /// <summary> Get loadable parameters for RagdollParticleType. </summary>
    /// <returns> The loadable parameters. </returns>
    private static List<Loadable> GetLoadableParams() {
        List<Loadable> paramList = new List<Loadable>();
        paramList.Add(LoadableRange.CreateInstance("TotalParticles", DEFAULT_TOTAL_PARTICLES,
                              LoadableUtil.SetVarByNameCallback<RagdollParticleType, Range>("totalParticles_")));
        paramList.Add(LoadableRange.CreateInstance("InitialSpeed", DEFAULT_INITIAL_SPEED,
                              LoadableUtil.SetVarByNameCallback<RagdollParticleType, Range>("particleLifeTime_")));
        paramList.Add(LoadableColor.CreateInstance("ParticleColor", Color.white, SetColor));
        return paramList;
    }

    /// <summary> Sets the color of the RagdollParticleType to the given value. </summary>
    /// <param name="target"> The target. </param>
    /// <param name="val"> The new color value. </param>
    private static void SetColor(object target, Color val) {
        // The as cast gives null when target is some other type, and the next line would then
        // throw.
        RagdollParticleType self = target as RagdollParticleType;

        // Moves the colour 75/255 of the way toward white.
        self.color_ = val.LightenedCopy(0.294117647058824f); // 75 out of 255
        self.totalParticles_.order();

        self.emissionDuration_ = PARTICLE_EMISSION_DURATION;
        self.emissionRate_ = self.totalParticles_.end_ / PARTICLE_EMISSION_DURATION;

        self.emitter_ = new RagdollParticleEmitterCircle(5, self.particleLifeTime_);
        self.particleLifeTime_ = PARTICLE_LIFETIME_RANGE;
        self.alphaProgression_ = PARTICLE_ALPHA_PROGRESSION;
    }

        internal RagdollParticleEmitter createEmitter() {
            // Each particle object gets its own copy, so moving one emitter does not move the
            // template or any other object.
            return (RagdollParticleEmitter)emitter_.Clone();
        }

        public Color getColor() {
            return color_;
        }
    }
}
