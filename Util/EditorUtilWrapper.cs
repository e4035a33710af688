using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace Util {
	/// <summary>
	/// Keeps the runtime code apart from the editor's API: asset loading by path and the editor GUI
	/// fields that the Loadables draw.
	/// </summary>
	public static class EditorUtilWrapper {
		/// <summary>
		/// True while the game runs; editor tools that load data set it to false, so no
		/// GameObjects are made and EngineConstants gives its defaults.
		/// </summary>
		public static bool IN_GAME_MODE = true;

		const float INDENT_WIDTH = 15.0f;
		const string RESOURCES_DIR = "Assets/Resources/";
		static int savedIndent_;

		public static GUIStyle foldout { get { return EditorStyles.foldout; } }
		public static GUIStyle miniButtonLeft { get { return EditorStyles.miniButtonLeft; } }
		public static GUIStyle miniButtonMid { get { return EditorStyles.miniButtonMid; } }
		public static GUIStyle miniButtonRight { get { return EditorStyles.miniButtonRight; } }
		public static float labelWidth {
			get { return EditorGUIUtility.labelWidth; }
			set { EditorGUIUtility.labelWidth = value; }
		}

		/// <summary>
		/// Loads a text asset that the game cannot run without; throws with its path when missing.
		/// </summary>
		public static TextAsset LoadNecessaryTextAsset(string assetPath) {
			TextAsset asset = LoadAssetAtPath<TextAsset>(assetPath);
			if (asset == null) {
				throw new Exception("Missing necessary text asset: " + assetPath);
			}
			return asset;
		}

		/// <summary>
		/// While the game runs, the editor's API is not there: the asset loads through Resources by
		/// its path under Assets/Resources/, without the extension.
		/// </summary>
		public static T LoadAssetAtPath<T>(string path) where T : UnityEngine.Object {
			if (string.IsNullOrEmpty(path)) {
				return null;
			}
			if (IN_GAME_MODE) {
				return Resources.Load<T>(Path.ChangeExtension(path.Substring(RESOURCES_DIR.Length), null));
			}
			return AssetDatabase.LoadAssetAtPath<T>(path);
		}

		public static string GetAssetPath(UnityEngine.Object asset) {
			return asset == null ? "" : AssetDatabase.GetAssetPath(asset);
		}

		public static void BeginHorizontal() { EditorGUILayout.BeginHorizontal(); }
		public static void EndHorizontal() { EditorGUILayout.EndHorizontal(); }
		public static void IncrementIndent() { EditorGUI.indentLevel++; }
		public static void DecrementIndent() { EditorGUI.indentLevel--; }

		/// <summary>
		/// The field drawn after a prefix label must not be indented a second time.
		/// </summary>
		public static void BeginTempIndent() {
			savedIndent_ = EditorGUI.indentLevel;
			EditorGUI.indentLevel = 0;
		}

		public static void EndTempIndent() { EditorGUI.indentLevel = savedIndent_; }

		/// <summary>
		/// A horizontal group ignores the indent level, so the indent is added as space first.
		/// </summary>
		public static void IndentedPrefixLabel(string label) {
			GUILayout.Space(EditorGUI.indentLevel * INDENT_WIDTH);
			EditorGUILayout.PrefixLabel(label);
		}

		public static void LabelField(GUIContent label, params GUILayoutOption[] options) { EditorGUILayout.LabelField(label, options); }
		public static float FloatField(float value, params GUILayoutOption[] options) { return EditorGUILayout.FloatField(value, options); }
		public static float FloatField(string label, float value) { return EditorGUILayout.FloatField(label, value); }
		public static int IntField(int value) { return EditorGUILayout.IntField(value); }
		public static string TextField(string text) { return EditorGUILayout.TextField(text); }
		public static bool Toggle(bool value) { return EditorGUILayout.Toggle(value); }
		public static Color ColorField(Color value, params GUILayoutOption[] options) { return EditorGUILayout.ColorField(value, options); }
		public static float Slider(float value, float min, float max, params GUILayoutOption[] options) { return EditorGUILayout.Slider(value, min, max, options); }
		public static int Popup(int selected, string[] options) { return EditorGUILayout.Popup(selected, options); }
		public static Enum EnumPopup(Enum selected) { return EditorGUILayout.EnumPopup(selected); }
		public static UnityEngine.Object ObjectField(UnityEngine.Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) { return EditorGUILayout.ObjectField(obj, objType, allowSceneObjects, options); }
		public static bool Foldout(bool open, string label) { return EditorGUILayout.Foldout(open, label); }
		public static bool Foldout(bool open, string label, GUIStyle style) { return EditorGUILayout.Foldout(open, label, style); }
	}
}
