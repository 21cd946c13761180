// Stands in for the phone: runs frames and reads one command a line (wait, screen, click, drag, tap, key, type, quit),
// feeding Input, the UI's buttons and IMGUI, and printing what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
	public static class Device {
		static readonly string[] worldTags = { "Player", "Enemy", "Loot", "PowerUp", "Bullet" };
		static HashSet<Text> labels;

		/// <summary>Runs the commands until "quit", the end of input or the game quits.</summary>
		public static void RunCommands(TextReader input, TextWriter output) {
			for (string line; !Engine.QuitRequested && (line = input.ReadLine()) != null && line.Trim() != "quit";) {
				output.Write(Execute(line));
				output.Flush();
			}
			// The app quits: as in Unity, every object gets OnApplicationQuit.
			foreach (GameObject g in Object.FindObjectsOfType(typeof(GameObject))) g.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>One command; returns what it prints (the screen, or an error line).</summary>
		public static string Execute(string commandLine) {
			string[] words = commandLine.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			string arg = words.Length > 1 ? words[1].Trim() : "";
			float[] n = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
			switch (words[0]) {
				case "wait": Engine.Run(n.Length == 1 ? n[0] : 1); return "";
				case "screen": return Show();
				case "click": return Click(arg);
				case "tap" when n.Length == 2: return Drag(n);
				case "drag" when n.Length >= 4 && n.Length % 2 == 0: return Drag(n);
				case "key" when Enum.TryParse(arg, true, out KeyCode key):
					Input.PressKey(key);
					Frames(2);
					return "";
				case "type":
					InputField field = Live<InputField>().LastOrDefault();
					if (field != null) field.text += arg;
					Input.TypeString(arg);
					Frames(2);
					return "";
			}
			return "? " + commandLine + " (wait S | screen | click NAME | drag X1 Y1 X2 Y2 ... | tap X Y | key NAME | type TEXT | quit)\n";
		}

		static void Frames(int count) {
			for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
		}

		static IEnumerable<GameObject> Roots() => Engine.objects.ToArray().Where(g => g.activeInHierarchy && g.transform.parentT == null);

		static IEnumerable<GameObject> Below(GameObject g) {
			yield return g;
			foreach (Transform t in g.transform.children.ToArray()) {
				if (t.gameObject.activeInHierarchy) foreach (GameObject d in Below(t.gameObject)) yield return d;
			}
		}

		static IEnumerable<T> Live<T>() where T : Component => Roots().SelectMany(Below).SelectMany(g => g.GetComponents<T>());

		static string Flat(string text) => text.Trim().Replace("\r", "").Replace("\n", " | ");

		/// <summary>The texts below a button, else a text beside it named after it (playButton: playButtonText), as blank
		/// placeholders for a button and its text field come out.</summary>
		static IEnumerable<Text> LabelTexts(GameObject g) {
			var below = Below(g).SelectMany(d => d.GetComponents<Text>()).ToList();
			if (below.Count > 0 || g.transform.parentT == null) return below;
			string stem = g.name.EndsWith("Button") ? g.name.Substring(0, g.name.Length - 6) : g.name;
			return g.transform.parentT.children.Select(t => t.gameObject)
				.Where(s => s != g && s.activeInHierarchy && s.name.StartsWith(stem) && s.name.EndsWith("Text")).SelectMany(s => s.GetComponents<Text>());
		}

		static string Label(GameObject g) => string.Join(" / ", LabelTexts(g).Select(t => Flat(t.text)).Where(s => s != ""));

		static bool Clickable(GameObject g) =>
			g.GetComponents<Selectable>().Any(s => s.interactable && s.enabled && (s is Button || s is Toggle)) || g.GetComponent<IPointerDownHandler>() != null;

		/// <summary>The topmost (last drawn) clickable object with that name or label, else the nearest one around a text
		/// that reads so (a card's full-area button), else an OnGUI button.</summary>
		static string Click(string name) {
			GameObject target = Roots().SelectMany(Below).LastOrDefault(g => Clickable(g) && (g.name == name || Label(g) == name));
			Text text = target == null ? Live<Text>().LastOrDefault(t => Flat(t.text) == name) : null;
			for (Transform t = text?.transform; t != null && target == null; t = t.parentT) target = Below(t.gameObject).FirstOrDefault(Clickable);
			if (target != null) {
				foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData());
				foreach (Toggle t in target.GetComponents<Toggle>()) t.isOn = !t.isOn;
				foreach (Button b in target.GetComponents<Button>()) if (b.interactable) b.onClick.Invoke();
			} else if (GUI.Buttons.Contains(name)) {
				GUI.Click(name);
			} else {
				return "no button " + name + "\n";
			}
			Frames(2);
			return "";
		}

		/// <summary>Press at the first world point, move through the others (0.1 s each), release.</summary>
		static string Drag(float[] n) {
			Camera cam = Camera.main;
			if (cam == null) return "no camera\n";
			Vector3 Point(int i) => cam.WorldToScreenPoint(new Vector3(n[i], n[i + 1], 0));
			Input.SetMousePosition(Point(0));
			Input.SetMouseButton(true);
			Frames(1);
			for (int i = 2; i < n.Length; i += 2) {
				for (int f = 1; f <= 6; f++) {
					Input.SetMousePosition(Vector3.Lerp(Point(i - 2), Point(i), f / 6f));
					Frames(1);
				}
			}
			Input.SetMouseButton(false);
			Frames(2);
			return "";
		}

		/// <summary>Each screen and popup with its texts, buttons [name] "label", toggles and input fields; then OnGUI's
		/// labels and buttons; then the world's tagged objects with their positions.</summary>
		static string Show() {
			var sb = new StringBuilder("--- screen at " + Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + " s\n");
			labels = new HashSet<Text>(Roots().SelectMany(Below).Where(Clickable).SelectMany(LabelTexts));
			foreach (GameObject root in Roots()) Screens(root, sb);
			foreach (string s in GUI.Labels) sb.Append("gui \"" + Flat(s) + "\"\n");
			foreach (string s in GUI.Buttons) sb.Append("gui [" + s + "]\n");
			foreach (GameObject g in Roots().SelectMany(Below).Where(g => worldTags.Contains(g.tag))) {
				Vector3 p = g.transform.position;
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1} ({2:0.00}, {3:0.00})\n", g.tag, g.name, p.x, p.y));
			}
			return sb.ToString();
		}

		/// <summary>A canvas and the plain objects below it hold screens; anything else with texts or buttons is one.</summary>
		static void Screens(GameObject g, StringBuilder sb) {
			bool container = g.GetComponentsInChildren<Canvas>().Length > 0 && g.GetComponent<Graphic>() == null
				|| g.transform.parentT?.gameObject.GetComponent<Canvas>() != null && g.components.Count == 1;
			if (container) {
				foreach (Transform t in g.transform.children.ToArray()) if (t.gameObject.activeInHierarchy) Screens(t.gameObject, sb);
				return;
			}
			var items = new StringBuilder();
			Items(g, items);
			if (items.Length > 0) sb.Append("[" + g.name + "]\n").Append(items);
		}

		static void Items(GameObject g, StringBuilder sb) {
			Selectable s = g.GetComponent<Selectable>();
			if (Clickable(g)) {
				Toggle toggle = g.GetComponent<Toggle>();
				sb.Append("  " + (toggle != null ? (toggle.isOn ? "(x) " : "( ) ") : "") + "[" + g.name + "] \"" + Label(g) + "\"\n");
			} else if (s is InputField field) {
				sb.Append("  {" + g.name + ": \"" + field.text + "\"}\n");
			} else if (s != null) {
				sb.Append("  (disabled " + g.name + ") \"" + Label(g) + "\"\n");
			} else {
				foreach (Text t in g.GetComponents<Text>()) if (t.text != "" && !labels.Contains(t)) sb.Append("  \"" + Flat(t.text) + "\"\n");
				foreach (Transform t in g.transform.children.ToArray()) if (t.gameObject.activeInHierarchy) Items(t.gameObject, sb);
			}
		}
	}
}
