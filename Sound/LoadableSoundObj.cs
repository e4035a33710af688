/*
 * Wraps a SoundObj as a loadable parameter: it is created with a default, edited as an AudioClip
 * field, saved to JSON as a name and asset path, and rebuilt from that JSON by loading the clip at
 * that path.
 */
using System;
using Loading;
using Util;
using UnityEngine;
namespace Sound {
	public class LoadableSoundObj : LoadableParam<SoundObj> {
		public static LoadableSoundObj CreateInstance(
			string loadParamName, SoundObj defaultVal, Action<object, SoundObj> loadCallback ) {
			// A null default becomes an empty SoundObj, so param_ is not null for instances built
			// here.
			if (defaultVal == null) {
				defaultVal = new SoundObj();
			}
			LoadableSoundObj loader = new LoadableSoundObj();
			loader.init( loadParamName, defaultVal, loadCallback );
			return loader;
		}

		/// <summary>
		/// The callback gets the value stored in valueLoadable, not this instance's own.
		/// </summary>
		public override void load( object target, Loadable valueLoadable ) {
			LoadableSoundObj inst = valueLoadable as LoadableSoundObj;
			loadCallback_( target, inst.param_ );
		}
		protected override void doOnGUI() {
			EditorUtilWrapper.BeginHorizontal();
			EditorUtilWrapper.IndentedPrefixLabel( getName() );
			EditorUtilWrapper.BeginTempIndent();
			param_.snd_ = EditorUtilWrapper.ObjectField( param_.snd_, typeof( AudioClip ), false ) as AudioClip;
			EditorUtilWrapper.EndTempIndent();
			EditorUtilWrapper.EndHorizontal();
		}

		protected override JsonNode doToJson() {
			JsonNode jNode = Json.Create();
			jNode["N"] = getName();
			jNode["P"] = param_ == null ? "" : EditorUtilWrapper.GetAssetPath( param_.snd_ );
			return jNode;
		}
		public static Loadable FromJson(JsonNode data, bool loadForEditor) {
			LoadableSoundObj loader = new LoadableSoundObj();
			loader.param_ = new SoundObj();
			loader.setName((string)data["N"]);
			string assetPath = (string)data["P"];
			// An empty path, as written for a null param_, leaves the clip null.
			if (assetPath != "") {
				loader.param_.snd_ = EditorUtilWrapper.LoadAssetAtPath<UnityEngine.AudioClip>(assetPath);
			}
			
			return loader;
		}
	}
}
