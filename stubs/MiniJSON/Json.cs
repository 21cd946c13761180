// Stands in for MiniJSON (Calvin Rien's JSON reader): hands on to System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		/// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long, other numbers double.</summary>
		public static object Deserialize(string json) => Value(JsonDocument.Parse(json).RootElement);

		static object Value(JsonElement e) => e.ValueKind switch {
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value)),
			JsonValueKind.Array => e.EnumerateArray().Select(Value).ToList(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.Number => e.TryGetInt64(out long l) ? l : (object)e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null,
		};
	}
}
