/*
 * Owns one AudioSource on its own GameObject and exposes playback, volume and time queries for it;
 * the public constructor starts the clip at once, and free destroys the GameObject, after which
 * the channel must not be used.
 */
using Util;

using UnityEngine;

namespace Sound {
	public class SoundChannel : IFreeable {
		protected SoundChannel() {
			gameObj_ = new GameObject("SoundChannel", typeof(AudioSource));
			source_ = gameObj_.GetComponent<AudioSource>();

			// Linear rolloff with an unbounded max distance keeps distance from fading the sound.
			source_.rolloffMode = AudioRolloffMode.Linear;
			source_.maxDistance = float.MaxValue;
		}

		public SoundChannel( AudioClip sound, float volume, bool loop, int priority, float position ) {
			gameObj_ = new GameObject("SoundChannel", typeof(AudioSource));
			source_ = gameObj_.GetComponent<AudioSource>();

			source_.clip = sound;
			source_.volume = volume;
			source_.loop = loop;
			source_.priority = priority;
			source_.time = position;
			// Scheduling at the current DSP time starts playback immediately, from the time set
			// above.
			source_.PlayScheduled(AudioSettings.dspTime);

			source_.rolloffMode = AudioRolloffMode.Linear;
			source_.maxDistance = float.MaxValue;
		}

		public AudioClip getAudioClip() {
			return source_.clip;
		}

		public virtual float getVolume() {
			return source_.volume;
		}

		public virtual void setVolume( float volume ) {
			source_.volume = volume;
		}

		public virtual bool isPlayingClip( AudioClip clip ) {
			return clip == source_.clip;
		}

		public virtual void stop() {
			source_.Stop();
		}

		public virtual float getTime() {
			return source_.time;
		}

		/// <summary>
		/// Throws if no clip is set.
		/// </summary>
		public virtual float getLength() {
			return source_.clip.length;
		}

		public virtual bool isPlaying() {
			return source_.isPlaying;
		}

		public virtual void free() {
			GameObject.Destroy( gameObj_ );
			gameObj_ = null;
		}

		protected AudioSource source_;

		private GameObject gameObj_; // Used to clean up.
	}
}
