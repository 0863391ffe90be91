namespace Weltador.Cloud.Client.Exceptions
{
    /// <summary>
    /// Kind of a failed cloud call. Generic covers application errors, whose server code is in the
    /// message.
    /// </summary>
    public enum CloudErrorType
    {
        Generic,
        ConnectionError,
        Offline,
        SslError,
        ContractDoesNotExist,
        InvalidSystemIdentifier,
        AuthenticationInvalidCredentials,
        TwoFactorInvalidCredentials,
        Mfa,
        MfaRequired,
        AppDataCouldNotTerminateUserSession
    }
}
