// Stands in for the Unity engine: Object (Unity's "destroyed == null" rule, Destroy at the end of the frame, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value ?? ""; }

		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object x, Object y) => Dead(x) || Dead(y) ? Dead(x) && Dead(y) : ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => !Dead(exists);
		public override string ToString() => name + " (" + GetType().Name + ")";

		/// <summary>The object goes at the end of the frame (or of the first frame at least t seconds of scaled time later).</summary>
		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t) {
			if (!ReferenceEquals(obj, null)) Engine.doomed.Add((obj, t > 0 ? Time.now + t : double.NegativeInfinity));
		}

		/// <summary>Keeps the object's root through Application.LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.Root.gameObject.kept = true;
		}

		/// <summary>Active scene objects (not prefab assets) of the type, in creation order.</summary>
		static IEnumerable<Object> Live(Type type) {
			foreach (GameObject g in Engine.objects.ToArray()) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.components) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (Object o in Live(typeof(T))) return (T)o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type) => new List<Object>(Live(type)).ToArray();

		/// <summary>Clones a GameObject's whole hierarchy (or a component's object, returning the clone's component): serialized
		/// fields are copied, references into the cloned hierarchy point at the clones, other fields start fresh.</summary>
		public static T Instantiate<T>(T original) where T : Object {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return (T)original.MemberwiseClone();
			var map = new Dictionary<Object, Object>();
			GameObject root = Clone(source, null, map);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			foreach (var pair in map) if (pair.Key is Component from) Serial.CopyFields(from, pair.Value, map);
			Engine.Refresh(root);
			return (T)map[original];
		}

		static GameObject Clone(GameObject from, Transform parent, Dictionary<Object, Object> map) {
			var to = new GameObject(from.name) { tag = from.tag, activeField = from.activeField };
			map[from] = to;
			foreach (Component c in from.components) {
				Component copy = to.Add(c.GetType());
				map[c] = copy;
				if (c is Behaviour b) ((Behaviour)copy).enabledField = b.enabledField;
			}
			Transform t = to.transform;
			t.SetParentRaw(parent);
			t.localPosition = from.transform.localPosition;
			t.localRotation = from.transform.localRotation;
			t.localScale = from.transform.localScale;
			foreach (Transform child in from.transform.children) Clone(child.gameObject, t, map);
			return to;
		}
	}

	/// <summary>Unity's serialization rules, shared by Instantiate and the prefab loader.</summary>
	internal static class Serial {
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		internal static bool IsDictionary(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>);

		/// <summary>A user [Serializable] class or struct (not a System type, not a delegate).</summary>
		internal static bool IsUserSerializable(Type t) =>
			(t.IsSerializable || (t.IsValueType && !t.IsGenericType)) && !t.IsPrimitive && !t.IsEnum && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
			&& !(t.Namespace ?? "").StartsWith("System") && t.Assembly != typeof(object).Assembly;

		internal static bool IsSerializable(Type t) =>
			t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsArray ? IsSerializable(t.GetElementType()) : IsList(t) ? IsSerializable(t.GetGenericArguments()[0]) : IsUserSerializable(t));

		/// <summary>Public or [SerializeField] fields of a serializable type, from the most derived class up to (not incl.) the
		/// engine's base classes. In the engine's own types a public auto-property counts as a field, and so do dictionaries.</summary>
		internal static List<FieldInfo> Fields(Type type) {
			if (cache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(All)) {
					if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField)) || (engine && f.Name.StartsWith("<")
						&& t.GetProperty(f.Name.Substring(1, f.Name.IndexOf('>') - 1), All)?.SetMethod?.IsPublic == true);
					if (shown && (IsSerializable(f.FieldType) || (engine && IsDictionary(f.FieldType)))) list.Add(f);
				}
			}
			cache[type] = list;
			return list;
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
		}

		/// <summary>A deep copy as Unity's serializer makes it; engine objects are remapped to their clones.</summary>
		static object Copy(object v, Dictionary<Object, Object> map) {
			switch (v) {
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object clone) ? clone : o;
				case Array a:
					Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
					return arr;
				case IList l when IsList(v.GetType()):
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) list.Add(Copy(e, map));
					return list;
			}
			Type t = v.GetType();
			if (!t.IsClass || !IsUserSerializable(t) || t.GetConstructor(Type.EmptyTypes) == null) return v;
			object copy = Activator.CreateInstance(t);
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
