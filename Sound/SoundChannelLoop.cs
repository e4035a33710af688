/*
 * Plays an intro clip through the base channel and schedules a second clip to begin on the DSP
 * clock when the intro ends, optionally looping; each override applies to or combines both sources
 * so the pair acts as one channel.
 */
using Util;

using UnityEngine;

namespace Sound {
	public class SoundChannelLoop : SoundChannel {
		private GameObject loopGameObj_;
		private AudioSource loopSource_;

		public SoundChannelLoop ( AudioClip start, AudioClip loop, float volume, int priority, float position, bool loopMoreThanOnce ) : base( start, volume, false, priority, position ) {
			// AudioSource source_ already constructed using base.... now create and queue the loop one.

			loopGameObj_ = new GameObject("SoundChannel", typeof(AudioSource));
			loopSource_ = loopGameObj_.GetComponent<AudioSource>();

			loopSource_.clip = loop;
			loopSource_.volume = volume;
			loopSource_.loop = loopMoreThanOnce;
			loopSource_.priority = priority;

			// Intro length in seconds plus the current DSP time, minus the start offset; e.g.
			// 441000 samples at 44100 Hz is 10 s, so at dspTime 100 with position 2 the loop is
			// scheduled at 108.
			double timeToWait = (double)start.samples / (double)start.frequency;
			timeToWait += AudioSettings.dspTime - position;

			loopSource_.PlayScheduled( timeToWait );

			loopSource_.rolloffMode = AudioRolloffMode.Linear;
			loopSource_.maxDistance = float.MaxValue;
		}

		////////////////  exposed methods  ////////////////
		public override void setVolume( float volume ) {
			base.setVolume( volume );
			loopSource_.volume = volume;
		}

		public override bool isPlayingClip( AudioClip clip ) {
			return clip == loopSource_.clip || base.isPlayingClip( clip ); // Shortcutting the bool expression.
		}

		public override void stop() {
			base.stop();
			loopSource_.Stop();
		}

		public override float getTime() {
			// Sums both source times, so position counts intro and loop together.
			return loopSource_.time + base.getTime();
		}

		public override float getLength() {
			return loopSource_.clip.length + base.getLength();
		}

		public override bool isPlaying() {
			return loopSource_.isPlaying || base.isPlaying(); // Shortcutting the bool expression.
		}

		public override void free() {
			base.free();
			GameObject.Destroy( loopGameObj_ );
			loopGameObj_ = null;
		}
	}
}
