using System.Collections.Generic;

namespace Weltador.Cloud.Client.Exceptions
{
    /// <summary>
    /// One error reported by the server: the header or body it came in (Category), its code and
    /// text, and any further details.
    /// </summary>
    public class ErrorInfo
    {
        public ErrorInfo(string category, string code, string message)
        {
            Category = category;
            Code = code;
            Message = message;
            Details = new List<ErrorInfo>();
        }

        public string Category { get; private set; }
        public string Code { get; private set; }
        public string Message { get; private set; }
        public string MessageId { get; set; }
        public IList<ErrorInfo> Details { get; private set; }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(Code))
                return Message;
            return string.IsNullOrEmpty(Message) ? Code : Code + ": " + Message;
        }
    }
}
