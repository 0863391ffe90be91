/*
 * Adds a document type, serialized as JSON key "documentType", to execute-call arguments.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiSignCallArgs : CpiExecuteCallArgs
    {
        [JsonProperty("documentType")]
        public string DocumentType { get; set; }
    }
}
