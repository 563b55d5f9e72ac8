// Stand-in for the Unity engine: inspector and editor attributes, OnGUI immediate-mode calls, and UnityEngine.UI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity attributes, OnGUI and UI classes; GUI collects each frame's button and label
    /// texts into drawn at EndFrame and clears presses there, so a press counts for one frame only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    /// <summary>
    /// Range, Tooltip and Space discard their arguments here, while Unity keeps them as min, max,
    /// tooltip and height fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    // AddComponent adds the required components that are missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    // OnGUI: buttons answer true only when the host presses them; what is drawn is recorded for the frame.
    public static class GUI
    {
        internal static readonly HashSet<string> pressed = new HashSet<string>();
        internal static readonly List<string> drawn = new List<string>();
        static readonly List<string> frame = new List<string>();
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();

        internal static void Reset() { pressed.Clear(); drawn.Clear(); frame.Clear(); }
        internal static void BeginFrame() { frame.Clear(); }
        internal static void EndFrame()
        {
            drawn.Clear(); drawn.AddRange(frame);
            pressed.Clear();
        }

        public static bool Button(Rect position, string text)
        {
            frame.Add("button: " + text);
            return pressed.Contains(text);
        }
        public static void Label(Rect position, string text) { frame.Add("label: " + text); }
        public static void Label(Rect position, string text, GUIStyle style) { frame.Add("label: " + text); }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyle() { }
        /// <summary>
        /// Copies only fontSize and alignment, so normal and its textColor stay default; Unity's
        /// copy constructor copies the whole style.
        /// </summary>
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; alignment = other.alignment; }
    }
    public class GUIStyleState { public Color textColor { get; set; } = Color.white; }
    public class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
    }
    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; private set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color { get; set; } = Color.white; }
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
    public class Text : Graphic { public string text { get; set; } = ""; }
}
