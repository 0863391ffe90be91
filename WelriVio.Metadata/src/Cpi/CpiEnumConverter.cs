/*
 * Reads enum and nullable enum values from JSON strings through Newtonsoft's StringEnumConverter,
 * but does not fail on bad input. An empty string, or any text the inner converter rejects, is
 * replaced by the value in the enum's DefaultValueAttribute. That value is looked up once per type
 * and cached for all instances. Writing is not supported.
 */
using WelriVio.Utility;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace WelriVio.Metadata.Cpi
{
   public class CpiEnumConverter : JsonConverter
   {
      readonly StringEnumConverter _newtonsoftConverter = new StringEnumConverter();
      /// <summary>
      /// Per-type cache of the DefaultValueAttribute value. A type without the attribute caches
      /// null, so its attributes are not read again.
      /// </summary>
      static readonly ConcurrentDictionary<Type, object> EnumDefaultValues = new ConcurrentDictionary<Type, object>();

      public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
      {
         var isNullable = TypeHelper.IsNullableType(objectType);

         if (reader.TokenType == JsonToken.String)
         {
            if (reader.Value is string text && string.IsNullOrEmpty(text))
            {
               // For a non-nullable target, an empty string yields the attribute default, or null
               // when the enum has no such attribute.
               return isNullable ? null : GetDefaultValue(objectType);
            }
         }

         var enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;

         try
         {
            return _newtonsoftConverter.ReadJson(reader, objectType, existingValue, serializer);
         }
         catch (Exception)
         {
            return GetDefaultValue(enumType);
         }
      }

      static object GetDefaultValue(Type enumType)
      {
         object FindDefaultValue(Type t) =>
            t.GetTypeInfo().GetCustomAttribute<System.ComponentModel.DefaultValueAttribute>()?.Value;

         return EnumDefaultValues.GetOrAdd(enumType, FindDefaultValue);
      }

      public override bool CanConvert(Type objectType)
      {
         var enumType = TypeHelper.IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType;
         return enumType.GetTypeInfo().IsEnum;
      }

      public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
      {
         throw new InvalidOperationException();
      }
    }
}
