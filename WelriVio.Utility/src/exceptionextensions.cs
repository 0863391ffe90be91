/*
 * Extension helpers that dig the meaningful exception out of AggregateException wrappers and pass
 * exceptions to XmlHelper for formatting.
 */
#region Using directives

using System;

#endregion

namespace WelriVio.Utility
{
    public static class ExceptionExtensions
    {
        #region Methods

        /// <summary>
        /// Follows inner AggregateExceptions down the chain. For an aggregate wrapping an aggregate
        /// that wraps a TimeoutException, the result is the TimeoutException, and an aggregate with
        /// no inner exception is returned as is.
        /// </summary>
        public static Exception ExtractException(this AggregateException ex)
        {
            var inner = ex.InnerException as AggregateException;
            if (inner != null)
            {
                return ExtractException(inner);
            }

            if (ex.InnerException != null)
            {
                return ex.InnerException;
            }

            return ex;
        }

        /// <summary>
        /// Unwrapping first lets a cancellation inside task aggregates still count, and subclasses
        /// of OperationCanceledException count too.
        /// </summary>
        public static bool IsCancelledException (this Exception ex)
        {
            var aex = ex as AggregateException;
            if(aex != null)
            {
                ex = ExtractException(aex);
            }

            return ex is OperationCanceledException;
        }

        public static string FormatXml(this Exception ex)
        {
            return XmlHelper.Instance.FormatXml(ex, true, true);
        }

        public static string FormatXml(this Exception ex, bool indent = true, bool includeStackTrace = true)
        { 
            return XmlHelper.Instance.FormatXml(ex, indent, includeStackTrace);
        }
        #endregion
    }
}
