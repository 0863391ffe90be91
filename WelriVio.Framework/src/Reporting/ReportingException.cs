using System;

namespace WelriVio.Framework.Reporting;

/// <summary>
/// Represents errors that occur during report generation.
/// </summary>
public class ReportingException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ReportingException"/> class.
    /// </summary>
    public ReportingException() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportingException"/> class with a specified error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public ReportingException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportingException"/> class with a specified error message
    /// and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public ReportingException(string message, Exception innerException) : base(message, innerException) { }
}
