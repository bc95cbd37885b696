// Stand-in for the engine's JsonUtility (public fields, System.Text.Json; numbers are read into string fields as their text).
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are filled too, and private fields marked SerializeField are not. This
        /// is the reverse of the engine, which reads serialized fields only.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new LenientString() },
        };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        sealed class LenientString : JsonConverter<string>
        {
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions o)
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.String: return reader.GetString();
                    case JsonTokenType.Null: return null;
                    case JsonTokenType.Number:
                    case JsonTokenType.True:
                    case JsonTokenType.False:
                        using (var doc = JsonDocument.ParseValue(ref reader)) return doc.RootElement.GetRawText();
                    default: throw new JsonException("Expected a string");
                }
            }
            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions o) => writer.WriteStringValue(value);
        }
    }
}
