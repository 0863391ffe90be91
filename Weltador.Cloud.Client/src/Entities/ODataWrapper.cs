/*
 * Data-contract shapes for JSON the server returns in OData form. They cover a single string or an
 * array under "value" next to "@odata.context", a debug envelope with trace, request, response and
 * server sections, and an error envelope holding a code, a message and details. The Name values
 * are the JSON keys, so renaming a property keeps the wire format, but changing a Name changes
 * what is read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Weltador.Cloud.Client.Entities
{
    [DataContract]
    public class ODataWrapperClass
    {
        [DataMember(Name = "@odata.context")] public string Context { get; set; }

        [DataMember(Name = "value")] public string Value { get; set; }
    }

    [DataContract]
    public class ODataWrapperClassArray<T>
    {
        [DataMember(Name = "@odata.context")] public string Context { get; set; }

        /// <summary>
        /// An empty JSON array yields an empty array; a missing "value" key leaves the property
        /// null.
        /// </summary>
        [DataMember(Name = "value")] public T[] Value { get; set; }
    }

    /// <summary>
    /// Wrapper for debug info returned from server
    /// </summary>
    [DataContract]
    public class ODataDebugWrapper
    {
        [DataMember(Name = "weltador-trace")]
        public Dictionary<string, string> Trace { get; set; }

        [DataMember(Name = "request")]
        public Dictionary<string, string> Request { get; set; }

        [DataMember(Name = "response")]
        public ODataDebugResponse Response { get; set; }

        [DataMember(Name = "server")]
        public Dictionary<string, string> Server { get; set; }
    }

    /// <summary>
    /// Debug info description for the reponse
    /// </summary>
    [DataContract]
    public class ODataDebugResponse
    {
        [DataMember(Name = "body")]
        public string Body { get; set; }

        [DataMember(Name = "headers")]
        public Dictionary<string, string> Headers { get; set; }

        /// <summary>
        /// Read as a name/value map, not as a number.
        /// </summary>
        [DataMember(Name = "status")]
        public Dictionary<string, string> Status { get; set; }
    }

    /// <summary>
    /// Wrapper for error info returned from server
    /// </summary>
    [DataContract]
    public class ODataErrorResponse
    {
        [DataMember(Name = "error")]
        public Error Error { get; set; }
    }

    /// <summary>
    /// Error info description for the error returned
    /// </summary>
    [DataContract]
    public class Error
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Each entry carries its own code and message.
        /// </summary>
        [DataMember(Name = "details")]
        public ErrorDetail[] Details { get; set; }
    }

    [DataContract]
    public class ErrorDetail
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
