// Stand-in for the Unity engine (outside code): the immediate-mode GUI. Nothing is drawn: each
// OnGUI pass records the labels and buttons it shows (GUI.Drawn), and a button whose text (or its
// first line) the host clicked (GUI.Click) returns true once.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class GUIStyle
    {
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }

        /// <summary>
        /// The name is ignored and a fresh default style is returned; Unity looks the name up as a
        /// style of the current skin.
        /// </summary>
        public static implicit operator GUIStyle(string str)
        {
            return new GUIStyle();
        }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle textArea { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        private static readonly List<string> _clicks = new List<string>();

        /// <summary>Stand-in record of what the last OnGUI passes showed, as "[text]" for buttons.</summary>
        public static readonly List<string> Drawn = new List<string>();

        /// <summary>Stand-in API: the next button drawn with this text, or with it as its first line, is clicked.</summary>
        public static void Click(string text)
        {
            _clicks.Add(text);
        }

        internal static bool Pressed(string text)
        {
            Drawn.Add("[" + text + "]");
            return _clicks.Remove(text) || _clicks.Remove(text.Split('\n')[0]);
        }

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color contentColor { get; set; } = Color.white;
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        public static bool Button(Rect position, string text)
        {
            return Pressed(text);
        }

        public static void Label(Rect position, string text)
        {
            Drawn.Add(text);
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        /// <summary>
        /// Returns the position it was given, so the view never scrolls; Unity returns the position
        /// moved by user input.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.Drawn.Add(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Drawn.Add(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Pressed(text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Pressed(text);
        }

        /// <summary>
        /// Gives back the text as passed, so nothing is ever typed into it here; Unity returns the
        /// edited text.
        /// </summary>
        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            GUI.Drawn.Add(text);
            return text;
        }

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return TextArea(text, options);
        }

        /// <summary>
        /// xCount is ignored and every entry is recorded as a button; if more than one entry was
        /// clicked, the last one wins.
        /// </summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++)
                if (GUI.Pressed(texts[i])) selected = i;
            return selected;
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            return SelectionGrid(selected, texts, xCount, options);
        }
    }
}
