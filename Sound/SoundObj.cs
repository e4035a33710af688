/*
 * Names an AudioClip under a Resources path and loads it either synchronously or asynchronously,
 * reporting loaded once the clip is set or the request completes; getAudioClip then takes the clip
 * from the request.
 */
using System;
using UnityEngine;

namespace Sound {
	//*****WARNING**** MUST BE IMMUTABLE SO WE CAN COPY
	public class SoundObj {
		/// <summary>
		/// Each access builds a new instance with an empty path and no clip.
		/// </summary>
		public static SoundObj DEFAULT_SOUND { get {
			SoundObj defaultSound = new SoundObj();
			defaultSound.soundPath_ = "";
			defaultSound.snd_ = null;
			return defaultSound;
		} }

		internal bool loaded_ = false;
		internal string soundPath_ = "EditorSound";
		internal AudioClip snd_ = null;
		ResourceRequest loadRequest_;
		public SoundObj(string soundName){
			soundPath_ = "Sound/" + soundName;
		}
		internal SoundObj()
		{
		}

		internal void startAsyncLoad() {
			// Only the first call starts a request; later calls keep it.
			if (loadRequest_ == null)
				loadRequest_ = Resources.LoadAsync<AudioClip>(soundPath_);
		}
		internal void startLoad() {
			snd_ = Resources.Load<AudioClip>(soundPath_);
		}
		internal bool isLoading()
		{ 
			return loadRequest_ != null;
		}
		internal bool isLoaded()
		{
			return snd_ != null || (loadRequest_ != null && loadRequest_.isDone);
		}
		internal AudioClip getAudioClip()
		{
			// Call only once isLoaded is true: if neither a clip nor a request exists,
			// loadRequest_ is null here.
			if (snd_ == null) {
				snd_ = loadRequest_.asset as AudioClip;
			}
			return snd_;
		}
		public static SoundObj FromString( string data ) {
			SoundObj obj = new SoundObj( data );
			return obj;
		}
		public String getName(){
			// Until the clip is loaded, the path it loads from names it.
			return snd_ != null ? snd_.name : soundPath_;
		}
		public override string ToString() {
			return getName();
		}
		public static SoundObj Parse( string data ) {
			SoundObj obj = new SoundObj( data );
			return obj;
		}
	}
}
