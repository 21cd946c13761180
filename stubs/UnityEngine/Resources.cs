// Stands in for the Unity engine: Resources (text files, prefab files read as YAML, blank placeholders for art) and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

namespace UnityEngine {
	public sealed class TextAsset : Object {
		public TextAsset() : this("") { }
		public TextAsset(string text) => this.text = text;
		public string text { get; }
	}

	/// <summary>Reads Engine.ResourcesPath. A GameObject (or a component of its root) comes from "path.prefab" or is null; a
	/// TextAsset from "path.bytes", ".txt" or ".json" or is null; any other asset is a blank one named after the file.</summary>
	public static class Resources {
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));

		internal static void Forget() {
			prefabs.Clear();
			assets.Clear();
		}

		internal static Object Load(string path, Type type) {
			bool component = typeof(Component).IsAssignableFrom(type);
			if (type == typeof(GameObject) || component || type == typeof(Object)) {
				GameObject prefab = LoadPrefab(path);
				if (prefab != null) return component ? prefab.GetComponent(type) : prefab;
				if (type != typeof(Object)) return null;
			}
			if (assets.TryGetValue((path, type), out Object asset)) return asset;
			string file = Path.Combine(Engine.ResourcesPath, path);
			if (type == typeof(TextAsset) || type == typeof(Object)) {
				// Only these three extensions are tried, in this order, whereas Unity also loads
				// other text files, such as .xml or .csv, as TextAssets.
				foreach (string ext in new[] { ".bytes", ".txt", ".json" }) {
					if (asset == null && File.Exists(file + ext)) asset = new TextAsset(File.ReadAllText(file + ext));
				}
			} else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) {
				asset = (Object)Activator.CreateInstance(type);
			}
			if (asset == null) return null;
			asset.name = Path.GetFileName(path);
			return assets[(path, type)] = asset;
		}

		/// <summary>The prefab as an inactive template (an asset: no life cycle), kept for later loads.</summary>
		static GameObject LoadPrefab(string path) {
			if (prefabs.TryGetValue(path, out GameObject go)) return go;
			string file = Path.Combine(Engine.ResourcesPath, path + ".prefab");
			if (!File.Exists(file)) return null;
			var yaml = new YamlStream();
			try {
				yaml.Load(new StringReader(File.ReadAllText(file)));
			} catch (YamlException e) {
				Debug.LogError("Prefab " + path + ": " + e.Message);
				return null;
			}
			var loader = new PrefabLoader(path);
			var node = yaml.Documents.Count > 0 ? yaml.Documents[0].RootNode as YamlMappingNode : null;
			go = prefabs[path] = loader.Build(node ?? new YamlMappingNode(), null, Path.GetFileName(path));
			loader.Fill();
			return go;
		}
	}

	/// <summary>Builds a prefab file (DESIGN.md "Prefab files"): name, tag, active, components (type name -> field values), children.</summary>
	internal sealed class PrefabLoader {
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<string, Type> types;
		readonly string path;
		readonly List<(Component c, YamlMappingNode values)> pending = new List<(Component, YamlMappingNode)>();
		readonly HashSet<(Component, string)> given = new HashSet<(Component, string)>();
		GameObject root;

		internal PrefabLoader(string path) => this.path = path;

		static string Scalar(YamlMappingNode node, string key) =>
			node.Children.TryGetValue(new YamlScalarNode(key), out YamlNode v) ? (v as YamlScalarNode)?.Value : null;

		internal GameObject Build(YamlMappingNode node, Transform parent, string defaultName) {
			var go = new GameObject(Scalar(node, "name") ?? defaultName, true);
			root ??= go;
			go.transform.SetParentRaw(parent);
			go.tag = Scalar(node, "tag") ?? go.tag;
			go.activeField = Scalar(node, "active") != "false";
			node.Children.TryGetValue(new YamlScalarNode("components"), out YamlNode components);
			foreach (var pair in (components as YamlMappingNode ?? new YamlMappingNode()).Children) {
				string typeName = ((YamlScalarNode)pair.Key).Value;
				Type type = ComponentType(typeName);
				if (type == null) { Debug.LogError("Prefab " + path + ": no component type " + typeName); continue; }
				Component c = go.GetComponent(type);
				if (c == null || c.GetType() != type) c = go.AddComponent(type);
				if (pair.Value is YamlMappingNode values) pending.Add((c, values));
			}
			node.Children.TryGetValue(new YamlScalarNode("children"), out YamlNode children);
			foreach (YamlNode child in (children as YamlSequenceNode)?.Children ?? new List<YamlNode>()) {
				if (child is YamlMappingNode m) Build(m, go.transform, "GameObject");
			}
			return go;
		}

		/// <summary>Sets the values the file gives, then blanks for the serialized fields it leaves out.</summary>
		internal void Fill() {
			foreach (var (c, values) in pending) {
				foreach (var pair in values.Children) {
					string field = ((YamlScalarNode)pair.Key).Value;
					given.Add((c, field));
					try {
						Set(c, field, pair.Value, c.gameObject);
					} catch (Exception e) {
						Debug.LogError("Prefab " + path + ": " + c.GetType().Name + "." + field + ": " + e.Message);
					}
				}
			}
			var all = new List<Component>();
			Engine.Collect(root, all);
			foreach (Component c in all) Blanks(c, c.gameObject, 0);
		}

		/// <summary>Sets a field (any visibility) or a settable property.</summary>
		void Set(object target, string name, YamlNode node, GameObject self) {
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, Members);
				if (f != null) { f.SetValue(target, Convert(node, f.FieldType, self)); return; }
				PropertyInfo p = t.GetProperty(name, Members);
				if (p?.SetMethod != null) { p.SetValue(target, Convert(node, p.PropertyType, self)); return; }
			}
			throw new MissingMemberException("no such field");
		}

		object Convert(YamlNode node, Type type, GameObject self) {
			if (node is YamlScalarNode s) {
				string v = s.Value;
				if (s.Style == ScalarStyle.Plain && (v == "~" || v == "null" || v == "")) return type.IsValueType ? Activator.CreateInstance(type) : null;
				if (type == typeof(string)) return v;
				if (type.IsEnum) return Enum.Parse(type, v, true);
				if (typeof(Object).IsAssignableFrom(type)) return Reference(v, type, self);
				return System.Convert.ChangeType(v, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
			}
			if (node is YamlSequenceNode seq) {
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (YamlNode n in seq) list.Add(Convert(n, element, self));
				if (!type.IsArray) return list;
				Array array = Array.CreateInstance(element, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			var map = (YamlMappingNode)node;
			if (Serial.IsDictionary(type)) {
				Type[] kv = type.GetGenericArguments();
				var d = (IDictionary)Activator.CreateInstance(type);
				foreach (var pair in map.Children) d[Convert(pair.Key, kv[0], self)] = Convert(pair.Value, kv[1], self);
				return d;
			}
			object o = Activator.CreateInstance(type);
			foreach (var pair in map.Children) Set(o, ((YamlScalarNode)pair.Key).Value, pair.Value, self);
			if (Serial.IsUserSerializable(type)) Blanks(o, self, 1);
			return o;
		}

		/// <summary>A child of this prefab by path (from the component's object, then from the root), else a Resources path.</summary>
		Object Reference(string path, Type type, GameObject self) {
			Transform t = self.transform.Find(path) ?? root.transform.Find(path);
			if (t == null) return Resources.Load(path, type) ?? throw new Exception("no child or prefab " + path);
			if (type == typeof(GameObject)) return t.gameObject;
			return t.gameObject.GetComponent(type) ?? throw new Exception("child " + path + " has no " + type.Name);
		}

		/// <summary>What Unity's deserializer leaves in a serialized field the file does not give: an engine-object field gets a
		/// placeholder (a child named after the field holding a component of its type, or a blank asset), arrays and lists are
		/// empty, strings empty, serializable classes new.</summary>
		void Blanks(object target, GameObject go, int depth) {
			foreach (FieldInfo f in Serial.Fields(target.GetType())) {
				if (f.GetValue(target) != null || (target is Component c && given.Contains((c, f.Name)))) continue;
				f.SetValue(target, Blank(f.FieldType, f.Name, go, depth));
			}
		}

		object Blank(Type type, string name, GameObject go, int depth) {
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			if (!typeof(Object).IsAssignableFrom(type)) {
				object o = Activator.CreateInstance(type);
				// Nesting stops at depth 3 here, where Unity's serializer goes down to a depth
				// limit of 10.
				if (Serial.IsUserSerializable(type) && depth < 3) Blanks(o, go, depth + 1);
				return o;
			}
			// Unity leaves an object-reference field the data does not give as null, but this stub
			// fills it with a blank asset or a new child object named after the field.
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) {
				var asset = (Object)Activator.CreateInstance(type);
				asset.name = name;
				return asset;
			}
			if (depth >= 3) return null;
			var child = new GameObject(name, true);
			child.transform.SetParentRaw(go.transform);
			if (type == typeof(GameObject)) return child;
			Component made = child.GetComponent(type) ?? child.AddComponent(type);
			foreach (Component each in child.components.ToArray()) Blanks(each, child, depth + 1);
			return made;
		}

		/// <summary>A component class by name (or full name) in the loaded assemblies and those they reference.</summary>
		static Type ComponentType(string name) {
			for (int attempt = 0; attempt < 2; attempt++) {
				if (types == null) {
					types = new Dictionary<string, Type>();
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
						if (a.FullName.StartsWith("System") || a.FullName.StartsWith("Microsoft")) continue;
						Type[] all;
						try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
						foreach (Type t in all) {
							if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) continue;
							types.TryAdd(t.Name, t);
							types.TryAdd(t.FullName, t);
						}
					}
				}
				if (types.TryGetValue(name, out Type found)) return found;
				types = null;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
					foreach (AssemblyName n in a.GetReferencedAssemblies()) {
						try { Assembly.Load(n); } catch (Exception) { }
					}
				}
			}
			return null;
		}
	}
}
