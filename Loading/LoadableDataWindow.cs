using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using Util;

namespace Loading {
	/// <summary>
	/// Editor window over every data object: reads each one's JSON file for editing, draws its
	/// loadables and writes them back to the same files on Save.
	/// </summary>
	public class LoadableDataWindow : EditorWindow {
		List<Type> types_;
		List<LoadableData> datas_;

		[MenuItem("Window/Loadable Data")]
		static void Open() {
			GetWindow<LoadableDataWindow>();
		}

		void OnGUI() {
			bool inGameMode = EditorUtilWrapper.IN_GAME_MODE;
			EditorUtilWrapper.IN_GAME_MODE = false;
			try {
				if (datas_ == null) {
					load();
				}
				foreach (LoadableData data in datas_) {
					data.OnGUI();
				}
				if (GUILayout.Button(new GUIContent("Save"))) {
					save();
				}
			}
			finally {
				EditorUtilWrapper.IN_GAME_MODE = inGameMode;
			}
		}

		void load() {
			types_ = ReflectionUtil.GetDirectSubclasses(typeof(LoadableDataObject));
			datas_ = new List<LoadableData>();
			foreach (Type type in types_) {
				TextAsset textAsset = EditorUtilWrapper.LoadNecessaryTextAsset(type.GetDefaultJsonPath());
				LoadableData data = LoadableData.FromJson(Json.Parse(textAsset.text), true);
				data.initOrUpdateLoadables(type);
				datas_.Add(data);
			}
		}

		/// <summary>
		/// Asset paths are relative to the project folder, which is the editor's working directory.
		/// </summary>
		void save() {
			for (int i = 0; i < types_.Count; ++i) {
				File.WriteAllText(types_[i].GetDefaultJsonPath(), datas_[i].toJson().ToString());
			}
		}
	}
}
