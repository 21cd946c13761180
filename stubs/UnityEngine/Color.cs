// Stands in for the Unity engine: Color and Gradient (real; a gradient's colours are evenly spaced over 0..1).
using System.Collections.Generic;

namespace UnityEngine {
	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color black => new Color(0, 0, 0, 1);
		public static Color white => new Color(1, 1, 1, 1);

		public static Color Lerp(Color x, Color y, float t) {
			t = Mathf.Clamp01(t);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}

		public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		public static bool operator !=(Color x, Color y) => !(x == y);
	}

	[System.Serializable]
	public class Gradient {
		/// <summary>The prefab's colour keys, spread evenly from time 0 to time 1 (none: white).</summary>
		public List<Color> colors = new List<Color>();

		public Color Evaluate(float time) {
			if (colors.Count < 2) return colors.Count == 1 ? colors[0] : Color.white;
			float at = Mathf.Clamp01(time) * (colors.Count - 1);
			int i = Mathf.Min((int)at, colors.Count - 2);
			return Color.Lerp(colors[i], colors[i + 1], at - i);
		}
	}
}
