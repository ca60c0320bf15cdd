// Stand-in for the Unity engine: immediate-mode GUI with no drawing; the frame's texts are kept for a host to print.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        // Texts of boxes and labels drawn in the last OnGUI pass, in order.
        public static readonly List<string> lastLabels = new List<string>();

        // Called by the player loop before OnGUI.
        internal static void BeginFrame() { lastLabels.Clear(); }

        public static void Box(Rect position, string text)
        {
            if (!string.IsNullOrEmpty(text)) lastLabels.Add(text);
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.lastLabels.Add(text);
        }
    }

    public class GUIStyle
    {
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }
}
