/*
 * Defines the exception type that the expression code throws for failures such as an unsupported
 * method call, with the usual three constructors.
 */
using System;

namespace WelriVio.AppData.Expressions
{
   public class ExpressionException : Exception
   {
        public ExpressionException()
        {
        }

        public ExpressionException(string message) : base(message)
        {
        }

        public ExpressionException(string message, Exception innerException) : base(message, innerException)
        {
        }
   }
}
