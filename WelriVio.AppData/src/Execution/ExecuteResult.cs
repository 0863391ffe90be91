/*
 * Carries the outcome of one executed step: a value, an exception, or a shared sentinel, plus
 * flags that tell the caller to return or to break. Shared static instances stand for fixed
 * answers such as OK or TRUE. Is compares by value, so a newly built result holding the same
 * string matches them. A result counts as failed when it stores an exception or is the Offline
 * sentinel, and CheckFailure turns either case into a thrown AggregateException.
 */
using WelriVio.AppData.Execution.Procedures;
using System;

namespace WelriVio.AppData.Execution
{
    public sealed class ExecuteResult
    {
        public static readonly ExecuteResult Ok = new ExecuteResult("OK");
        public static readonly ExecuteResult Cancel = new ExecuteResult("CANCEL");
        public static readonly ExecuteResult Yes = new ExecuteResult("YES");
        public static readonly ExecuteResult No = new ExecuteResult("NO");
        public static readonly ExecuteResult True = new ExecuteResult("TRUE");
        public static readonly ExecuteResult False = new ExecuteResult("FALSE");
        public static readonly ExecuteResult None = new ExecuteResult(null);

        /// <summary>
        /// Offline has the same null Value as None, so Is cannot tell them apart; only IsOffline,
        /// which compares by reference, identifies it.
        /// </summary>
        public static readonly ExecuteResult Offline = new ExecuteResult(null);

        public bool Failed => IsOffline || Exception != null;
        public Exception Exception { get; }
        public object Value { get; }
        public bool Returning { get; }
        public bool IsOffline => ReferenceEquals(this, Offline);
        public bool ShouldBreak { get; }

        public ExecuteResult(object value)
        {
            Value = value;
        }

        public ExecuteResult(object value, bool returning, bool shouldBreak = false)
        {
            Value = value;
            Returning = returning;
            ShouldBreak = shouldBreak;
        }

        public ExecuteResult(Exception exception)
        {
            // Only one level is unwrapped: an AggregateException with an inner exception is stored
            // as that inner exception. An AggregateException without an inner exception is stored
            // unchanged.
            if (exception is AggregateException greatEx && greatEx.InnerException != null)
            {
                exception = greatEx.InnerException;
            }

            Exception = exception;
        }

        public void CheckFailure()
        {
            if (Failed)
            {
                // For Offline, Exception is null, so the thrown AggregateException has no inner
                // exception.
                throw Exception != null ? new AggregateException(Exception) : new AggregateException();
            }
        }

        public bool Is(ExecuteResult result)
        {
            // Uses object.Equals on the values, so None.Is(Offline) is true, and a result built
            // with the value "YES" matches Yes.
            return Equals(Value, result.Value);
        }

        public static bool IsUserError(Exception ex)
        {
            // Walks down nested AggregateException layers through InnerException; for example
            // Aggregate(Aggregate(ProcedureErrorException)) returns true.
            if (ex is ProcedureErrorException)
            {
                return true;
            }

            if (ex is AggregateException ag)
            {
                var inner = ag.InnerException;
                if (inner != null)
                {
                    return IsUserError(inner);
                }
            }

            return false;
        }
    }
}
