// Stand-in for Prime31's MiniJSON (MiniJSON, MiniJsonExtensions): JSON to and from Hashtable, ArrayList, double, string, bool and null, through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class MiniJSON
{
	/// <summary>Objects come back as Hashtable, arrays as ArrayList, numbers as double; bad input gives null.</summary>
	public static object jsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
				return ToObject(document.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>Writes dictionaries, lists, strings, bools, numbers (invariant culture) and null; anything else as its ToString text.</summary>
	public static string jsonEncode(object json)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, json);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static object ToObject(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
					table[p.Name] = ToObject(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(ToObject(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	static void Write(Utf8JsonWriter w, object value)
	{
		if (value == null)
			w.WriteNullValue();
		else if (value is string || value is char || value is Enum)
			w.WriteStringValue(value.ToString());
		else if (value is bool)
			w.WriteBooleanValue((bool)value);
		else if (value is IDictionary)
		{
			w.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				w.WritePropertyName(entry.Key.ToString());
				Write(w, entry.Value);
			}
			w.WriteEndObject();
		}
		else if (value is IEnumerable)
		{
			w.WriteStartArray();
			foreach (object item in (IEnumerable)value)
				Write(w, item);
			w.WriteEndArray();
		}
		else if (value is float)
			w.WriteNumberValue((float)value);
		else if (value is double)
			w.WriteNumberValue((double)value);
		else if (Type.GetTypeCode(value.GetType()) >= TypeCode.SByte && Type.GetTypeCode(value.GetType()) <= TypeCode.Decimal)
			w.WriteNumberValue(Convert.ToDecimal(value));
		else
			w.WriteStringValue(value.ToString());
	}
}

public static class MiniJsonExtensions
{
	/// <summary>A null table gives "null".</summary>
	public static string toJson(this Hashtable obj)
	{
		return MiniJSON.jsonEncode(obj);
	}

	public static string toJson(this Dictionary<string, string> obj)
	{
		return MiniJSON.jsonEncode(obj);
	}
}
