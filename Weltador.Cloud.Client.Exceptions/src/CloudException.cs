using System;
using System.Net;

namespace Weltador.Cloud.Client.Exceptions
{
    public class CloudException : Exception
    {
        public CloudException(string message, CloudErrorType errorType, HttpStatusCode statusCode, ErrorInfo errorInfo = null, Exception innerException = null)
            : base(message, innerException)
        {
            ErrorType = errorType;
            StatusCode = statusCode;
            ErrorInfo = errorInfo;
        }

        public CloudErrorType ErrorType { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public ErrorInfo ErrorInfo { get; private set; }

        /// <summary>
        /// The call may succeed later unchanged: the server was not reached, or answered that it is
        /// busy or timed out.
        /// </summary>
        public bool ShouldRetry
        {
            get
            {
                return ErrorType == CloudErrorType.ConnectionError || ErrorType == CloudErrorType.Offline ||
                       StatusCode == HttpStatusCode.RequestTimeout || StatusCode == HttpStatusCode.BadGateway ||
                       StatusCode == HttpStatusCode.ServiceUnavailable || StatusCode == HttpStatusCode.GatewayTimeout;
            }
        }

        /// <summary>
        /// The session was refused without a credential error, so a new session may succeed.
        /// </summary>
        public bool ShouldRetryAfterReauthentication
        {
            get { return StatusCode == HttpStatusCode.Unauthorized && ErrorType == CloudErrorType.Generic; }
        }

        public static CloudException FromCause(string message, HttpStatusCode statusCode, Exception cause)
        {
            return new CloudException(message, CloudErrorType.Generic, statusCode, null, cause);
        }
    }
}
