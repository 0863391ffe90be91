/*
 * Turns one step call, given as a JSON object, into a CpiExecuteCall whose Args is an instance of
 * the args class that a fixed table matches to its method. ReadJson reads the "method" token into
 * the enum. For a mapped method it deserializes "args" into that method's class, or makes an empty
 * instance when "args" is absent or not an object. When the method is Unknown, it wraps the raw
 * name and args in CpiUnknownCallArgs instead. The converter only reads JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// Reads a step call {"method": ..., "args": {...}} into the args class of its method; an
    /// unknown method keeps its name and raw args in CpiUnknownCallArgs.
    /// </summary>
    public class CpiExecuteCallConverter : JsonConverter
    {
        /// <summary>
        /// Maps each method to the class its "args" object is read into. Some methods share one
        /// class: Navigate and BulkNavigate, and Log, Debug and Trace. A method that is neither in
        /// this table nor Unknown leaves Args unassigned.
        /// </summary>
        private static readonly Dictionary<CpiExecuteCallMethod, Type> ArgTypes = new Dictionary<CpiExecuteCallMethod, Type>
        {
            { CpiExecuteCallMethod.If, typeof(CpiIfCallArgs) },
            { CpiExecuteCallMethod.Return, typeof(CpiReturnCallArgs) },
            { CpiExecuteCallMethod.Exit, typeof(CpiExitCallArgs) },
            { CpiExecuteCallMethod.Set, typeof(CpiSetCallArgs) },
            { CpiExecuteCallMethod.Assistant, typeof(CpiAssistantCallArgs) },
            { CpiExecuteCallMethod.Dialog, typeof(CpiDialogCallArgs) },
            { CpiExecuteCallMethod.Action, typeof(CpiActionCallArgs) },
            { CpiExecuteCallMethod.Function, typeof(CpiFunctionCallArgs) },
            { CpiExecuteCallMethod.Navigate, typeof(CpiNavigateCallArgs) },
            { CpiExecuteCallMethod.BulkNavigate, typeof(CpiNavigateCallArgs) },
            { CpiExecuteCallMethod.Toast, typeof(CpiToastCallArgs) },
            { CpiExecuteCallMethod.Confirm, typeof(CpiConfirmCallArgs) },
            { CpiExecuteCallMethod.Inquire, typeof(CpiInquireCallArgs) },
            { CpiExecuteCallMethod.Alert, typeof(CpiAlertCallArgs) },
            { CpiExecuteCallMethod.Print, typeof(CpiPrintCallArgs) },
            { CpiExecuteCallMethod.Transfer, typeof(CpiTransferCallArgs) },
            { CpiExecuteCallMethod.Upload, typeof(CpiUploadCallArgs) },
            { CpiExecuteCallMethod.Barcode, typeof(CpiBarcodeCallArgs) },
            { CpiExecuteCallMethod.Location, typeof(CpiLocationCallArgs) },
            { CpiExecuteCallMethod.Sound, typeof(CpiSoundCallArgs) },
            { CpiExecuteCallMethod.Copy, typeof(CpiCopyCallArgs) },
            { CpiExecuteCallMethod.Proc, typeof(CpiProcCallArgs) },
            { CpiExecuteCallMethod.Super, typeof(CpiSuperCallArgs) },
            { CpiExecuteCallMethod.Error, typeof(CpiErrorCallArgs) },
            { CpiExecuteCallMethod.Save, typeof(CpiSaveCallArgs) },
            { CpiExecuteCallMethod.Delete, typeof(CpiDeleteCallArgs) },
            { CpiExecuteCallMethod.Create, typeof(CpiCreateCallArgs) },
            { CpiExecuteCallMethod.Fetch, typeof(CpiFetchCallArgs) },
            { CpiExecuteCallMethod.For, typeof(CpiForCallArgs) },
            { CpiExecuteCallMethod.While, typeof(CpiWhileCallArgs) },
            { CpiExecuteCallMethod.Count, typeof(CpiCountCallArgs) },
            { CpiExecuteCallMethod.Log, typeof(CpiLogCallArgs) },
            { CpiExecuteCallMethod.Debug, typeof(CpiLogCallArgs) },
            { CpiExecuteCallMethod.Trace, typeof(CpiLogCallArgs) },
            { CpiExecuteCallMethod.Break, typeof(CpiBreakCallArgs) },
            { CpiExecuteCallMethod.CopyCustomFields, typeof(CpiCopyCustomFieldsCallArgs) },
        };

        public override bool CanConvert(Type objectType) => objectType == typeof(CpiExecuteCall);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading the whole token first lets "method" be read before "args", whatever their
            // order in the JSON.
            var token = JToken.Load(reader);
            if (token.Type != JTokenType.Object)
                return null;

            var obj = (JObject)token;
            var methodToken = obj["method"];
            var argsToken = obj["args"];
            // A missing "method" gives Unknown. The text is read through the passed serializer, so
            // its converters and settings decide how it maps to the enum.
            var method = methodToken?.ToObject<CpiExecuteCallMethod>(serializer) ?? CpiExecuteCallMethod.Unknown;

            var call = new CpiExecuteCall { Method = method };
            if (method == CpiExecuteCallMethod.Unknown)
            {
                // The method token is kept as its string, and args only when they are an object;
                // otherwise Name or Args is null.
                call.Args = new CpiUnknownCallArgs { Name = (string)methodToken, Args = argsToken as JObject };
            }
            else if (ArgTypes.TryGetValue(method, out var argsType))
            {
                // Example: an Exit step with no "args" gets a new CpiExitCallArgs from its
                // parameterless constructor, so a mapped method gets an instance even without args
                // in the JSON.
                call.Args = argsToken is JObject argsObj
                    ? (CpiExecuteCallArgs)argsObj.ToObject(argsType, serializer)
                    : (CpiExecuteCallArgs)Activator.CreateInstance(argsType);
            }

            return call;
        }

        /// <summary>
        /// Declaring CanWrite false keeps Json.NET from calling WriteJson, which throws if it is
        /// reached.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
