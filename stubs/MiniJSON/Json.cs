// Stand-in for the MiniJSON helper: Json.Serialize / Json.Deserialize on top of System.Text.Json.
// Objects -> Dictionary<string,object>, arrays -> List<object>, whole numbers -> long, other numbers -> double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// Deserialize parses with JsonDocument and copies the tree through the recursive Convert
	/// before the document is disposed. Serialize walks values through the recursive Write, which
	/// tests strings and dictionaries before IEnumerable so they are not written as plain arrays,
	/// then decodes the UTF-8 buffer.
	/// </summary>
	public static class Json
	{
		/// <summary>Parses JSON text; null when the text is not valid JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement x in e.EnumerateArray()) l.Add(Convert(x));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					if (e.TryGetInt64(out n)) return n;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Writes dictionaries, lists/arrays, strings, bools, numbers and null; anything else as its ToString.</summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) w.WriteNullValue();
			else if (v is string s) w.WriteStringValue(s);
			else if (v is bool b) w.WriteBooleanValue(b);
			else if (v is IDictionary dict)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry e in dict) { w.WritePropertyName(e.Key.ToString()); Write(w, e.Value); }
				w.WriteEndObject();
			}
			else if (v is IEnumerable list)
			{
				w.WriteStartArray();
				foreach (object o in list) Write(w, o);
				w.WriteEndArray();
			}
			else if (v is float f) w.WriteNumberValue(f);
			else if (v is double dbl) w.WriteNumberValue(dbl);
			else if (v is decimal m) w.WriteNumberValue(m);
			else if (v is int || v is long || v is short || v is byte || v is sbyte || v is ushort || v is uint) w.WriteNumberValue(System.Convert.ToInt64(v));
			else if (v is ulong ul) w.WriteNumberValue(ul);
			else w.WriteStringValue(v.ToString());
		}
	}
}
