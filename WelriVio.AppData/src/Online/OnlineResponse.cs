using System;

namespace WelriVio.AppData.Online
{
    /// <summary>
    /// The answer of a server call: a result, an error, or Offline when the server could not be
    /// reached.
    /// </summary>
    public sealed class OnlineResponse<T>
    {
        public static OnlineResponse<T> Offline { get; } = new OnlineResponse<T>();

        public T Result { get; }
        public Exception Exception { get; }
        public bool IsOffline => ReferenceEquals(this, Offline);

        private OnlineResponse()
        {
        }

        public OnlineResponse(T result)
        {
            Result = result;
        }

        public OnlineResponse(Exception exception)
        {
            Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        }

        public void CheckFailure()
        {
            if (IsOffline)
                throw new InvalidOperationException("The server could not be reached");
            if (Exception != null)
                throw new AggregateException(Exception);
        }
    }
}
