// Stand-in for Unity's immediate-mode GUI (IMGUI): the controls answer the current Event as Unity's
// do (a click on a button or toggle, a press or drag on a slider, a click that focuses a text field
// and typed characters), and a Repaint records what is drawn instead of rendering it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, Repaint, Layout }

    /// <summary>
    /// The host sets current before each OnGUI call. Mouse positions are in GUI pixels, y down.
    /// </summary>
    public sealed class Event
    {
        public static Event current { get; set; } = new() { type = EventType.Layout };
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public char character { get; set; }
    }

    public sealed class GUIContent
    {
        public GUIContent(string text) => this.text = text;
        public string text { get; set; }
    }

    public struct GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            alignment = other.alignment;
            fontStyle = other.fontStyle;
            font = other.font;
            richText = other.richText;
            wordWrap = other.wordWrap;
            normal = other.normal;
        }

        public int fontSize { get; set; } = 13;
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
        public bool richText { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal;

        /// <summary>
        /// One line of text at 0.6 of the font size a character.
        /// </summary>
        public Vector2 CalcSize(GUIContent content) => new(content.text.Length * fontSize * 0.6f, fontSize + 6f);
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; } = new();
        public GUIStyle button { get; } = new();
        public GUIStyle textField { get; } = new();
        public GUIStyle toggle { get; } = new();
    }

    public static class GUI
    {
        /// <summary>
        /// What Repaint events drew, in order, with the colour in force; the host clears it.
        /// </summary>
        public static readonly List<(string Kind, Rect Rect, string Text, Color Color)> painted = new();
        private static Rect? _keyboardFocus;
        private static Rect? _dragged;

        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static GUISkin skin { get; } = new();

        public static void DrawTexture(Rect position, Texture2D image) => Paint("texture", position, image.name);
        public static void Label(Rect position, string text, GUIStyle style) => Paint("label", position, text);

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Paint("button", position, text);
            return Clicked(position);
        }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            Paint("toggle", position, (value ? "[x] " : "[ ] ") + text);
            return Clicked(position) ? !value : value;
        }

        /// <summary>
        /// A press on the slider moves it to that point and holds it, so a drag keeps moving it
        /// until the mouse is released.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            var current = Event.current;
            if (current.type == EventType.MouseDown && position.Contains(current.mousePosition)) _dragged = position;
            if (_dragged == position && current.type is EventType.MouseDown or EventType.MouseDrag)
                value = leftValue + (rightValue - leftValue) *
                    Mathf.Clamp((current.mousePosition.x - position.x) / position.width, 0f, 1f);
            if (current.type == EventType.MouseUp) _dragged = null;
            Paint("slider", position, value.ToString("0.##"));
            return value;
        }

        /// <summary>
        /// A click inside takes the keyboard focus and one outside drops it; typed characters are
        /// appended up to maxLength.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            var current = Event.current;
            if (current.type == EventType.MouseDown)
                _keyboardFocus = position.Contains(current.mousePosition) ? position : null;
            else if (current.type == EventType.KeyDown && _keyboardFocus == position &&
                     current.character != '\0' && text.Length < maxLength)
                text += current.character;
            Paint("field", position, text);
            return text;
        }

        private static bool Clicked(Rect position)
            => Event.current.type == EventType.MouseUp && position.Contains(Event.current.mousePosition);

        private static void Paint(string kind, Rect position, string text)
        {
            if (Event.current.type == EventType.Repaint) painted.Add((kind, position, text, color));
        }
    }
}
