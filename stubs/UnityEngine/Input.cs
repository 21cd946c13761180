// Stands in for the Unity engine: Input (mouse button 0 and keys), fed by the device and latched once per frame.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

	public static class Input {
		static readonly Queue<bool> buttonChanges = new Queue<bool>();
		static readonly HashSet<KeyCode> keysFed = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static bool fedButton, down, up;
		static Vector3 fedPosition, position;
		static string typed = "";

		public static Vector3 mousePosition => position;
		public static string inputString { get; private set; } = "";
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

		// The device's side: what it feeds is seen from the next frame on.
		public static void SetMousePosition(Vector3 screen) => fedPosition = screen;

		/// <summary>Each press or release takes a frame of its own, so a press and release fed between two frames is a click.</summary>
		public static void SetMouseButton(bool isDown) {
			if (isDown != fedButton) buttonChanges.Enqueue(fedButton = isDown);
		}
		public static void PressKey(KeyCode key) => keysFed.Add(key);
		public static void TypeString(string text) => typed += text;

		internal static void BeginFrame() {
			position = fedPosition;
			down = up = false;
			if (buttonChanges.Count > 0) {
				down = buttonChanges.Dequeue();
				up = !down;
			}
			keysDown.Clear();
			keysDown.UnionWith(keysFed);
			keysFed.Clear();
			inputString = typed;
			typed = "";
		}

		internal static void ResetState() {
			buttonChanges.Clear();
			keysFed.Clear();
			keysDown.Clear();
			fedButton = down = up = false;
			fedPosition = position = Vector3.zero;
			inputString = typed = "";
		}
	}
}
