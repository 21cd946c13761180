// Stands in for DarkConfig (YAML config files reified into objects), built on YamlDotNet; files come from the engine stand-in's Resources folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

namespace DarkConfig {
	public delegate bool ReloadDelegate(DocNode doc);

	/// <summary>Missing fields are always allowed; the game sets 6 = AllowMissingFields | CaseSensitive.</summary>
	[Flags] public enum ConfigOptions { AllowExtraFields = 1, AllowMissingFields = 2, CaseSensitive = 4 }

	public class ConfigFileManager {
		/// <summary>A YAML list of file names under Resources; the extension may be left out (".bytes" is read).</summary>
		public string IndexFile { get; set; }
		internal Dictionary<string, string> files;
	}

	public class Config {
		public static ConfigFileManager FileManager { get; } = new ConfigFileManager();

		public static void Preload(Action callback) {
			FileManager.files = Parse(FileManager.IndexFile).Seq.Children.Select(n => n.ToString()).ToDictionary(Key, n => Path.ChangeExtension(n, ".bytes"));
			callback?.Invoke();
		}

		/// <summary>Synchronous: the callback has run when this returns. Its result (keep for hot reload) is ignored.</summary>
		public static void Load(string filename, ReloadDelegate cb) {
			cb(Parse(FileManager.files?.TryGetValue(Key(filename), out var file) == true ? file : throw new FileNotFoundException("Config file not in the index: " + filename)));
		}

		static string Key(string name) => Path.ChangeExtension(name, null);

		static DocNode Parse(string file) {
			var yaml = new YamlStream();
			try { yaml.Load(new StringReader(File.ReadAllText(Path.Combine(Engine.ResourcesPath, file)))); }
			catch (YamlException e) { throw new FormatException(file + ": " + e.Message); }
			return new DocNode(yaml.Documents[0].RootNode, file);
		}
	}

	public class DocNode {
		internal readonly YamlNode node;
		readonly string file;
		internal DocNode(YamlNode node, string file) { this.node = node; this.file = file; }

		public DocNode this[string key] => Map.Children.TryGetValue(new YamlScalarNode(key), out var n) ? Child(n) : throw Error("no key '" + key + "'");
		public IEnumerable<KeyValuePair<string, DocNode>> Pairs => Map.Select(p => new KeyValuePair<string, DocNode>(p.Key.ToString(), Child(p.Value)));

		internal YamlMappingNode Map => node as YamlMappingNode ?? throw Error("expected a mapping");
		internal YamlSequenceNode Seq => node as YamlSequenceNode ?? throw Error("expected a list");
		internal DocNode Child(YamlNode n) => new DocNode(n, file);
		internal Exception Error(string message) => new FormatException(file + " line " + node.Start.Line + ": " + message);
	}

	public class ConfigReifier {
		public static ConfigOptions DefaultOptions;

		/// <summary>Fills obj's fields by name. Existing objects are updated in place; an existing dictionary also loses the keys the document leaves out.</summary>
		public static void Reify<T>(ref T obj, DocNode doc) => obj = (T)Value(typeof(T), obj, doc);

		static object Value(Type t, object old, DocNode d) {
			if (t.IsArray) {
				var items = d.Seq.Children;
				var a = old is Array o && o.Length == items.Count ? o : Array.CreateInstance(t.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(Value(t.GetElementType(), a.GetValue(i), d.Child(items[i])), i);
				return a;
			}
			if (typeof(IDictionary).IsAssignableFrom(t)) {
				var dict = (IDictionary)(old ?? Activator.CreateInstance(t));
				var types = t.GetGenericArguments();
				var keys = new List<object>();
				foreach (var p in d.Map) {
					var k = Value(types[0], null, d.Child(p.Key));
					keys.Add(k);
					dict[k] = Value(types[1], dict.Contains(k) ? dict[k] : null, d.Child(p.Value));
				}
				foreach (var k in dict.Keys.Cast<object>().Except(keys).ToList()) dict.Remove(k);
				return dict;
			}
			if (d.node is YamlScalarNode s) {
				try { return t.IsEnum ? Enum.Parse(t, s.Value) : Convert.ChangeType(s.Value, t, CultureInfo.InvariantCulture); }
				catch (Exception e) { throw d.Error(e.Message); }
			}
			var obj = old ?? Activator.CreateInstance(t, true);
			if ((t == typeof(Vector2) || t == typeof(Vector3)) && d.node is YamlSequenceNode v) {
				// [x, y] or [x, y, z]
				for (int i = 0; i < v.Children.Count; i++) t.GetField("xyz"[i].ToString()).SetValue(obj, Value(typeof(float), null, d.Child(v.Children[i])));
				return obj;
			}
			var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | ((DefaultOptions & ConfigOptions.CaseSensitive) == 0 ? BindingFlags.IgnoreCase : 0);
			foreach (var p in d.Map) {
				var f = t.GetField(p.Key.ToString(), flags);
				if (f != null) f.SetValue(obj, Value(f.FieldType, f.GetValue(obj), d.Child(p.Value)));
				else if ((DefaultOptions & ConfigOptions.AllowExtraFields) == 0) throw d.Child(p.Key).Error("no field '" + p.Key + "' in " + t.Name);
			}
			return obj;
		}
	}
}
