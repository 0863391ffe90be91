/*
 * Exception for a value a variable may not hold, keeping both on the exception for handlers to
 * read.
 */
using System;

namespace Weltador.Cloud.Client.Exceptions
{
   public class UnsupportedValueException : Exception
    {
        public UnsupportedValueException(string message, object value, string variable) :
            base(message)
        {
            this.Value = value;
            this.Variable = variable;
        }

        /// <summary>
        /// Builds the message from both arguments: value 5 with variable "mode" gives "Unsupported
        /// Value '5' in 'mode'".
        /// </summary>
        public UnsupportedValueException(object value, string variable) :
            this(String.Format("Unsupported Value '{0}' in '{1}'", value, variable), value, variable)
        {
        }
        
        public object Value { get; private set; }
        public string Variable { get; private set; }
    }
}
