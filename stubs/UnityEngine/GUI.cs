// Stands in for the Unity engine: IMGUI. What OnGUI draws is recorded frame by frame; the device reads the last
// frame's labels and buttons and clicks a button by its label.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUIContent {
		public static GUIContent none = new GUIContent();
	}

	public sealed class GUIStyle {
		public int fontSize { get; set; }
	}

	public sealed class GUISkin : Object {
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle textArea { get; set; } = new GUIStyle();
	}

	public class GUI {
		static List<string> labels = new List<string>(), buttons = new List<string>();
		static string clickNext, clickNow;

		public static Color color { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin();
		public static int depth { get; set; }

		/// <summary>The texts of the labels, boxes and text areas OnGUI drew in the last frame.</summary>
		public static IReadOnlyList<string> Labels { get; private set; } = new List<string>();
		/// <summary>The labels of the buttons OnGUI drew in the last frame.</summary>
		public static IReadOnlyList<string> Buttons { get; private set; } = new List<string>();

		/// <summary>The device's click: GUI.Button with this label returns true once in the next frame's OnGUI.</summary>
		public static void Click(string label) => clickNext = label;

		public static bool Button(Rect position, string text) {
			buttons.Add(text);
			if (text != clickNow) return false;
			clickNow = null;
			return true;
		}

		public static void Label(Rect position, string text) => labels.Add(text);
		public static void Box(Rect position, string text) => labels.Add(text);
		public static void Box(Rect position, GUIContent content) { }
		public static string TextArea(Rect position, string text) { labels.Add(text); return text; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) => scrollPosition;
		public static void EndScrollView() { }

		internal static void BeginFrame() {
			labels = new List<string>();
			buttons = new List<string>();
			clickNow = clickNext;
			clickNext = null;
		}

		internal static void EndFrame() {
			Labels = labels;
			Buttons = buttons;
			clickNow = null;
		}

		internal static void ResetState() {
			BeginFrame();
			EndFrame();
			color = Color.white;
			skin = new GUISkin();
			depth = 0;
		}
	}
}
