/*
 * Reads a string-array value that may arrive either as a JSON array or as an object whose property
 * names are the items.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Reflection;

namespace WelriVio.Metadata.Cpi
{
    internal class CpiLovSearchConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(string[]).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The object form keeps names and discards values: {"a":1,"b":2} becomes ["a","b"].
            if (reader.TokenType == JsonToken.StartObject)
            {
                var defaultSerializer = JsonSerializer.CreateDefault(new JsonSerializerSettings { MaxDepth = 128 });
                var jObject = defaultSerializer.Deserialize<JObject>(reader);
                var properties = jObject.Properties();
                return properties.Select(p => p.Name).ToArray();
            }
            // Any other token is handed back to the serializer as the requested type.
            return serializer.Deserialize(reader, objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }
}
