/*
 * Wraps the abstract Do* hooks a provider implements: Read and FieldCount call their hook
 * directly, and every typed getter goes through Get, which adds the same error logging and
 * optional tracing. On failure the statement text and the exception formatted as XML are logged,
 * then throw rethrows the exception with its stack. Timing uses a Stopwatch only when TraceFlag
 * was set at construction.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using WelriVio.Database.Properties;
using WelriVio.Utility;

namespace WelriVio.Database
{
    /// <summary>
    /// Base forward-only reader around provider hooks. Every failure is logged with the statement
    /// text and rethrown unchanged; with TraceFlag set each read is traced with its time and value.
    /// </summary>
    public abstract class DbDataReader : IDisposable
    {
        /// <summary>
        /// Used only in error log entries, to show which statement failed.
        /// </summary>
        private readonly string m_sql;

        protected DbDataReader(ILogger logger, bool traceFlag, string sql)
        {
            Logger = logger;
            TraceFlag = traceFlag;
            m_sql = sql;
        }

        /// <summary>
        /// Runs only if Dispose was not called; overrides get disposing false and must not touch
        /// other managed objects then.
        /// </summary>
        ~DbDataReader()
        {
            Dispose(false);
        }

        protected ILogger Logger { get; private set; }

        protected bool TraceFlag { get; private set; }

        protected abstract bool DoRead();
        protected abstract int DoFieldCount();
        protected abstract Type DoGetFieldType(int i);
        protected abstract bool DoIsDBNull(int i);
        protected abstract object DoGetValue(int i);
        protected abstract bool DoGetBool(int i);
        protected abstract byte[] DoGetBytes(int i);
        protected abstract DateTime DoGetDateTime(int i);
        protected abstract decimal DoGetDecimal(int i);
        protected abstract double DoGetDouble(int i);
        protected abstract Guid DoGetGuid(int i);
        protected abstract short DoGetInt16(int i);
        protected abstract int DoGetInt32(int i);
        protected abstract long DoGetInt64(int i);
        protected abstract string DoGetString(int i);

        /// <summary>
        /// Moves to the next row; false once there is none.
        /// </summary>
        public bool Read()
        {
            // No Stopwatch is created unless tracing, so untraced reads pay nothing for timing.
            var watch = TraceFlag ? Stopwatch.StartNew() : null;
            bool result;
            try
            {
                result = DoRead();
            }
            catch (Exception ex)
            {
                Logger.Error(Resources.ReadError, m_sql, ex.FormatXml());
                throw;
            }
            // Only a successful read is traced; a failed one is logged as an error instead.
            if (watch != null)
                Logger.Trace(Resources.TraceReaderFunc, nameof(Read), Elapsed(watch));
            return result;
        }

        public int FieldCount
        {
            // Logged on failure like the getters, but never traced.
            get
            {
                try
                {
                    return DoFieldCount();
                }
                catch (Exception ex)
                {
                    Logger.Error(Resources.ReadCountError, m_sql, ex.FormatXml());
                    throw;
                }
            }
        }

        /// <summary>
        /// Each getter passes its own name so a trace line reads as the call, e.g. GetInt32(2).
        /// </summary>
        public Type GetFieldType(int i) => Get(nameof(GetFieldType), i, DoGetFieldType);
        public bool IsDBNull(int i) => Get(nameof(IsDBNull), i, DoIsDBNull);
        public object GetValue(int i) => Get(nameof(GetValue), i, DoGetValue);
        public bool GetBoolean(int i) => Get(nameof(GetBoolean), i, DoGetBool);
        public byte[] GetBytes(int i) => Get(nameof(GetBytes), i, DoGetBytes);
        public DateTime GetDateTime(int i) => Get(nameof(GetDateTime), i, DoGetDateTime);
        public decimal GetDecimal(int i) => Get(nameof(GetDecimal), i, DoGetDecimal);
        public double GetDouble(int i) => Get(nameof(GetDouble), i, DoGetDouble);
        public Guid GetGuid(int i) => Get(nameof(GetGuid), i, DoGetGuid);
        public short GetInt16(int i) => Get(nameof(GetInt16), i, DoGetInt16);
        public int GetInt32(int i) => Get(nameof(GetInt32), i, DoGetInt32);
        public long GetInt64(int i) => Get(nameof(GetInt64), i, DoGetInt64);
        public string GetString(int i) => Get(nameof(GetString), i, DoGetString);

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running a second, unmanaged-only Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base holds nothing to release; providers override this to free their native reader.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        private T Get<T>(string name, int i, Func<int, T> func)
        {
            // Example: tracing GetString(3) that returns "abc" in 1.2345 ms logs "GetString(3)",
            // "1.235 ms" and the value's pretty text.
            var watch = TraceFlag ? Stopwatch.StartNew() : null;
            T value;
            try
            {
                value = func(i);
            }
            catch (Exception ex)
            {
                Logger.Error(Resources.ReadFunctionError, m_sql, ex.FormatXml());
                throw;
            }
            if (watch != null)
            {
                var function = name + "(" + i.ToString(CultureInfo.InvariantCulture) + ")";
                // Only reference results such as GetValue, GetBytes, GetString or GetFieldType can
                // be null; value types always take the other branch.
                if (value == null)
                    Logger.Trace(Resources.TraceReaderFuncIndexNull, function, Elapsed(watch));
                else
                    Logger.Trace(Resources.TraceReaderFuncIndex, function, Elapsed(watch), ObjectConverter.ToPrettyString(value));
            }
            return value;
        }

        private static string Elapsed(Stopwatch watch)
        {
            // Up to three decimals with trailing zeros dropped: 2 ms gives "2 ms", 0.50049 ms
            // gives "0.5 ms".
            return watch.Elapsed.TotalMilliseconds.ToString("0.###", CultureInfo.InvariantCulture) + " ms";
        }
    }
}
