/*
 * Classifies exceptions as one of two kinds, unexpected or recoverable; every other member is an
 * alias that holds one of those two numeric values.
 */
namespace WelriVio.Utility
{
    public enum ExceptionType
    {
        /// <summary>
        /// Value 0, so a default or unset ExceptionType counts as unexpected.
        /// </summary>
        Unexpected,
        Recoverable,

        // The other names callers give the two kinds.
        Unhandled = Unexpected,
        /// <summary>
        /// Aliases compare equal to their target, so a switch cannot list an alias beside its
        /// target as case labels, and ToString may print any name that shares the value.
        /// </summary>
        Unknown = Unexpected,
        UNEXPECTED = Unexpected,
        Critical = Unexpected,
        Fatal = Unexpected,
        Error = Unexpected,
        ERROR = Unexpected,
        Major = Unexpected,
        Failure = Unexpected,
        Technical = Unexpected,
        Generic = Unexpected,
        Exception = Unexpected,
        Default = Unexpected,
        Others = Unexpected,
        Permanent = Unexpected,
        Administrator = Unexpected,
        CacheErrorException = Unexpected,
        InvalidOperation = Unexpected,
        UI = Unexpected,
        Operational = Unexpected,
        Normal = Unexpected,
        Handled = Recoverable,
        CAUGHT = Recoverable,
        HANDLE_AND_CONTINUE = Recoverable,
        Temporary = Recoverable,
        TimedOut = Recoverable,
        NonFatal = Recoverable,
        Minor = Recoverable,
        Expected = Recoverable,
        Informational = Recoverable,
        Information = Recoverable,
        Diagnostics = Recoverable,
        Diagnostic = Recoverable,
        USER_ERROR = Recoverable,
    }
}
