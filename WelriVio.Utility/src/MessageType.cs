namespace WelriVio.Utility
{
    /// <summary>
    /// Log types are listed according to precedence, listed from low to high, i.e., the first
    /// item has the lowest precedence.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// A detailed log of all activities in the application.
        /// </summary>
        Trace,

        /// <summary>
        /// A description of the flow of control through the program.  Intendedd for debugging purposes.
        /// </summary>
        Debug,

        /// <summary>
        /// Normal messages were to be written to the log
        /// </summary>
        Information,

        /// <summary>
        /// Warnings were to be written to the log
        /// </summary>
        Warning,

        /// <summary>
        /// Errors were to be written to the log
        /// </summary>
        Error,

        Fatal,

        Info = Information
    }
}
