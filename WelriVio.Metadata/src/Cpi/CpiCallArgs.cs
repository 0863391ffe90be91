/*
 * Argument classes for procedure calls, one per call kind, all deriving from CpiExecuteCallArgs
 * and bound to JSON keys through JsonProperty attributes. Properties that hold an expression are
 * read and written through CpiProcedureExpressionConverter instead of as plain values.
 * CpiQueryCallArgs holds the entity, name, alias, where and orderby data. The fetch, for and count
 * classes inherit it without adding members, so a property added there appears in all three.
 */
using WelriVio.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;

namespace WelriVio.Metadata.Cpi
{
    public class CpiSetCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }

        [JsonProperty("expression")]
        [JsonConverter(typeof(CpiProcedureExpressionConverter))]
        public CpiExpression Expression { get; set; }
    }

    public class CpiExitCallArgs : CpiExecuteCallArgs
    {
        /// <summary>
        /// Here the return key is a plain string, while CpiReturnCallArgs binds the same key to a
        /// converted CpiExpression.
        /// </summary>
        [JsonProperty("return")]
        public string Return { get; set; }
    }

    public class CpiReturnCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }

        [JsonProperty("return")]
        [JsonConverter(typeof(CpiProcedureExpressionConverter))]
        public CpiExpression Return { get; set; }
    }

    public class CpiSaveCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Send has no JsonProperty attribute, so its JSON name follows the serializer's naming
        /// rules rather than a fixed lowercase key.
        /// </summary>
        public bool Send { get; set; }
    }

    public class CpiDeleteCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// As in the save arguments, Send has no JsonProperty attribute.
        /// </summary>
        public bool Send { get; set; }
    }

    public class CpiCreateCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }
    }

    public class CpiQueryCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("alias")]
        public string Alias { get; set; }

        /// <summary>
        /// The where clause is kept as a raw JObject, so this class does not check its structure
        /// when the arguments are read.
        /// </summary>
        [JsonProperty("where")]
        public JObject Where { get; set; }

        [JsonProperty("orderby")]
        public CpiKeyValue[] OrderBy { get; set; }
    }

    public class CpiFetchCallArgs : CpiQueryCallArgs
    {
    }

    public class CpiForCallArgs : CpiQueryCallArgs
    {
    }

    public class CpiWhileCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("expression")]
        [JsonConverter(typeof(CpiProcedureExpressionConverter))]
        public CpiExpression Expression { get; set; }
    }

    public class CpiBreakCallArgs : CpiExecuteCallArgs
    {

    }

    public class CpiCountCallArgs : CpiQueryCallArgs
    {

    }

    public class CpiAssistantCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("projection")]
        public string Projection { get; set; }

        [JsonProperty("client")]
        public string Client { get; set; }

        [JsonProperty("input")]
        public object Input { get; set; }

        [JsonProperty("output")]
        public object Output { get; set; }
    }

    public class CpiUnknownCallArgs : CpiExecuteCallArgs
    {
        /// <summary>
        /// Neither property carries a JsonProperty attribute, and Args is an untyped JObject.
        /// </summary>
        public string Name { get; set; }
        public JObject Args { get; set; }
    }
}
