// Stand-in for IQToolkit's QueryExecutor, QueryCommand and FieldReader: what an executor runs and how it hands each row's fields to a projector.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IQToolkit.Data.Common
{
    public abstract class QueryExecutor
    {
        public abstract int RowsAffected { get; }
        public abstract object Convert(object value, Type type);
        public abstract IEnumerable<T> Execute<T>(QueryCommand query, Func<FieldReader, T> fnProjector, object[] paramValues);
        public abstract IEnumerable<int> ExecuteBatch(QueryCommand query, IEnumerable<object[]> paramSets, int batchSize, bool stream);
        public abstract IEnumerable<T> ExecuteBatch<T>(QueryCommand query, IEnumerable<object[]> paramSets, Func<FieldReader, T> fnProjector, int batchSize, bool stream);
        public abstract IEnumerable<T> ExecuteDeferred<T>(QueryCommand query, Func<FieldReader, T> fnProjector, object[] paramValues);
        public abstract int ExecuteCommand(QueryCommand query, object[] paramValues);
    }

    public class QueryParameter
    {
        /// <summary>
        /// A parameter here carries only a name and a .NET type, while IQToolkit's QueryParameter
        /// also takes the parameter's QueryType.
        /// </summary>
        public QueryParameter(string valueName, Type valueType)
        {
            ValueName = valueName;
            ValueType = valueType;
        }

        public string ValueName { get; }
        public Type ValueType { get; }
    }

    public class QueryCommand
    {
        public QueryCommand(string commandText, IEnumerable<QueryParameter> parameters)
        {
            CommandText = commandText;
            Parameters = new ReadOnlyCollection<QueryParameter>((parameters ?? Enumerable.Empty<QueryParameter>()).ToList());
        }

        public string CommandText { get; }
        public ReadOnlyCollection<QueryParameter> Parameters { get; }
    }

    /// <summary>
    /// Reads the fields of the current row. ReadValue gives a database null as the type's default
    /// and reads the common types with their own getters; any other type (enums, bool, byte[])
    /// goes through GetValue, which the executor converts.
    /// </summary>
    public abstract class FieldReader
    {
        private int _fieldCount;

        protected abstract int FieldCount { get; }
        protected abstract Type GetFieldType(int ordinal);
        protected abstract bool IsDBNull(int ordinal);
        protected abstract T GetValue<T>(int ordinal);
        protected abstract DateTime GetDateTime(int ordinal);
        protected abstract decimal GetDecimal(int ordinal);
        protected abstract double GetDouble(int ordinal);
        protected abstract Guid GetGuid(int ordinal);
        protected abstract short GetInt16(int ordinal);
        protected abstract int GetInt32(int ordinal);
        protected abstract long GetInt64(int ordinal);
        protected abstract string GetString(int ordinal);

        protected void Init()
        {
            _fieldCount = FieldCount;
        }

        public T ReadValue<T>(int ordinal)
        {
            if (ordinal < 0 || ordinal >= _fieldCount)
                throw new ArgumentOutOfRangeException(nameof(ordinal));
            if (IsDBNull(ordinal))
                return default(T);
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
                return (T)(object)GetString(ordinal);
            if (type == typeof(int))
                return (T)(object)GetInt32(ordinal);
            if (type == typeof(long))
                return (T)(object)GetInt64(ordinal);
            if (type == typeof(short))
                return (T)(object)GetInt16(ordinal);
            if (type == typeof(double))
                return (T)(object)GetDouble(ordinal);
            if (type == typeof(decimal))
                return (T)(object)GetDecimal(ordinal);
            if (type == typeof(DateTime))
                return (T)(object)GetDateTime(ordinal);
            if (type == typeof(Guid))
                return (T)(object)GetGuid(ordinal);
            return GetValue<T>(ordinal);
        }
    }
}
