// Stands in for the Unity engine: Transform (parent and children, local and world position, rotation and scale) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public int childCount => children.Count;
		/// <summary>Children in sibling order; the enumeration works on a copy, so the loop may move or destroy them.</summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal Transform Root => parentT == null ? this : parentT.Root;
		internal Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

		public Vector3 position {
			get => parentT == null ? localPosition : parentT.Point(localPosition);
			set => localPosition = parentT == null ? value : parentT.InversePoint(value);
		}

		public Quaternion rotation {
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		Vector3 Point(Vector3 p) {
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentT == null ? v : parentT.Point(v);
		}

		Vector3 InversePoint(Vector3 p) {
			Vector3 v = Quaternion.Inverse(localRotation) * ((parentT == null ? p : parentT.InversePoint(p)) - localPosition);
			return Divide(v, localScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation) => position = position + rotation * translation;

		public void SetParent(Transform parent) => SetParent(parent, true);

		/// <summary>worldPositionStays keeps the world position, rotation and scale; else the local ones are kept.</summary>
		public void SetParent(Transform parent, bool worldPositionStays) {
			if (parent == null) parent = null;
			for (Transform a = parent; a != null; a = a.parentT) if (a == this) return;
			bool wasActive = gameObject.activeInHierarchy, wasKept = Root.gameObject.kept;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			SetParentRaw(parent);
			if (parent == null) gameObject.kept = wasKept;
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
			}
			if (gameObject.activeInHierarchy != wasActive) Engine.Refresh(gameObject);
		}

		internal void SetParentRaw(Transform parent) {
			parentT?.children.Remove(this);
			parentT = parent;
			parent?.children.Add(this);
		}

		/// <summary>A direct child by name, or a descendant by path ("Panel/Icon"), active or not.</summary>
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void SetAsFirstSibling() {
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(0, this);
		}

		public void SetAsLastSibling() {
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Add(this);
		}

		/// <summary>Puts n (a RectTransform) in this transform's place, with its values, parent and children.</summary>
		internal Transform ReplaceBy(Transform n) {
			n.go = go;
			go.components[go.components.IndexOf(this)] = n;
			n.localPosition = localPosition;
			n.localRotation = localRotation;
			n.localScale = localScale;
			n.parentT = parentT;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = n;
			foreach (Transform c in children) c.parentT = n;
			n.children.AddRange(children);
			destroyed = true;
			return n;
		}
	}

	/// <summary>Holds its values; rect is sizeDelta round the pivot at the centre, anchoredPosition is the local x and y.</summary>
	public sealed class RectTransform : Transform {
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
}
