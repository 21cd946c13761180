// Stands in for the Unity engine: Mathf and Random (real; Random draws from one System.Random).
using System;

namespace UnityEngine {
	public struct Mathf {
		public const float PI = MathF.PI;
		public const float Deg2Rad = MathF.PI / 180f;
		public const float Rad2Deg = 180f / MathF.PI;

		public static float Abs(float f) => Math.Abs(f);
		public static float Sin(float f) => MathF.Sin(f);
		public static float Cos(float f) => MathF.Cos(f);
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Round(float f) => MathF.Round(f);
		public static int RoundToInt(float f) => (int)MathF.Round(f);
		public static float Min(float a, float b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

		public static float LerpAngle(float a, float b, float t) {
			float delta = ((b - a) % 360 + 360) % 360;
			if (delta > 180) delta -= 360;
			return a + delta * Clamp01(t);
		}
	}

	public static class Random {
		static System.Random rng = new System.Random(0);

		/// <summary>Engine.Reset starts every run on the same sequence, so runs repeat.</summary>
		internal static void ResetState() => rng = new System.Random(0);

		/// <summary>min and max both included.</summary>
		public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();

		/// <summary>max excluded; min when the range is empty.</summary>
		public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
	}
}
