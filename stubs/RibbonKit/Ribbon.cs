// Stands in for RibbonKit (trail ribbon meshes): building the mesh only draws, so it does nothing here.
using System.Collections.Generic;
using UnityEngine;

namespace RibbonKit {
	public struct RibbonNode {
		public float U, LeftV, RightV;
		public RibbonNode(Vector2 position, float leftWidth, float rightWidth) : this() {}
	}

	public static class Ribbon {
		public static void SetLeftNormalsFromTangents(List<RibbonNode> nodes) {}
		public static void SetDistances(List<RibbonNode> nodes) {}
		public static void RenderRibbonMesh(List<RibbonNode> nodes, Mesh mesh) {}
	}
}
