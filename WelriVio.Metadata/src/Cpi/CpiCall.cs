/*
 * Describes executable steps as JSON-bound objects: a CpiExecute holds one call, an optional
 * Assign name and a Result map whose values are further step arrays, so steps form a tree of any
 * depth. Each call pairs a Method with an Args object, and every argument class derives from an
 * empty base. When arguments sit under a CpiExecuteCall, the converter on that type decides which
 * subclass is built, since the default mapping of the Args property could only create the empty
 * base. The attribute names are the JSON keys and must match the stored metadata exactly.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// A missing result key leaves Result null, not empty, so code walking nested steps has to
    /// check it before recursing.
    /// </summary>
    public class CpiExecute
    {
        [JsonProperty(PropertyName = "call")]
        public CpiExecuteCall Call { get; set; }

        [JsonProperty(PropertyName = "assign")]
        public string Assign { get; set; }

        [JsonProperty(PropertyName = "result")]
        public Dictionary<string, CpiExecute[]> Result { get; set; }
    }

    /// <summary>
    /// A converter on the type replaces the default member mapping wherever a CpiExecuteCall
    /// appears, including CpiUploadCallArgs.Call, which is why Method and Args carry no
    /// JsonProperty names.
    /// </summary>
    [JsonConverter(typeof(CpiExecuteCallConverter))]
    public class CpiExecuteCall
    {
        public CpiExecuteCallMethod Method { get; set; }
        public CpiExecuteCallArgs Args { get; set; }
    }

    /// <summary>
    /// Declares no members, so when read on its own it keeps none of the JSON keys.
    /// </summary>
    public class CpiExecuteCallArgs { }

    public class CpiDialogCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "projection")]
        public string Projection { get; set; }

        [JsonProperty(PropertyName = "input")]
        public Dictionary<string, string> Input { get; set; }

        [JsonProperty(PropertyName = "output")]
        public Dictionary<string, string> Output { get; set; }
    }

    public class CpiActionCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "projection")]
        public string Projection { get; set; }

        [JsonProperty(PropertyName = "bound")]
        public bool Bound { get; set; }

        [JsonProperty(PropertyName = "params")]
        public Dictionary<string, string> Params { get; set; }
    }

    /// <summary>
    /// Unlike the other argument types, Name and Params come from the offlineName and offlineParams
    /// keys; the C# names can change freely, but these keys cannot.
    /// </summary>
    public class CpiFunctionCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "offlineName")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "projection")]
        public string Projection { get; set; }

        [JsonProperty(PropertyName = "bound")]
        public bool Bound { get; set; }

        [JsonProperty(PropertyName = "offlineParams")]
        public Dictionary<string, string> Params { get; set; }
    }

    /// <summary>
    /// Parameters can come named in Params and positional in ParamsArray; both may be present and
    /// nothing here reconciles them.
    /// </summary>
    public class CpiProcCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "namespace")]
        public string Namespace { get; set; }

        [JsonProperty(PropertyName = "params")]
        public Dictionary<string, string> Params { get; set; }

        /// <summary>
        /// Elements of an object array keep whatever runtime type Newtonsoft picks for each JSON
        /// value, such as long, double, string or JObject.
        /// </summary>
        [JsonProperty(PropertyName = "paramsArray")]
        public object[] ParamsArray { get; set; }
    }

    public class CpiSuperCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "params")]
        public Dictionary<string, string> Params { get; set; }
    }

    public class CpiNavigateCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "pageName")]
        public string PageName { get; set; }

        [JsonProperty(PropertyName = "columns")]
        public Dictionary<string, string> Columns { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "projection")]
        public string Projection { get; set; }

        [JsonProperty(PropertyName = "client")]
        public string Client { get; set; }

        [JsonProperty(PropertyName = "page")]
        public string Page { get; set; }

        /// <summary>
        /// Filters and Parameters are name/value arrays rather than dictionaries, so they keep the
        /// written order and may repeat a name.
        /// </summary>
        [JsonProperty(PropertyName = "filters")]
        public CpiNavArg[] Filters { get; set; }

        [JsonProperty(PropertyName = "assistant")]
        public string Assistant { get; set; }

        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "parameters")]
        public CpiNavArg[] Parameters { get; set; }

        [JsonProperty(PropertyName = "tree")]
        public string Tree { get; set; }

        /// <summary>
        /// Has no property-level converter, unlike the expressions in CpiIfCallArgs, so it is read
        /// however CpiExpression is handled by default.
        /// </summary>
        [JsonProperty(PropertyName = "openSelector")]
        public CpiExpression OpenSelector { get; set; }

        /// <summary>
        /// Not nullable, so a missing mode key leaves the default value of its type.
        /// </summary>
        [JsonProperty(PropertyName = "mode")]
        public CpiNavigationMode NavigationMode { get; set; }

        [JsonProperty(PropertyName = "workflow")]
        public string Workflow { get; set; }

        [JsonProperty(PropertyName = "workflowstep")]
        public string WorkflowStep { get; set; }

        [JsonProperty(PropertyName = "workflowsequence")]
        public string WorkflowSequence { get; set; }
    }

    /// <summary>
    /// Both parts are strings, so typed filter values travel as text.
    /// </summary>
    public class CpiNavArg
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }

    public class CpiToastCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "msg")]
        public string Message { get; set; }
    }

    public class CpiErrorCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "msg")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "parameter")]
        public string Parameter { get; set; }
    }

    public class CpiLogCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "msg")]
        public string Message { get; set; }
    }

    public class CpiConfirmCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "msg")]
        public string Message { get; set; }
    }

    public class CpiInquireCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "msg")]
        public string Message { get; set; }
    }

    public class CpiAlertCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "msg")]
        public string Message { get; set; }
    }

    public class CpiSoundCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }

    public class CpiTransferCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "paramsArray")]
        public object[] ParamsArray { get; set; }
    }

    public class CpiBarcodeCallArgs : CpiExecuteCallArgs
    {
        /// <summary>
        /// Same assign key as CpiExecute.Assign, but held inside the arguments.
        /// </summary>
        [JsonProperty(PropertyName = "assign")]
        public string Assign { get; set; }
    }

    public class CpiLocationCallArgs : CpiExecuteCallArgs
    {
        /// <summary>
        /// Coordinates are strings, so parsing and range checks fall to the code that uses them.
        /// </summary>
        [JsonProperty(PropertyName = "latitude")]
        public string Latitude { get; set; }

        [JsonProperty(PropertyName = "longitude")]
        public string Longitude { get; set; }
    }

    public class CpiCopyCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "from")]
        public string From { get; set; }

        [JsonProperty(PropertyName = "to")]
        public string To { get; set; }

        /// <summary>
        /// A missing skipNulls key reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "skipNulls")]
        public bool SkipNulls { get; set; }
    }

    public class CpiCopyCustomFieldsCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "source")]
        public string Source { get; set; }

        [JsonProperty(PropertyName = "target")]
        public string Target { get; set; }
    }

    public class CpiPrintCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "client")]
        public string Client { get; set; }

        [JsonProperty(PropertyName = "page")]
        public string Page { get; set; }

        [JsonProperty(PropertyName = "filters")]
        public CpiNavArg[] Filters { get; set; }
    }

    /// <summary>
    /// The nested call goes back through the call converter, so an upload can embed any kind of
    /// call.
    /// </summary>
    public class CpiUploadCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "call")]
        public CpiExecuteCall Call { get; set; }

        [JsonProperty(PropertyName = "assign")]
        public string Assign { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "fileselector")]
        public string FileSelector { get; set; }
    }

    /// <summary>
    /// A property-level converter takes precedence over any converter on the CpiExpression type, so
    /// both conditions are parsed by CpiProcedureExpressionConverter.
    /// </summary>
    public class CpiIfCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty(PropertyName = "offlineExpression")]
        [JsonConverter(typeof(CpiProcedureExpressionConverter))]
        public CpiExpression OfflineExpression { get; set; }

        [JsonProperty(PropertyName = "expression")]
        [JsonConverter(typeof(CpiProcedureExpressionConverter))]
        public CpiExpression Expression { get; set; }
    }
}
