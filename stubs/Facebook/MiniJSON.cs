// Stand-in for Facebook.MiniJSON (Facebook SDK for Unity), written for this project's callers (JSON.cs,
// DragonBonesParser.cs): real JSON reading and writing handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = 512
        };

        static readonly JsonWriterOptions writeOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            SkipValidation = true
        };

        // Objects come back as Dictionary<string, object>, arrays as List<object>, integers as long,
        // other numbers as double; null when the text is not JSON.
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (var doc = JsonDocument.Parse(json, readOptions))
                    return read(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject())
                        dict[p.Name] = read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>(e.GetArrayLength());
                    foreach (var item in e.EnumerateArray())
                        list.Add(read(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt64(out long l))
                        return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, writeOptions))
                    write(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case char c: w.WriteStringValue(c.ToString()); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        w.WritePropertyName(entry.Key.ToString());
                        write(w, entry.Value);
                    }
                    w.WriteEndObject();
                    break;
                case IList list:
                    w.WriteStartArray();
                    foreach (var item in list)
                        write(w, item);
                    w.WriteEndArray();
                    break;
                case sbyte or byte or short or ushort or int or uint or long:
                    w.WriteNumberValue(Convert.ToInt64(value)); break;
                case ulong u: w.WriteNumberValue(u); break;
                case decimal m: w.WriteNumberValue(m); break;
                case float f:
                    writeDouble(w, double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)); break;
                case double d: writeDouble(w, d); break;
                default: w.WriteStringValue(value.ToString()); break;
            }
        }

        static void writeDouble(Utf8JsonWriter w, double d)
        {
            // A NaN or infinite value is written as null here, whereas Facebook's MiniJSON writes
            // it with ToString("R"), which gives text such as NaN that is not valid JSON.
            if (double.IsFinite(d))
                w.WriteNumberValue(d);
            else
                w.WriteNullValue();
        }
    }
}
