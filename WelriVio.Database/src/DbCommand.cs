/*
 * Runs SQL against a connection, with derived classes supplying the driver work through the Do*
 * methods and NewParameter. Setting CommandText or changing the parameter list only marks the
 * command as needing preparation. Each Execute* call then prepares first, traces the parameters
 * when TraceFlag is set, and runs the driver method. Any failure is logged with the command text
 * and rethrown. Readers from ExecuteReader stay tracked until a derived class reports them through
 * ReaderDisposed or the command is disposed, which disposes them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriVio.Localization;
using WelriVio.Utility;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.Database
{
    public abstract class DbCommand : IDisposable
    {
        /// <summary>
        /// Holds a DbParameterCollection, so every change to the list goes through its checks and
        /// marks the command for preparation.
        /// </summary>
        private IList<DbParameter> m_parameters;
        /// <summary>
        /// False at construction; set by NeedPrepare and cleared only after DoPrepare succeeds.
        /// </summary>
        private bool m_needPrepare;
        private string m_commandText;
        /// <summary>
        /// Readers opened by this command; the methods that read it treat null as disposed.
        /// </summary>
        private ICollection<DbDataReader> m_readers;

        public abstract DbConnection Connection { get; }
        public abstract DbTransaction Transaction { get; }

        public bool TraceFlag { get; set; }

        protected abstract bool DoPrepare();
        protected abstract int DoExecuteNonQuery();
        protected abstract DbDataReader DoExecuteReader(string sql);
        protected abstract object DoExecuteScalar();
        protected abstract DbParameter NewParameter(string id, TypeCode parameterCode, IMetaEnumeration enumeration, int valueIndex);
        protected abstract bool ValidateParameter(DbParameter parameter);

        public string CommandText
        {
            get { return m_commandText; }
            // The value is normalised first. Preparation is requested only when the normalised
            // text differs by ordinal comparison, so setting the same text again keeps the
            // prepared state.
            set
            {
                string newValue = NormaliseCommandText(value);
                if (!string.Equals(m_commandText, newValue))
                {
                    NeedPrepare();
                    m_commandText = newValue;
                }
            }
        }

        public IList<DbParameter> Parameters
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// Parameter list that keeps Ids unique regardless of case and lets the command validate
        /// each parameter before storing it. Every successful change calls NeedPrepare.
        /// </summary>
        private class DbParameterCollection : IList<DbParameter>
        {
            private IList<DbParameter> m_list;
            private DbCommand m_parent;

            public DbParameterCollection(DbCommand parent)
            {
                if (parent == null)
                    throw new ArgumentNullException("parent");
                m_parent = parent;
                m_list = new List<DbParameter>();
            }

            public int IndexOf(DbParameter item)
            {
                return m_list.IndexOf(item);
            }

            public void Insert(int index, DbParameter item)
            {
                if (item == null)
                    throw new ArgumentNullException("item");
                // A parameter "@ID" next to an existing "@id" is rejected with
                // ArgumentOutOfRangeException, as is one that ValidateParameter refuses.
                if (m_list.Any(x => string.Equals(x.Id, item.Id, StringComparison.OrdinalIgnoreCase)))
                    throw new ArgumentOutOfRangeException("item");
                if (!m_parent.ValidateParameter(item))
                    throw new ArgumentOutOfRangeException("item");
                m_list.Insert(index, item);
                m_parent.NeedPrepare();
            }

            public void RemoveAt(int index)
            {
                m_list.RemoveAt(index);
                m_parent.NeedPrepare();
            }

            public DbParameter this[int index]
            {
                get { return m_list[index]; }
                set
                {
                    if (value == null)
                        throw new ArgumentNullException("value");
                    // The duplicate check covers the whole list, including the entry at index, so
                    // replacing a parameter with one of the same Id throws.
                    if (m_list.Any(x => string.Equals(x.Id, value.Id, StringComparison.OrdinalIgnoreCase)))
                        throw new ArgumentOutOfRangeException("value");
                    if (!m_parent.ValidateParameter(value))
                        throw new ArgumentOutOfRangeException("value");
                    m_list[index] = value;
                    m_parent.NeedPrepare();
                }
            }

            public void Add(DbParameter item)
            {
                if (item == null)
                    throw new ArgumentNullException("item");
                if (m_list.Any(x => string.Equals(x.Id, item.Id, StringComparison.OrdinalIgnoreCase)))
                    throw new ArgumentOutOfRangeException("item");
                if (!m_parent.ValidateParameter(item))
                    throw new ArgumentOutOfRangeException("item");
                m_list.Add(item);
                m_parent.NeedPrepare();
            }

            public void Clear()
            {
                m_list.Clear();
                m_parent.NeedPrepare();
            }

            public bool Contains(DbParameter item)
            {
                return m_list.Contains(item);
            }

            public void CopyTo(DbParameter[] array, int arrayIndex)
            {
                m_list.CopyTo(array, arrayIndex);
            }

            public int Count
            {
                get { return m_list.Count; }
            }

            public bool IsReadOnly
            {
                get { return m_list.IsReadOnly; }
            }

            /// <summary>
            /// Preparation is requested only if something was actually removed.
            /// </summary>
            public bool Remove(DbParameter item)
            {
                var removed = m_list.Remove(item);
                if (removed)
                    m_parent.NeedPrepare();
                return removed;
            }

            public IEnumerator<DbParameter> GetEnumerator()
            {
                return m_list.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Maps the CLR type to a driver type code and asks the derived class for a parameter;
        /// nothing is added to Parameters here.
        /// </summary>
        public DbParameter CreateParameter(string id, Type parameterType, int valueIndex)
        {
            if (parameterType == null)
                throw new ArgumentNullException("parameterType");

            var connection = Connection;
            // A null Connection is treated as disposed.
            if (connection == null)
                throw new ObjectDisposedException("DbCommand");
            
            // cope with validating/mapping nullable enumeration types
            var validType = TypeHelper.GetNonNullableType(parameterType);
            var parameterCode = TypeHelper.ValidateDbType(validType);
            // Unknown and Null codes are refused, and enum types also need the connection's
            // EnumMapper.
            if ((parameterCode == TypeCode.Unknown) || (parameterCode == TypeCode.Null) ||
                ((parameterCode == TypeCode.Enum) && (connection.EnumMapper == null)))
                throw new ArgumentOutOfRangeException("parameterType");

            // For enums the mapper supplies the enumeration metadata passed to NewParameter; other
            // types pass null.
            var enumeration = (parameterCode == TypeCode.Enum) ? connection.EnumMapper.GetEnumeration(validType) : null;
            try
            {
                return NewParameter(id, parameterCode, enumeration, valueIndex);
            }
            catch (Exception ex)
            {
                // Driver failures are logged and rethrown unchanged.
                Logger.Error(Strings.NewParameterError, ex.FormatXml());
                throw;
            }
        }

        /// <summary>
        /// Prepares if needed, runs the statement and returns the driver's row count, tracing the
        /// count when TraceFlag is set.
        /// </summary>
        public int ExecuteNonQuery()
        {
            Prepare();
            if (TraceFlag)
                TraceParameters();
            int rowsAffected = -1;
            try
            {
                rowsAffected = DoExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // With tracing on, the parameters were already traced, so the log entry leaves out
                // the command; with tracing off it includes the text and parameter values.
                Logger.Error(Strings.ExecuteNonQueryError, (TraceFlag ? string.Empty : ToString(true)), ex.FormatXml());
                throw;
            }
            if (TraceFlag)
                Logger.Trace(Strings.TraceExecuteNonQuery, ObjectConverter.ToString(rowsAffected));
            return rowsAffected;
        }

        public DbDataReader ExecuteReader()
        {
            // Read into a local before the null check, so every later step uses the same
            // collection.
            var readers = m_readers;
            if (readers == null)
                throw new ObjectDisposedException("DbCommand");

            Prepare();
            if (TraceFlag)
                TraceParameters();
            DbDataReader reader = null;
            // With tracing off this is the command text with parameter values, used both for
            // DoExecuteReader and for the error log; with tracing on it is empty.
            var text = (TraceFlag ? string.Empty : ToString(true));
            try
            {
                reader = DoExecuteReader(text);
            }
            catch (Exception ex)
            {
                Logger.Error(Strings.ExecuteReaderError, text, ex.FormatXml());
                throw;
            }

            // Tracked so that Dispose can dispose readers that are still open.
            if (reader != null)
                readers.Add(reader);
            return reader;
        }

        public object ExecuteScalar()
        {
            Prepare();
            if (TraceFlag)
                TraceParameters();
            object returnValue = null;
            try
            {
                returnValue = DoExecuteScalar();
            }
            catch (Exception ex)
            {
                Logger.Error(Strings.ExecuteScalarError, (TraceFlag ? string.Empty : ToString(true)), ex.FormatXml());
                throw;
            }
            // A null result is traced with its own message instead of being formatted.
            if (TraceFlag)
            {
                if (returnValue != null)
                    Logger.Trace(Strings.TraceExecuteScalar, ObjectConverter.ToPrettyString(returnValue));
                else
                    Logger.Trace(Strings.TraceExecuteScalarNull);
            }
            return returnValue;
        }

        /// <summary>
        /// The parameter and reader collections are built here, so they exist before any derived
        /// constructor code runs.
        /// </summary>
        protected DbCommand(ILogger logger, bool traceFlag)
        {
            Logger = logger;
            TraceFlag = traceFlag;
            m_parameters = new DbParameterCollection(this);
            m_readers = new SynchronisedCollection<DbDataReader>();
        }

        /// <summary>
        /// The finalizer passes false, so tracked readers are disposed only through Dispose().
        /// </summary>
        ~DbCommand()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Derived readers report their disposal here so the command stops holding them; nothing
        /// happens when the collection is null.
        /// </summary>
        protected void ReaderDisposed(DbDataReader reader)
        {
            var readers = m_readers;
            if ((reader != null) && (readers != null))
                readers.Remove(reader);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                UsefulExtensions.ThreadSafeDisposeAll(ref m_readers);
        }

        /// <summary>
        /// Allows derived classes to normalise command text.
        /// </summary>
        protected virtual string NormaliseCommandText(string commandText)
        {
            return commandText;
        }

        protected virtual void NeedPrepare()
        {
            m_needPrepare = true;
        }

        /// <summary>
        /// DoPrepare runs only when something changed since the last preparation. The command text
        /// is traced only when DoPrepare returns true and tracing is on.
        /// </summary>
        private void Prepare()
        {
            if (m_needPrepare)
            {
                try
                {
                    // reprepare
                    if (DoPrepare() && TraceFlag)
                        Logger.Trace(ToString(false));
                }
                catch (Exception ex)
                {
                    Logger.Error(Strings.PrepareCommandError, ToString(false), ex.FormatXml());
                    throw;
                }
                // Cleared only after success, so a failed preparation is retried on the next
                // execute.
                m_needPrepare = false;
            }
        }

        /// <summary>
        /// Lets derived classes log a parameter that failed to bind; only a null parameter throws
        /// here.
        /// </summary>
        protected void BindParameterError(DbParameter parameter, Exception ex)
        {
            if (parameter == null)
                throw new ArgumentNullException("parameter");
            Logger.Error(Strings.BindParameterError, parameter.ToString(), ex.FormatXml());
        }

        protected ILogger Logger { get; private set; }

        /// <summary>
        /// Appends each parameter on its own line in list order; an empty list appends nothing.
        /// </summary>
        protected void WriteParameters(StringBuilder sb)
        {
            if (sb != null)
            {
                foreach (var parameter in m_parameters)
                {
                    sb.AppendLine();
                    sb.Append(parameter.ToString());
                }
            }
        }

        protected void TraceParameters()
        {
            var sb = new StringBuilder();
            WriteParameters(sb);
            // Nothing is traced when there are no parameters.
            if (sb.Length > 0)
                Logger.Trace(sb.ToString());
        }

        /// <summary>
        /// Default formatting only prints parameter values if (TraceFlag == true)
        /// otherwise just prints raw query.
        /// </summary>
        public override string ToString()
        {
            return ToString(TraceFlag);
        }
        
        /// <summary>
        /// Empty text gives an empty string. Otherwise the result is a leading newline, the text,
        /// and the parameters when traceFlag is true.
        /// </summary>
        public string ToString(bool traceFlag)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommandText))
            {
                sb.AppendLine();
                sb.Append(CommandText);
                if (traceFlag)
                    WriteParameters(sb);
            }
            return sb.ToString();
        }
    }
}
