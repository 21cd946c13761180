// Stands in for the Unity engine: GameObject (components, tag, activation, Find by name or path, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeField = true, kept;
		/// <summary>Part of a prefab loaded by Resources: never active, no life cycle.</summary>
		internal readonly bool asset;
		Transform t;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset) {
			this.name = name;
			this.asset = asset;
			t = new Transform();
			Attach(t);
			if (!asset) Engine.objects.Add(this);
		}

		public Transform transform => t;
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => activeField;
		public bool activeInHierarchy => !asset && !destroyed && activeField && (t.parentT == null || t.parentT.gameObject.activeInHierarchy);

		public bool CompareTag(string tag) => this.tag == tag;

		/// <summary>Awake/OnEnable or OnDisable follow for the scripts below that change state.</summary>
		public void SetActive(bool value) {
			if (activeField == value) return;
			activeField = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(r.type) == null) AddComponent(r.type);
			}
			Component c = Add(type);
			if (c is MonoBehaviour mb) Engine.Refresh(mb);
			return c;
		}

		/// <summary>Attaches a new component without its life cycle; a Transform type takes the transform's place.</summary>
		internal Component Add(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (type != t.GetType()) t = t.ReplaceBy((Transform)Activator.CreateInstance(type, true));
				return t;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb && !asset) Engine.behaviours.Add(mb);
			return c;
		}

		void Attach(Component c) {
			c.go = this;
			components.Add(c);
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T found) return found;
			return default;
		}

		internal Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in components) if (c is T found) list.Add(found);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default;
		}

		/// <summary>This object's and its active children's components, depth first.</summary>
		public T[] GetComponentsInChildren<T>() {
			var list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> list) {
			foreach (Component c in g.components) if (c is T found) list.Add(found);
			foreach (Transform child in g.t.children) if (child.gameObject.activeField) Collect(child.gameObject, list);
		}

		/// <summary>An active object by name, or by path ("Root/Child"; a leading '/' means from a root object).</summary>
		public static GameObject Find(string name) {
			string[] path = name.TrimStart('/').Split('/', 2);
			foreach (GameObject g in Engine.objects.ToArray()) {
				if (g.destroyed || g.name != path[0] || (name.StartsWith("/") && g.t.parentT != null)) continue;
				GameObject found = path.Length == 1 ? g : g.t.Find(path[1])?.gameObject;
				if (found != null && found.activeInHierarchy) return found;
			}
			return null;
		}

		/// <summary>Calls the method of that name (any visibility) on every script of this active object.</summary>
		public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);
		internal void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);

		void Send(string methodName, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			if (activeInHierarchy) {
				foreach (Component c in components.ToArray()) {
					if (!(c is MonoBehaviour) || c.destroyed) continue;
					MethodInfo m = (hasValue ? Engine.FindMethod(c.GetType(), methodName, 1) : null) ?? Engine.FindMethod(c.GetType(), methodName, 0);
					if (m == null) continue;
					received = true;
					Engine.Call(m, c, m.GetParameters().Length == 1 ? new[] { value } : null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
