// Stand-in for UnityEngine's immediate-mode GUI; nothing is drawn, and a button is pressed only
// when the host says so (Unity is not available here).
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    // What a user does in the GUI, given by the host before a draw and used up by it: a press of
    // the button with a text, a value typed into the field drawn under a label. Either sets
    // GUI.changed, as the user's action would.
    public static class User
    {
        static string pressed_;
        static readonly Dictionary<string, object> typed_ = new Dictionary<string, object>();

        public static void Press(string buttonText) => pressed_ = buttonText;

        public static void Type(string label, object value) => typed_[label] = value;

        internal static bool TakePress(string buttonText)
        {
            if (pressed_ != buttonText) return false;
            pressed_ = null;
            GUI.changed = true;
            return true;
        }

        internal static bool TakeTyped(string label, out object value)
        {
            if (label == null || !typed_.TryGetValue(label, out value)) { value = null; return false; }
            typed_.Remove(label);
            GUI.changed = true;
            return true;
        }
    }
}

namespace UnityEngine
{
    public static class GUI
    {
        public static bool changed { get; set; }

        public static GUISkin skin { get; } = new GUISkin();
    }

    public static class GUILayout
    {
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => StandIn.User.TakePress(content.text);

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => StandIn.User.TakePress(content.text);

        public static void Space(float pixels) { }

        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();

        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public sealed class GUISkin
    {
        internal GUISkin() { }

        public GUIStyle label { get; } = new GUIStyle();
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }

        // Copies other's settings; a null style gives the defaults.
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            alignment = other.alignment;
            contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
        }

        public TextAnchor alignment { get; set; }
        public Vector2 contentOffset { get; set; }
        public float fixedWidth { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }

        // A rough size: 7 pixels per character, one 16-pixel line.
        public Vector2 CalcSize(GUIContent content)
        {
            int length = content?.text?.Length ?? 0;
            return new Vector2(length * 7f, 16f);
        }
    }

    public sealed class GUIContent
    {
        public GUIContent(string text) : this(text, null) { }

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public enum FontStyle
    {
        Bold,
    }
}
