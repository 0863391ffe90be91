#region Using directives

using System;
using System.Text;
using System.Text.RegularExpressions;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// <para> The <see cref="FriendlyException" /> class provides a way to 
    /// expose the properties of an <see cref="System.Exception" /> in a 
    /// presentation independent manner.</para>
    /// <para> The class takes an <see cref="System.Exception" /> as a 
    /// <see cref="FriendlyException.FriendlyException(Exception, string, string)" /> parameter, and
    /// gets <see cref="FriendlyException.Message" /> from
    /// <see cref="System.Exception.Message" />.</para>
    /// <para> Additional properties of inner exceptions are accumulated in
    /// <see cref="FriendlyException.DetailsTitle" /> and 
    /// <see cref="FriendlyException.Details" />. </para>
    /// <example>
    /// <code>
    /// FriendlyException fe = new FriendlyException(Exception myException);
    /// </code>
    /// </example>
    /// </summary>
    public class FriendlyException
    {
        #region Fields
        private readonly Exception _exception;
        #endregion

        #region Constructors / Destructors
        /// <summary>
        /// Construct a new instance of <see cref="FriendlyException" />.
        /// </summary>
        /// <param name="exception">
        /// The <see cref="FriendlyException.FriendlyException(Exception, string, string)" /> 
        /// used to generate the message and details properties.</param>
        /// <param name="title">
        /// An optional custom title parameter.  If specified, this will be used
        /// as the <see cref="FriendlyException.Title" /> property.</param>
        /// <param name="message">
        /// An optional custom message parameter.  If specified, this will be used
        /// as the <see cref="FriendlyException.Message" /> property.  Otherwise,
        /// the <see cref="FriendlyException.FriendlyException(Exception, string, string)" />
        /// parameter will be used to determine the contents of 
        /// <see cref="Message" />.</param>
        /// <exception cref="ArgumentNullException">
        /// The <see cref="FriendlyException.FriendlyException(Exception, string, string)" /> parameter is null.
        /// </exception>
        public FriendlyException(Exception exception, string title = null, string message = null)
        {
            if (exception == null)
            {
                // The parameter name given is "Exception", not "exception".
                throw new ArgumentNullException("Exception");
            }

            _exception = exception;

            // Always capture the exception message and details.
            string exceptionMessage = GenerateMessage(exception);
            // Details are compared with the message below to decide whether they add anything.
            string exceptionDetails = GenerateDetails(exception);

            // Use the user-specified title, and defer only if not specified.
            Title = title ?? Localization.Strings.GeneralError;

            // Use the user-specified message, and defer only if not specified.
            Message = string.IsNullOrWhiteSpace(message) ? exceptionMessage : message;

            // If there are exception details, include them.
            if (exceptionMessage != exceptionDetails)
            {
                DetailsTitle = Localization.Strings.ExceptionDetails;
                Details = exceptionDetails;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The title of the error.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// The error message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The title of the exception details.
        /// </summary>
        public string DetailsTitle { get; }

        /// <summary>
        /// The messages of the exception and its inner exceptions.
        /// </summary>
        public string Details { get; }

        /// <summary>
        /// Whether there are exception details.
        /// </summary>
        public bool HasDetails
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Details);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Re-write a Message by removing whitespace strings in the middle and ends.
        /// </summary>
        /// <param name="i"></param>
        /// <returns>A re-written Message string.</returns>
        private string CleanString(string i)
        {
            if (string.IsNullOrEmpty(i))
                return i;
            
            // Remove multiple newlines and replace them with one newline
            i = i.TrimStart(Environment.NewLine.ToCharArray());
            i = i.TrimEnd(Environment.NewLine.ToCharArray());
            // Only runs of "\r\n" collapse, e.g. "a\r\n\r\nb" becomes "a", a newline, "b"; lone
            // '\n' runs are left. The timeout bounds the regex run time.
            return Regex.Replace(i, @"(\r\n){2,}", Environment.NewLine, RegexOptions.None, TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Get the detail messages from the Exception.
        /// </summary>
        /// <param name="exception">
        /// The <see cref="System.Exception" /> instance for the <see cref="FriendlyException" />.
        /// </param>
        /// <returns>The message string.</returns>
        private string GenerateDetails(Exception exception)
        {
            if (exception == null)
                return string.Empty;

            StringBuilder messages = new StringBuilder();
            Exception currentException = exception ;

            while (currentException != null)
            {
                // Aggregate messages are skipped since they repeat their inner ones, but a newline
                // is still added, so each skipped level leaves an empty line.
                if (currentException.Message != null && !(currentException is AggregateException))
                    messages.Append(CleanString(currentException.Message));
                // Only the first inner exception is followed at each level.
                currentException = currentException.InnerException;      
                if (currentException != null)
                    messages.AppendLine();
            }

            return messages.ToString();
        }

        /// <summary>
        ///  Get the base message from the Exception and append the base
        ///  message to the <see cref="FriendlyException" />.
        /// </summary>
        /// <param name="exception">The <see cref="System.Exception" /> instance.</param>
        private string GenerateMessage(Exception exception)
        {
            string message = string.Empty;
            if (exception == null)
                return message;  

            message = exception.Message;            
            return CleanString(message);
        }
        #endregion
    }
}
