// Stands in for the Unity engine: renderers, meshes, materials, sprites and canvases (nothing is drawn; each holds its values).
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Sprite : Object { }
	public sealed class Mesh : Object {
		/// <summary>
		/// This stub holds no mesh data, so Clear does nothing, unlike Unity's Clear, which empties
		/// the mesh's vertex data.
		/// </summary>
		public void Clear() { }
	}

	public class Material : Object {
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material[] materials = new Material[0];

		/// <summary>The first material; one is made when there is none.</summary>
		public Material material {
			// Unity's getter hands back a per-renderer copy of the shared material on first use,
			// but this stub returns the stored one itself.
			get { if (materials.Length == 0) materials = new[] { new Material() }; return materials[0]; }
			set { materials = new[] { value }; }
		}
	}

	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class LineRenderer : Renderer {
		readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public sealed class TrailRenderer : Renderer {
		public float startWidth = 1;
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component {
		Mesh m_Mesh;
		public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
	}

	public sealed class Canvas : Behaviour {
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasRenderer : Component {
		float alpha = 1;
		public void SetAlpha(float alpha) => this.alpha = alpha;
	}
}
