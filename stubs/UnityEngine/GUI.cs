// Stand-in for the Unity engine: immediate-mode GUI and its events. Nothing is drawn; a text field gives back its text.
namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		public static Event current { get; set; } = new Event();
		public EventType type { get; set; } = EventType.Layout;
		public KeyCode keyCode { get; set; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap; normal.textColor = other.normal.textColor; }
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUISkin : Object
	{
	}

	public static class GUI
	{
		static string s_nextName = "", s_focused = "";
		public static int depth { get; set; }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return text; }
		public static void SetNextControlName(string name) { s_nextName = name; }
		public static string GetNameOfFocusedControl() { return s_focused; }
		/// <summary>
		/// Focus only moves to the name most recently passed to SetNextControlName, or clears on a
		/// null or empty name; Unity can focus any named control.
		/// </summary>
		public static void FocusControl(string name) { s_focused = name == s_nextName || string.IsNullOrEmpty(name) ? name ?? "" : s_focused; }
	}
}
