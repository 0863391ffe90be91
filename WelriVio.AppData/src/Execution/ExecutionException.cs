/*
 * Exception type for execution failures, offering the standard empty, message, and
 * message-plus-inner constructors.
 */
using System;

namespace WelriVio.AppData.Execution
{
    public class ExecutionException : Exception
    {
        public ExecutionException()
        {
        }

        public ExecutionException(string message)
            : base(message)
        {
        }

        public ExecutionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
