// Stands in for the Unity engine: Screen (a fixed portrait phone screen) and Camera (orthographic, unrotated).
namespace UnityEngine {
	public static class Screen {
		public static int width => 720;
		public static int height => 1280;
	}

	public sealed class Camera : Behaviour {
		public float orthographicSize = 5;
		public float aspect => (float)Screen.width / Screen.height;

		/// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		/// <summary>z of the result is the camera's z plus the screen point's z (its distance from the camera).</summary>
		public Vector3 ScreenToWorldPoint(Vector3 screen) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (screen.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
				c.y + (screen.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + screen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world) {
			Vector3 c = transform.position;
			return new Vector3(((world.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
				((world.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, world.z - c.z);
		}
	}
}
