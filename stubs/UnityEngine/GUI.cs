// Stand-in for UnityEngine's immediate-mode GUI; nothing is drawn and buttons are never pressed (Unity is not available here).
namespace UnityEngine
{
    public static class GUI
    {
        public static bool changed { get; set; }

        public static GUISkin skin { get; } = new GUISkin();
    }

    public static class GUILayout
    {
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => false;

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => false;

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

        internal string text { get; }
    }

    public enum FontStyle
    {
        Bold,
    }
}
