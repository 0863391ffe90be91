using System;

namespace WelriVio.Utility.Formatters
{
    /// <summary>
    /// IValueFormatter is the mechanism for formatting a value.
    /// IValueFormatters do not have a Parse operation,
    /// because they are difficult to associate back to the original
    /// type.  For example, "10 min (600s)" may be used to format a
    /// TimeSpan, but would it be parseable back into a TimeSpan?
    /// </summary>
    public interface IValueFormatter
    {
        /// <summary>
        /// Only goes one way, from value to text. Any value that is not handled is dealt with by
        /// the implementation.
        /// </summary>
        string Format(object value);
    }
}
