// Stand-in for the MiniJSON and Prime31 JSON helpers: parse and write JSON by handing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Objects become Dictionary<string, object>, arrays List<object>, integers long, other numbers double; bad JSON gives null.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(ToObject).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj) => JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType(), options);
	}
}

namespace Prime31
{
	public static class Json
	{
		public static object decode(string json) => MiniJSON.Json.Deserialize(json);
		public static string encode(object obj) => MiniJSON.Json.Serialize(obj);
	}
}
