// Stand-in for Unity's editor API (UnityEditor), the members the project calls. Nothing is drawn;
// a field returns the value it was given, or what the user (UnityEngine.StandIn.User) typed into
// the field under its label: the last label drawn before it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace UnityEditor {
	public static class EditorGUI {
		public static int indentLevel;
	}

	public static class EditorGUIUtility {
		public static float labelWidth = 150f;
	}

	public static class EditorStyles {
		public static GUIStyle foldout = new GUIStyle();
		public static GUIStyle miniButtonLeft = new GUIStyle();
		public static GUIStyle miniButtonMid = new GUIStyle();
		public static GUIStyle miniButtonRight = new GUIStyle();
	}

	public static class EditorGUILayout {
		static string label_;

		static T Draw<T>(T value) {
			object typed;
			return User.TakeTyped(label_, out typed) ? (T)typed : value;
		}

		static T Draw<T>(string label, T value) {
			label_ = label;
			return Draw(value);
		}

		public static void BeginHorizontal() {}
		public static void EndHorizontal() {}
		public static void PrefixLabel(string label) { label_ = label; }
		public static void LabelField(GUIContent label, params GUILayoutOption[] options) { label_ = label.text; }
		public static float FloatField(float value, params GUILayoutOption[] options) { return Draw(value); }
		public static float FloatField(string label, float value) { return Draw(label, value); }
		public static int IntField(int value) { return Draw(value); }
		public static string TextField(string text) { return Draw(text); }
		public static bool Toggle(bool value) { return Draw(value); }
		public static Color ColorField(Color value, params GUILayoutOption[] options) { return Draw(value); }
		public static float Slider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return Draw(value); }
		public static int Popup(int selectedIndex, string[] displayedOptions) { return Draw(selectedIndex); }
		public static Enum EnumPopup(Enum selected) { return Draw(selected); }
		public static UnityEngine.Object ObjectField(UnityEngine.Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) { return Draw(obj); }
		public static bool Foldout(bool foldout, string content) { return Draw(content, foldout); }
		public static bool Foldout(bool foldout, string content, GUIStyle style) { return Draw(content, foldout); }
	}
}

namespace UnityEditor {
	/// <summary>
	/// Assets under Assets/Resources/ load through Resources.Load; each loaded asset keeps its path.
	/// </summary>
	public static class AssetDatabase {
		const string RESOURCES_DIR = "Assets/Resources/";
		static readonly System.Collections.Generic.Dictionary<UnityEngine.Object, string> Paths =
			new System.Collections.Generic.Dictionary<UnityEngine.Object, string>();

		public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object {
			if (assetPath == null || !assetPath.StartsWith(RESOURCES_DIR)) {
				return null;
			}
			T asset = Resources.Load<T>(System.IO.Path.ChangeExtension(assetPath.Substring(RESOURCES_DIR.Length), null));
			if (asset != null) {
				Paths[asset] = assetPath;
			}
			return asset;
		}

		public static string GetAssetPath(UnityEngine.Object asset) {
			string path;
			return asset != null && Paths.TryGetValue(asset, out path) ? path : "";
		}
	}
}

namespace UnityEditor {
	/// <summary>
	/// A window of the editor. GetWindow gives the open window of a type, opening one if there is
	/// none; SendEvent hands the window one GUI event, which it draws in its OnGUI.
	/// </summary>
	public class EditorWindow : UnityEngine.Object {
		static readonly Dictionary<Type, EditorWindow> Open = new Dictionary<Type, EditorWindow>();

		public static T GetWindow<T>() where T : EditorWindow {
			EditorWindow window;
			if (!Open.TryGetValue(typeof(T), out window)) {
				window = Activator.CreateInstance<T>();
				Open[typeof(T)] = window;
			}
			return (T)window;
		}

		public bool SendEvent(Event e) {
			Event.current = e;
			try {
				GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
			}
			catch (TargetInvocationException ex) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
			finally {
				Event.current = null;
			}
			return true;
		}
	}

	/// <summary>Puts a static method in the editor's menus under the given path.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MenuItemAttribute : Attribute {
		public MenuItemAttribute(string itemName) {}
	}
}
