/*
 * Holds the settings shared by every ParticleSystem of one kind: emission rate and duration,
 * looping, the particle count and lifetime ranges, the alpha curve, and template emitter and
 * graphic. Systems read the fields directly and take their own emitter through createEmitter. A
 * type is built either by the public constructors, which clone the emitter and graphic, or by the
 * loader through GetLoadableParams and the private constructor.
 */
using System.Collections.Generic;
using Math;
using System;
using UnityEngine;
using Loading;
using Util;

namespace Gfx {
    public class ParticleType : IFreeable {
        public string name_;
        internal bool loopable_;
        internal bool gfxIsParticleSys_;
        internal float emitRate_;
        internal float emitDuration_;
        // A particle lives between lifetime1 and lifetime2 (if not 0)
        internal Range totalParticles_;
        internal Range particleLifetime_;
        internal ITweener alphaProgression_;

        internal Graphic graphic_;

        private ParticleEmitter emitter_;

        private ParticleType() {}

        public ParticleType(ParticleEmitter emitter, ITweener alphaProgression, bool loopable, float emitDuration, float emitRate, Range totalParticles, Range particleLifeTime, Graphic graphic)
            : this("ProgrammaticParticleType", emitter, alphaProgression, loopable, emitDuration, emitRate, totalParticles, particleLifeTime, graphic) {}
        public ParticleType(string name, ParticleEmitter emitter, ITweener alphaProgression, bool loopable, float emitDuration, float emitRate, Range totalParticles, Range particleLifeTime, Graphic graphic) {
            name_ = name;
            emitter_ = emitter.Clone() as ParticleEmitter;
            alphaProgression_ = alphaProgression;
            loopable_ = loopable;
            emitDuration_ = emitDuration;
            emitRate_ = emitRate;
            totalParticles_ = totalParticles;
            particleLifetime_ = particleLifeTime;
            
            graphic_ = graphic.Clone() as Graphic;
            // Records whether each particle is itself a particle system.
            gfxIsParticleSys_ = (graphic_ is ParticleSystem);
        }
		
		/// <summary>
		/// Loader fields with their defaults, each written straight into the matching field by
		/// name. The name defaults to an unused ParticleType number.
		/// </summary>
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> list = new List<Loadable>();
			
			string defaultName = GetUniqueParticleTypeName();
			list.Add(LoadableString.CreateInstance("Name", defaultName, LoadableUtil.SetVarByNameCallback<ParticleType, string>("name_")));
			
			list.Add(LoadableObject.CreateInstance<Graphic>("Particle Gfx", SetGraphic));
			list.Add(LoadableRange.CreateInstance("Total Particles", new Range(10.0f, 10.0f), LoadableUtil.SetVarByNameCallback<ParticleType, Range>("totalParticles_")));
			list.Add(LoadableFloat.CreateInstance("Emit Rate(/sec)", 10.0f, LoadableUtil.SetVarByNameCallback<ParticleType, float>("emitRate_")));
			list.Add(LoadableFloat.CreateInstance("Emit Duration", 10.0f, LoadableUtil.SetVarByNameCallback<ParticleType, float>("emitDuration_")));
			list.Add(LoadableBool.CreateInstance("Loopable", true, LoadableUtil.SetVarByNameCallback<ParticleType, bool>("loopable_")));
			list.Add(LoadableRange.CreateInstance("Particles Lifetime", new Range(0.2f, 0.4f), LoadableUtil.SetVarByNameCallback<ParticleType, Range>("particleLifetime_")));
			list.Add(LoadableRange.CreateInstance("Alpha Progression", Range.SHRINK, LoadableUtil.SetVarByNameCallback<ParticleType, Range>("alphaProgression_")));
			
			list.Add(LoadableObject.CreateInstance<ParticleEmitter>("Emitter", LoadableUtil.SetVarByNameCallback<ParticleType, ParticleEmitter>("emitter_")));
			return list;
		}
		
		/// <summary>
		/// Stores the loaded graphic as given, without the clone the constructors take, and updates
		/// gfxIsParticleSys_ to match.
		/// </summary>
		private static void SetGraphic(object target, Graphic val) {
			ParticleType self = target as ParticleType;
			self.graphic_ = val;
			self.gfxIsParticleSys_ = (val is ParticleSystem);
		}
		
		/// <summary>
		/// Returns the first unused name of the form ParticleType1, ParticleType2 and so on. With
		/// ParticleType1 and ParticleType2 taken, it returns ParticleType3.
		/// </summary>
		internal static string GetUniqueParticleTypeName() {
			List<string> particleTypeNames = GraphicMgr.Instance.getParticleTypeNames();
			
			string uniqueName = "ParticleType1";
			for (int i = 2; particleTypeNames.IndexOf(uniqueName) >= 0; i++) {
				uniqueName = "ParticleType" + i;
			}
			
			return uniqueName;
		}

        /// <summary>
        /// Each call returns a fresh clone of the template emitter, one per system.
        /// </summary>
        internal ParticleEmitter createEmitter() {
            return emitter_.Clone() as ParticleEmitter;
        }

        /// <summary>
        /// Either template may be null, as after the private constructor; only those that are set
        /// are freed.
        /// </summary>
        public void free() {
            if (emitter_ != null) {
                emitter_.free();
            }
            if (graphic_ != null) {
                graphic_.free();
            }
        }
    }
}
