/*
 * Reads a JSON object such as {"code":"A"} into a CpiKeyValue with Key "code" and Value "A".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Reflection;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiKeyValueConverter))]
    public class CpiKeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    internal class CpiKeyValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(CpiExpression).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A fresh serializer with nesting capped at 128 levels is used, so the calling
            // serializer's settings do not apply here.
            var defaultSerializer = JsonSerializer.CreateDefault(new JsonSerializerSettings { MaxDepth = 128 });
            var jObject = defaultSerializer.Deserialize<JObject>(reader);
            // Only the first property is used and extra ones are ignored. An empty object makes
            // First throw.
            var property = jObject.Properties().First();
            return new CpiKeyValue
            {
                Key = property.Name,
                Value = (string)property.Value
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }
}
