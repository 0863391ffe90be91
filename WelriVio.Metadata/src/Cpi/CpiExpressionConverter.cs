/*
 * Holds a JsonLogic expression as a raw JSON token and reads it from JSON, filtering which token
 * kinds count as an expression. The converter loads the whole token. The parameterless converter
 * accepts only objects and booleans, while the procedure subclass accepts any token. QuickCheck
 * lets callers settle literal true or false expressions without evaluating anything.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiExpressionConverter))]
    public class CpiExpression
    {
        public JToken JsonLogic { get; set; }
        public object ExpressionCache { get; set; }

        public bool QuickCheck(bool defaultValue)
        {
            return QuickCheck() ?? defaultValue;
        }

        /// <summary>
        /// Returns the literal for a boolean token; an object, any other token kind or a null
        /// JsonLogic gives null.
        /// </summary>
        public bool? QuickCheck()
        {
            if (JsonLogic?.Type == JTokenType.Boolean)
            {
                return JsonLogic.Value<bool>();
            }
            return null;
        }
    }

    public class CpiExpressionConverter : JsonConverter
    {
        private readonly bool _allowStrings;

        public CpiExpressionConverter() { }

        public CpiExpressionConverter(bool allowStrings)
        {
            _allowStrings = allowStrings;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(CpiExpression).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            // Rejected tokens give a null CpiExpression rather than an exception. For example, the
            // string "x" read without allowStrings leaves the property null.
            if (!_allowStrings && token.Type != JTokenType.Object && token.Type != JTokenType.Boolean) { return null; }
            return new CpiExpression { JsonLogic = token };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }

    public class CpiProcedureExpressionConverter : CpiExpressionConverter
    {
        public CpiProcedureExpressionConverter() : base(true) { }
    }
}
