using Loading;
using Util;

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sound {
	/// <summary>
	/// Single shared manager. init must run before anything plays, or both volumes stay at zero and
	/// no listener exists.
	/// </summary>
	public class SoundMgr : LoadableDataObject {
		public static readonly SoundMgr Instance = new SoundMgr();
		private static float MUSIC_DEFAULT_VOLUME = 0.75f;
		private static float SFX_DEFAULT_VOLUME = 0.75f;
		private static readonly float MUSIC_FADE_IN_TIME = 5.0f;
		private static readonly float MUSIC_FADE_OUT_TIME = 0.5f;
		private static readonly float SND_FADE_OUT_TIME = 0.25f;
		/// <summary>
		/// Just over 50ms, so a repeat landing exactly at 50ms is still blocked.
		/// </summary>
		private static readonly float SND_NO_REPEAT_TIME = 0.051f; // DSP time of 50ms.
		private static readonly float CONTINUOUS_SND_NO_REPEAT_TIME = 0.051f; // DSP time of 50ms.

		/// <summary>
		/// These editor-configurable defaults overwrite the volume fields by name when loaded.
		/// </summary>
		private static List<Loadable> GetLoadables() {
			var loadables = new List<Loadable>();

			loadables.Add( LoadableFloat.CreateInstance("Music Default Volume", 0.4f,
				LoadableUtil.SetVarByNameCallback<SoundMgr, float>("MUSIC_DEFAULT_VOLUME") ) );

			loadables.Add( LoadableFloat.CreateInstance("Sound Default Volume", 0.4f,
				LoadableUtil.SetVarByNameCallback<SoundMgr, float>("SFX_DEFAULT_VOLUME") ) );

			return loadables;
		}

		//******************  members  ***************//
		private List<SoundChannel> sfxChannels_ = new List<SoundChannel>();

		/// <summary>
		/// continuousIds_ and continuousChannels_ are parallel lists. Index i of one always matches
		/// index i of the other, so every removal must hit both at the same index.
		/// </summary>
		private List<SoundId> continuousIds_ = new List<SoundId>();
		private List<SoundChannel> continuousChannels_ = new List<SoundChannel>();

		/// <summary>
		/// Parallel lists as well: musicIds_[i] identifies musicChannels_[i].
		/// </summary>
		private List<SoundId> musicIds_ = new List<SoundId>();
		private List<SoundChannel> musicChannels_ = new List<SoundChannel>();
		// SoundId is used internally as a clean, released to the client as a clone.

		// MUSIC_NO_PARALLEL, queued new music 
		private List<SoundId> queuedMusicIds_ = new List<SoundId>();
		/// <summary>
		/// Four parallel lists of music waiting for its clip to finish loading; update starts each
		/// entry once it is loaded.
		/// </summary>
		private List<SoundObj> queuedMusic_ = new List<SoundObj>();
		private List<bool> queuedLoop_ = new List<bool>();
		private List<float> queuedPosition_ = new List<float>();

		// MUSIC_NO_PARALLEL, queued new music for loop_start/loop_end
		private List<SoundId> queuedMusicLoopIds_ = new List<SoundId>();
		private List<Pair<SoundObj,SoundObj>> queuedMusicLoop_ = new List<Pair<SoundObj,SoundObj>>();
		private List<bool> queuedMusicLoopLoop_ = new List<bool>();
		private List<float> queuedMusicLoopPosition_ = new List<float>();

		/// <summary>
		/// fadingTimes_[i] holds the fade duration for fadingMusic_[i]; both are removed together.
		/// </summary>
		private List<SoundChannel> fadingMusic_ = new List<SoundChannel>();
		private List<float> fadingTimes_ 		= new List<float>();

		private List<SoundChannel> fadingSfxChannels_ = new List<SoundChannel>();
		private List<float> fadingSfxTimes_ 		  = new List<float>();

		private List<Action<MusicEventType>> musicEventListeners_ = new List<Action<MusicEventType>>();

		private GameObject audioListener_;

		private float sfxVolume_;
		private float musicVolume_;


		//************************  api  ************************//
		////////////////  setup  ////////////////
		// private constructor
		private SoundMgr() {
		}

		public void init() { 
			sfxVolume_ = SFX_DEFAULT_VOLUME;
			musicVolume_ = MUSIC_DEFAULT_VOLUME;

			// Create the audio listener.
			audioListener_ = new GameObject( "AudioListener", typeof( AudioListener ) );
		}

		////////////////  calls  ////////////////
		public void update( float elapsedTime ) {
			// Used for caching the size of the lists for loops.
			int tempSize = queuedMusic_.Count;
			// Each loop swaps the last element into a removed slot and reprocesses the same index,
			// so it advances only when nothing was removed; tempSize shrinks to match.
			int itr;

			///////////// queued music - start
			{
				// Queued tracks start at volume 0 and fade in through the music loop further down
				// in this same update.
				for ( itr = 0; itr < tempSize; /* No increment. */ ) {
					SoundObj sound = queuedMusic_[itr];
					if ( sound.isLoaded() ) {
						musicIds_.Add( queuedMusicIds_[itr] );
						musicChannels_.Add( new SoundChannel( sound.getAudioClip(), 0.0f, queuedLoop_[itr], 0, queuedPosition_[itr] ) );

						// Remove the one we just played, we don't need it anymore.
						ListUtil.RemoveAtWithLastSwap( queuedMusic_, itr );
						ListUtil.RemoveAtWithLastSwap( queuedMusicIds_, itr );
						ListUtil.RemoveAtWithLastSwap( queuedLoop_, itr );
						ListUtil.RemoveAtWithLastSwap( queuedPosition_, itr );
						--tempSize;

						// STARTED is sent only once a queued track actually starts, not when it
						// was queued.
						sendMusicEvent( MusicEventType.STARTED );
					} else
						++itr;
				}
			}
			{
				tempSize = queuedMusicLoop_.Count;

				for ( itr = 0; itr < tempSize; /* No increment. */ ) {
					Pair<SoundObj,SoundObj> sound = queuedMusicLoop_[itr];
					// A loop pair starts only when both the intro and the loop clips are loaded.
					if ( sound.first_.isLoaded() && sound.second_.isLoaded() ) {
						musicIds_.Add( queuedMusicLoopIds_[itr] );
						musicChannels_.Add( new SoundChannelLoop(  
							                                        sound.first_.getAudioClip(), sound.second_.getAudioClip(), 0.0f, 0, queuedMusicLoopPosition_[itr], queuedMusicLoopLoop_[itr]) );

						// Remove the one we just played, we don't need it anymore.
						ListUtil.RemoveAtWithLastSwap( queuedMusicLoop_, itr );
						ListUtil.RemoveAtWithLastSwap( queuedMusicLoopIds_, itr );
						ListUtil.RemoveAtWithLastSwap( queuedMusicLoopLoop_, itr );
						ListUtil.RemoveAtWithLastSwap( queuedMusicLoopPosition_, itr );
						--tempSize;

						sendMusicEvent( MusicEventType.STARTED );
					} else
						++itr;
				}
			}

			///////////// sfx - remove completed
			{
				tempSize = sfxChannels_.Count;

				for ( itr = 0; itr < tempSize; /* No increment. */ ) {
					SoundChannel snd = sfxChannels_[itr];
					if ( snd.isPlaying() )
						++itr;
					else {
						ListUtil.RemoveAtWithLastSwap( sfxChannels_, itr );
						snd.free();
						--tempSize;
					}
				}
			}

			///////////// interruptable sfx - remove completed
			for ( itr = continuousChannels_.Count - 1; itr >= 0; --itr ) {
				// Walking backwards, the last element swapped into a removed slot is already checked.
				if ( !continuousChannels_[itr].isPlaying() ) {
					continuousChannels_[itr].free();
					ListUtil.RemoveAtWithLastSwap( continuousChannels_, itr );
					ListUtil.RemoveAtWithLastSwap( continuousIds_, itr );
				}
			}

			///////////// music - fade in, remove completed
			{
				tempSize = musicChannels_.Count;
				for ( itr = 0; itr < tempSize; /* No increment. */ ) {
					SoundChannel snd = musicChannels_[itr];
					// Fade in linearly to full music volume over MUSIC_FADE_IN_TIME. Example:
					// volume 0.75 and a 0.1s frame add 0.015 per frame, reaching full volume after
					// 5s.
					if ( snd.isPlaying() ) {
						float volume = snd.getVolume() + (musicVolume_ * elapsedTime / MUSIC_FADE_IN_TIME);
						if ( volume > musicVolume_ )
							volume = musicVolume_;
						snd.setVolume( volume );
						++itr;
					} else {
						// A channel that stopped on its own (non-looping and finished) is freed
						// and reported as ENDED, not STOPPED.
						ListUtil.RemoveAtWithLastSwap( musicIds_, itr );
						ListUtil.RemoveAtWithLastSwap( musicChannels_, itr );
						snd.free();
						--tempSize;

						sendMusicEvent( MusicEventType.ENDED );
					}
				}
			}

			///////////// music - fade out
			{
				tempSize = fadingMusic_.Count;

				for ( itr = 0; itr < tempSize; ) {
					float fadeOutTime = fadingTimes_[itr]; // So we can use the initial time.
					SoundChannel snd = fadingMusic_[itr];

					// The fade rate is scaled to full music volume, so a channel at 0.75 with a
					// 0.5s fade drops 0.15 per 0.1s frame and is gone in about 0.5s.
					float volume = snd.getVolume() - (elapsedTime * musicVolume_ / fadeOutTime);
					if ( volume <= 0.0f ) {
						snd.stop();
						ListUtil.RemoveAtWithLastSwap( fadingTimes_, itr );
						ListUtil.RemoveAtWithLastSwap( fadingMusic_, itr );
						snd.free();
						--tempSize;

						sendMusicEvent( MusicEventType.STOPPED );
					} else {
						snd.setVolume( volume );
						++itr;
					}	
				}
			}

			///////////// sfx - fade out (i.e. sounds that have been told to stop by the channel)
			{
				tempSize = fadingSfxChannels_.Count;

				for ( itr = 0; itr < tempSize; ) {
					float fadeOutTime = fadingSfxTimes_[itr]; // So we can use the initial time.
					SoundChannel snd = fadingSfxChannels_[itr];

					float volume = snd.getVolume() - (elapsedTime * sfxVolume_ / fadeOutTime);
					// Once the volume reaches zero the channel is stopped and freed. Music fades
					// send STOPPED here; sfx fades send no event.
					if ( volume <= 0.0f ) {
						snd.stop();
						ListUtil.RemoveAtWithLastSwap( fadingSfxTimes_, itr );
						ListUtil.RemoveAtWithLastSwap( fadingSfxChannels_, itr );
						snd.free();
						--tempSize;
					} else {
						snd.setVolume( volume );
						++itr;
					}	
				}
			}
		}

		// Returns true if one of the channels plays the same clip and is still within the time tolerance from its start.
		private bool playedSoundRecently( SoundObj sound, List<SoundChannel> channels, float timeTolerance ) {
			// Only channels whose playback time is still under the tolerance count, which blocks
			// near-simultaneous duplicates of one clip.
			int tempSize = channels.Count;

			for ( int itr = 0; itr < tempSize; ++itr ) {
				SoundChannel channel = channels[itr];
				if ( channel.getTime() < timeTolerance && channel.getAudioClip() == sound.snd_ ) {
					// Oh no, we played this sound too recently. Do nothing.
					return true;
				}
			}

			return false;
		}

		public void playSound( SoundObj sound, int priority, bool loop, float position ) {
			// A sound that is not loaded yet is silently dropped, not queued the way music is.
			if ( sound.isLoaded() && !playedSoundRecently( sound, sfxChannels_, SND_NO_REPEAT_TIME ) )
				sfxChannels_.Add( new SoundChannel( sound.getAudioClip(), sfxVolume_, loop, priority, position ) );
		}

		public void playSound( SoundObj sound, int priority, bool loop ) {
			playSound( sound, priority, loop, 0.0f );
		}

		public void playSound( SoundObj sound, int priority ) {
			playSound( sound, priority, false, 0.0f );
		}

		public void playSound( SoundObj sound ) {
			playSound( sound, 0, false, 0.0f );
		}

		// Returns an id used to access the sound afterwards.
		public SoundId playInterruptableSound( SoundObj sound, bool loop, int priority, float position ) {
			// An id is returned even when nothing played. Stopping it later then finds no match
			// and does nothing.
			SoundId id = new SoundId(); 

			if ( sound.isLoaded() && !playedSoundRecently( sound, continuousChannels_, CONTINUOUS_SND_NO_REPEAT_TIME ) ) {
				continuousChannels_.Add( new SoundChannel( sound.getAudioClip(), sfxVolume_, loop, priority, position ) );
				continuousIds_.Add( id );
			}

			// Need to return a clone because the original is a reference, which means someone could modify it, which
			// explicity forbidden.
			id = id.Clone() as SoundId; 
			return id;
		}

		public SoundId playInterruptableSound( SoundObj sound, bool loop, int priority ) {
			return playInterruptableSound( sound, loop, priority, 0.0f );
		}

		public SoundId playInterruptableSound( SoundObj sound, bool loop ) {
			return playInterruptableSound( sound, loop, 0, 0.0f );
		}

		public SoundId playInterruptableSound( SoundObj sound ) {
			return playInterruptableSound( sound, false, 0, 0.0f );
		}

		public void stopInterruptableSound( SoundId soundId ) {
			int tempSize = continuousIds_.Count;

			for ( int itr = 0; itr < tempSize; ++itr ) {
				SoundId id = continuousIds_[itr];

				if ( id.id_ == soundId.id_ ) {
					SoundChannel channel = continuousChannels_[itr];

					ListUtil.RemoveAtWithLastSwap( continuousChannels_, itr );
					ListUtil.RemoveAtWithLastSwap( continuousIds_, itr );

					// Handle the channel (free it now or fade free).
					if ( channel.getVolume() > 0.0f ) {
						fadingSfxChannels_.Add( channel );
						fadingSfxTimes_.Add( SND_FADE_OUT_TIME );
					} else {
						// Volume already 0 so just free it.
						channel.free();
					}

					// Now just return. We're done. Exit point.
					return;
				}
			}
		}

		public void stopAllInterruptableSounds() {
			int tempSize = continuousIds_.Count;

			for ( int itr = 0; itr < tempSize; ++itr ) {
				// Channels are handed off to fading or freed before both lists are cleared, so
				// none is left untracked.
				SoundChannel channel = continuousChannels_[itr];

				// Needed to put somewhere so may as well here. Handle the channel (free it now or fade free).
				if ( channel.getVolume() > 0.0f ) {
					fadingSfxChannels_.Add( channel );
					fadingSfxTimes_.Add( SND_FADE_OUT_TIME );
				} else {
					// Volume already 0 so just free it.
					channel.free();
				}
			}

			continuousIds_.Clear();
			continuousChannels_.Clear();
		}

		public SoundId playMusic( SoundObj music, bool canParallelWithSame, float position, bool loop ) {
			SoundId id;

			if ( music.isLoaded() ) { 
				// Without parallel play, a clip that is already playing returns the existing id
				// and no second channel is made.
				if (!canParallelWithSame) {
					// Check if the track is already playing. If so, we're fine.
					int tempSize = musicChannels_.Count;
					for ( int itr = 0; itr < tempSize; ++itr ) {
						SoundChannel channel = musicChannels_[ itr ];
						if ( channel.isPlayingClip( music.getAudioClip() ) ) {
							// We just return the already playing music track.
							id = musicIds_[itr];

							return id.Clone() as SoundId;
						}
					}
				}

				// If we haven't returned, create a new sound channel.
				id = new SoundId();
				// New music starts at volume 0 and relies on update to fade it in.
				SoundChannel newSound = new SoundChannel( music.getAudioClip(), 0.0f, loop, 0, position );
				musicIds_.Add( id );
				musicChannels_.Add( newSound );

				sendMusicEvent( MusicEventType.STARTED );
			} else {
				if (!canParallelWithSame) {
					// Check if the track is already in queue. If so, we're fine.
					int tempSize = queuedMusic_.Count;
					for ( int itr = 0; itr < tempSize; ++itr ) {
						SoundObj aMusic = queuedMusic_[ itr ];
						if ( aMusic == music ) {
							// We just return the already queued music track.
							id = queuedMusicIds_[itr];
							// Queuing an already-queued track again only refreshes its loop flag;
							// it returns the same id.
							queuedLoop_[itr] = loop;
												   
							return id.Clone() as SoundId;
						}
					}
				}

				// If we haven't returned, queue the music.
				id = new SoundId();
				queuedMusicIds_.Add( id );
				// Unloaded music is queued but no load is started here, so it plays only if
				// something else loads it.
				queuedMusic_.Add( music );
				queuedLoop_.Add( loop );
				queuedPosition_.Add( position );
			}


			return id.Clone() as SoundId;
		}

		public SoundId playMusic( SoundObj music, bool canParallelWithSame, float position ) {
			return playMusic( music, canParallelWithSame, position, true );
		}

		public SoundId playMusic( SoundObj music, bool canParallelWithSame ) {
			return playMusic( music, canParallelWithSame, 0.0f, true );
		}

		public SoundId playMusic( SoundObj music ) { // Always doesn't want to play at same time as itself.
			return playMusic( music, false, 0.0f, true );
		}

		public SoundId playMusic( SoundObj start, SoundObj loop, bool canParallelWithSame, float position, bool loopMoreThanOnce ) {
			SoundId id;

			if ( start.isLoaded() && loop.isLoaded() ) { 
				if (!canParallelWithSame) {
					// Check if the track is already playing. If so, we're fine.
					int tempSize = musicChannels_.Count;
					for ( int itr = 0; itr < tempSize; ++itr ) {
						SoundChannel channel = musicChannels_[ itr ];
						// Both clips must match on one channel, so a lone intro or loop clip
						// playing elsewhere does not count.
						if ( channel.isPlayingClip( start.getAudioClip() ) && channel.isPlayingClip( loop.getAudioClip() ) ) {
							// We just return the already playing music track.
							id = musicIds_[itr];

							return id.Clone() as SoundId;
						}
					}
				}

				// If we haven't returned, create a new sound channel.
				id = new SoundId();
				// The loop variant starts its intro at once and schedules its loop part.
				SoundChannel newSound = new SoundChannelLoop( start.getAudioClip(), loop.getAudioClip(), 0.0f, 0, position, loopMoreThanOnce );
				musicIds_.Add( id );
				musicChannels_.Add( newSound );

				sendMusicEvent( MusicEventType.STARTED );
			} else {
				if (!canParallelWithSame) {
					// Check if the track is already in queue. If so, we're fine.
					int tempSize = queuedMusicLoop_.Count;
					for ( int itr = 0; itr < tempSize; ++itr ) {
						Pair<SoundObj,SoundObj> musicPair = queuedMusicLoop_[ itr ];
						if ( musicPair.first_ == start && 
							 musicPair.second_ == loop ) {
							// We just return the already queued music track.
							id = queuedMusicLoopIds_[itr];
							queuedMusicLoopLoop_[itr] = loopMoreThanOnce;
												   
							return id.Clone() as SoundId;
						}
					}
				}

				// If we haven't returned, queue the music.
				id = new SoundId();
				queuedMusicLoopIds_.Add( id );
				queuedMusicLoop_.Add( new Pair<SoundObj, SoundObj>( start, loop ) );
				queuedMusicLoopLoop_.Add( loopMoreThanOnce );
				queuedMusicLoopPosition_.Add( position );
			}


			return id.Clone() as SoundId;
		}

		public SoundId playMusic( SoundObj start, SoundObj loop, bool canParallelWithSame, float position ) {
			return playMusic( start, loop, canParallelWithSame, position, true );
		}

		public SoundId playMusic( SoundObj start, SoundObj loop, bool canParallelWithSame ) {
			return playMusic( start, loop, canParallelWithSame, 0.0f, true );
		}

		public SoundId playMusic( SoundObj start, SoundObj loop ) { // Always doesn't want to play at same time as itself.
			return playMusic( start, loop, false, 0.0f, true );
		}

		public void addMusicEventListener( Action<MusicEventType> onEvent ) {
			musicEventListeners_.Add( onEvent );
		}

		public void removeMusicEventListener( Action<MusicEventType> onEvent ) {
			musicEventListeners_.Remove( onEvent );
		}

		private void sendMusicEvent( MusicEventType type ) {
			// Make a local copy of the bindings to make it safe from changes in the collection while inside some event action.
			List<Action<MusicEventType>> localList = new List<Action<MusicEventType>>( musicEventListeners_ );
			foreach( Action<MusicEventType> action in localList ) {
				action( type );
			}
		}

		public void stopMusic( SoundId soundId ) {
			int tempSize = musicIds_.Count;

			for ( int itr = 0; itr < tempSize; ++itr ) {
				SoundId id = musicIds_[itr];

				if ( id.id_ == soundId.id_ ) { 
					SoundChannel channel = musicChannels_[itr];
					// The volume is read before removal to decide between a fade and an immediate
					// free.
					float volume = channel.getVolume();

					// Now it's fine for us to completely remove it.
					ListUtil.RemoveAtWithLastSwap( musicIds_, itr );
					ListUtil.RemoveAtWithLastSwap( musicChannels_, itr );

					if ( volume > 0.0f ) {
						fadingMusic_.Add( channel );
						fadingTimes_.Add( MUSIC_FADE_OUT_TIME );					
					} else {
						// Volume already 0 so just stop and free it.
						channel.free();

						// A silent channel is freed right away, and STOPPED is sent at once, not
						// after a fade.
						sendMusicEvent( MusicEventType.STOPPED );
					}

					// Now just return. We're done. Exit point.
					return;
				}
			}

			// Music still waiting to load is dropped from its queue, so it never starts.
			if ( !removeQueued( soundId, queuedMusicIds_, queuedMusic_, queuedLoop_, queuedPosition_ ) )
				removeQueued( soundId, queuedMusicLoopIds_, queuedMusicLoop_, queuedMusicLoopLoop_, queuedMusicLoopPosition_ );
		}

		private static bool removeQueued<T>( SoundId soundId, List<SoundId> ids, List<T> music, List<bool> loops, List<float> positions ) {
			int itr = ids.FindIndex( id => id.id_ == soundId.id_ );
			if ( itr < 0 )
				return false;

			ListUtil.RemoveAtWithLastSwap( ids, itr );
			ListUtil.RemoveAtWithLastSwap( music, itr );
			ListUtil.RemoveAtWithLastSwap( loops, itr );
			ListUtil.RemoveAtWithLastSwap( positions, itr );
			return true;
		}

		public float getMusicPosition( SoundId soundId ) {
			int tempSize = musicIds_.Count;

			for ( int itr = 0; itr < tempSize; ++itr ) {
				SoundId id = musicIds_[itr];

				if ( id.id_ == soundId.id_ ) { 
					SoundChannel channel = musicChannels_[itr];

					return channel.getTime();
				}
			}

			// An unknown or already stopped id reports position 0.
			return 0.0f;
		}

		public void setMusicVolume( float volume ) {
			// Cap the volume between 0 and 1.
			volume = MUSIC_DEFAULT_VOLUME * Mathf.Clamp01( volume );

			// Only lowering is applied to playing channels right away; raising lets the fade-in
			// climb to the new level.
			if ( volume < musicVolume_ ) {
				// If it's less, we need to update straight away.
				musicVolume_ = volume;
				int tempSize = musicChannels_.Count;

				for ( int itr = 0; itr < tempSize; ++itr ) {
					SoundChannel channel = musicChannels_[itr];
					if ( channel != null && channel.getVolume() > volume )
						channel.setVolume( volume );
				}

				// Also cap channels fading out, or a fade scaled to a zero volume never ends.
				foreach( SoundChannel channel in fadingMusic_ ) {
					if ( channel.getVolume() > volume )
						channel.setVolume( volume );
				}
			} 
			// If it's greater, we want to do nothing.

			// Update the default volume.
			musicVolume_ = volume;
		}

		public float getMusicVolume() {
			// Converts back to the 0–1 setting, undoing the scale used in the setter.
			return Mathf.Clamp01( musicVolume_ / MUSIC_DEFAULT_VOLUME );
		}

		public void setSfxVolume( float volume ) {
			// Cap the volume between 0 and 1.
			sfxVolume_ = SFX_DEFAULT_VOLUME * Mathf.Clamp01( volume );

			// Playing sfx channels jump straight to the new volume.
			foreach( SoundChannel channel in sfxChannels_ ) {
				channel.setVolume( sfxVolume_ );
			}

			// Also, if a channel is fading out, we want to make sure it doesn't go back up now that it's fading out.
			foreach( SoundChannel channel in fadingSfxChannels_ ) {
				if ( channel.getVolume() > sfxVolume_ )
					channel.setVolume( sfxVolume_ );
			}
		}

		public float getSfxVolume() {
			return Mathf.Clamp01( sfxVolume_ / SFX_DEFAULT_VOLUME );
		}
	}
}
