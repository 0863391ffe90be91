namespace Weltador.Cloud.Client
{
    /// <summary>
    /// This class contains various HTTP header fields that are used by client-ed components.
    /// </summary>
    public static class WELTADORCloudHttpHeaderFields
    {
        /// <summary>
        /// Header field used to identify the Cloud Session token.
        /// </summary>
        public const string AuthorizationHeader = "X-WELTADORCloud-Authorization";

        /// <summary>
        /// Header field used to identify the OpenId token.
        /// </summary>
        public const string AuthorizationHeaderOpenId = "X-WELTADORCloud-AuthToken";

        /// <summary>
        /// Value used in the Authorization header for identifying authenticate scope.
        /// </summary>
        public const string Authenticate = "authenticate:";

        /// <summary>
        /// Value used in the Authorization header for identifying session scope.
        /// </summary>
        public const string Session = "session:";

        /// <summary>
        /// Header field used for transmitting the name and version of the calling app.
        /// </summary>
        public const string AppInfoHeader = "X-WELTADORCloud-App";

        /// <summary>
        /// Header field used for transæitting the vendor of the calling app.
        /// </summary>
        public const string ClientAppVendorHeader = "X-WELTADORCloud-Vendor";

        /// <summary>
        /// Header field used for transmitting the client locale.
        /// </summary>
        public const string LocaleHeader = "X-WELTADORCloud-Locale";

        /// <summary>
        /// Header field used to tunnel authorization errors from the Cloud.
        /// </summary>
        public const string CloudAuthorizationErrorHeader = "X-WELTADORCloud-AuthorizationError";

        /// <summary>
        /// Header field used to tunnel app errors from the Cloud.
        /// </summary>
        public const string AppErrorHeader = "X-WELTADORCloud-AppError";

        /// <summary>
        /// Header field used to tunnel resource errors from the Cloud.
        /// </summary>
        public const string CloudResourceErrorHeader = "X-WELTADORCloud-ResourceError";

        /// <summary>
        /// Header field used to tunnel message id errors from the Cloud.
        /// </summary>
        public const string CloudMessageIdHeader = "X-WELTADORCloud-MessageId";

        /// <summary>
        /// Header field used to tunnel cloud errors from the Cloud.
        /// </summary>
        public const string CloudErrorHeader = "X-WELTADORCloud-CloudError";

        /// <summary>
        /// Header field used to indicate protocol used when app-tunneling.
        /// </summary>
        public const string AppProtocolHeader = "X-WELTADORCloud-AppProtocol";

        /// <summary>
        /// Header field used to indicate accepted encodings.
        /// </summary>
        public const string AcceptEncoding = "Accept-Encoding";

        /// <summary>
        /// Represents the token used to split authorization tokens.
        /// </summary>
        public static string[] TokenSplitter { get; } = {"^"};
    }
}
