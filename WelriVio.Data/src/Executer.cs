/*
 * Runs IQToolkit query commands against the database behind a DbEntityProvider and turns each
 * result row into objects through a projector reading a DbFieldReader. Every public method asks
 * the provider for a plain or transactional command, fills it through SetCommand, and runs it.
 * Execute and the batch methods copy results into a list or array before returning unless
 * streaming is chosen. ExecuteDeferred reads lazily through the provider's deferred command.
 * Convert is the shared value coercion that DbFieldReader.GetValue applies to each column value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IQToolkit;
using IQToolkit.Data;
using WelriVio.Database;
using WelriVio.Utility;
using IQToolkit.Data.Common;
using IQToolkit.Utils;
using QueryExecutor = IQToolkit.Data.Common.QueryExecutor;

namespace WelriVio.Data
{
	internal class Executer : QueryExecutor
	{
		private DbEntityProvider _provider;
		/// <summary>
		/// Rows affected by the last ExecuteCommand call or by the most recently executed batch
		/// statement.
		/// </summary>
		private int _rowsAffected;

		public Executer(DbEntityProvider provider)
		{
			_provider = provider;
		}

		public EntityProvider Provider
		{
			get { return _provider; }
		}

		public override int RowsAffected
		{
			get { return _rowsAffected; }
		}

		public override object Convert(object value, Type type)
		{
			// Null is mapped before the nullable wrapper is stripped, so the requested type itself
			// decides the default.
			if (value == null)
			{
				return TypeHelper.GetDefault(type);
			}

			// Nullable targets are compared by their underlying type, so an int read for an int?
			// is returned unchanged.
			type = TypeHelper.GetNonNullableType(type);
			Type vtype = value.GetType();

			if (type != vtype)
			{
				if (type.GetTypeInfo().IsEnum)
				{
					// Enums stored as strings go through the model's enumeration mapping. Numeric
					// values are first converted to the enum's underlying type: a long 3 for an
					// int-backed enum becomes int 3 and then the enum member with value 3.
					if (vtype == typeof(string))
					{
						var enumeration = _provider.GetEnumeration(type);
						return EnumerationHelper.LocalValue(enumeration, (string)value);
					}
					else
					{
						Type etype = Enum.GetUnderlyingType(type);
						if (etype != vtype)
						{
							value = System.Convert.ChangeType(value, etype, System.Globalization.CultureInfo.InvariantCulture);
						}

						return Enum.ToObject(type, value);
					}
				}
				// Integer timestamps and string GUIDs get dedicated converters; any other mismatch
				// falls back to Convert.ChangeType with the invariant culture.
				if (type == typeof(DateTime) && vtype == typeof(long))
				{
					return ObjectConverter.ToDateTime((long)value);
				}
				if (type == typeof(Guid) && vtype == typeof(string))
				{
					return ObjectConverter.ToGuid((string)value);
				}
				return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			return value;
		}

        public override IEnumerable<T> Execute<T>(QueryCommand query, Func<FieldReader, T> fnProjector, object[] paramValues)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));
            if (fnProjector == null)
                throw new ArgumentNullException(nameof(fnProjector));

            return _provider.CommandF(cmd => Execute(cmd, query, fnProjector, paramValues));
        }
        
		private IEnumerable<T> Execute<T>(
            DbCommand cmd, QueryCommand query, Func<FieldReader, T> fnProjector, object[] paramValues)
        {
			// Rows are buffered into a list because the reader is disposed before this method
			// returns, so every row must be projected while it is open.
			ICollection<T> result = new List<T>();

            SetCommand(cmd, query, paramValues, false);
			using (var reader = cmd.ExecuteReader())
			{
				var freader = new DbFieldReader(this, reader);
				while (reader.Read())
				{
					GetValue(fnProjector, result, freader);
				}
			}
			return result.AsEnumerable();
		}

		private static void GetValue<T>(Func<FieldReader, T> fnProjector, ICollection<T> result, DbFieldReader freader)
        {
            result.Add(fnProjector(freader));
		}

		public override IEnumerable<int> ExecuteBatch(QueryCommand query, IEnumerable<object[]> paramSets, int batchSize, bool stream)
		{
			if (query == null)
				throw new ArgumentNullException(nameof(query));
			if (paramSets == null)
				throw new ArgumentNullException(nameof(paramSets));

			// Deferral is only chosen when an outer transaction is already active; otherwise Wrap
			// runs every statement inside TransactionF by copying the results to an array.
			bool defer = stream && _provider.ExecutingTransaction();
            return _provider.TransactionF(cmd => Wrap(() => ExecuteBatch(cmd, query, paramSets), defer));
		}

		private IEnumerable<int> ExecuteBatch(DbCommand cmd, QueryCommand query, IEnumerable<object[]> paramSets)
		{
			// The first call sets the text and creates the parameters once. Each parameter set
			// then only overwrites values by position, so every set must hold one value per query
			// parameter in the same order.
			SetCommand(cmd, query, null, false);

			foreach (var values in paramSets)
			{
				SetCommand(cmd, query, values, true);
				_rowsAffected = cmd.ExecuteNonQuery();
				yield return _rowsAffected;
			}
		}

		public override IEnumerable<T> ExecuteBatch<T>(
            QueryCommand query, IEnumerable<object[]> paramSets, Func<FieldReader, T> fnProjector, int batchSize, bool stream)
		{
			if (query == null)
				throw new ArgumentNullException(nameof(query));
			if (paramSets == null)
				throw new ArgumentNullException(nameof(paramSets));
			if (fnProjector == null)
				throw new ArgumentNullException(nameof(fnProjector));

			bool defer = stream && _provider.Executing();
			return _provider.CommandF(
                cmd => Wrap(() => ExecuteBatch(cmd, query, paramSets, fnProjector), defer));
		}

        private IEnumerable<T> ExecuteBatch<T>(DbCommand cmd, QueryCommand query, IEnumerable<object[]> paramSets, Func<FieldReader, T> fnProjector)
        {
            SetCommand(cmd, query, null, false);
            
            foreach (var values in paramSets)
            {
                SetCommand(cmd, query, values, true);
                using (var reader = cmd.ExecuteReader())
                {
                    var fReader = new DbFieldReader(this, reader);
                    // Each parameter set yields exactly one item, the projection of its first row
                    // or default(T) when no row comes back, so the output stays aligned with the
                    // input sets.
                    if (reader.Read())
                    {
                        yield return fnProjector(fReader);
                    }
                    else
                    {
                        yield return default(T);
                    }
                }
            }
        }

		public override IEnumerable<T> ExecuteDeferred<T>(
            QueryCommand query, Func<FieldReader, T> fnProjector, object[] paramValues)
		{
            if (query == null)
                throw new ArgumentNullException(nameof(query));
            if (fnProjector == null)
                throw new ArgumentNullException(nameof(fnProjector));

            // Throws when the provider is already running a command; deferred reads only start
            // outside any CommandF or TransactionF call.
            if (_provider.Executing())
			{
				throw new InvalidOperationException();
			}

			return _provider.CommandDeferred(cmd => ExecuteDeferred(cmd, query, fnProjector, paramValues));
		}

		private IEnumerable<T> ExecuteDeferred<T>(
            DbCommand cmd, QueryCommand query, Func<FieldReader, T> fnProjector, object[] paramValues)
        {
            SetCommand(cmd, query, paramValues, false);
			using (var reader = cmd.ExecuteReader())
			{
				var fReader = new DbFieldReader(this, reader);
				while (reader.Read())
				{
					yield return fnProjector(fReader);
				}
			}
		}

		public override int ExecuteCommand(QueryCommand query, object[] paramValues)
		{
            if (query == null)
                throw new ArgumentNullException(nameof(query));

            // The count is stored as well as returned so RowsAffected reflects this call.
            return _rowsAffected = _provider.TransactionF(cmd => ExecuteCommand(cmd, query, paramValues));
		}

		private static int ExecuteCommand(DbCommand cmd, QueryCommand query, object[] paramValues)
        {
			SetCommand(cmd, query, paramValues, false);
			return cmd.ExecuteNonQuery();
		}

		private static void SetCommand(DbCommand cmd, QueryCommand query, object[] paramValues, bool reuseParameters)
		{
			// With reuseParameters, the command text and parameters from an earlier call are kept
			// and only values are assigned by position. A null paramValues then leaves the
			// previous values in place.
			if (!reuseParameters)
				cmd.CommandText = query.CommandText;

            var count = query.Parameters.Count;
			if (count > 0)
			{
				if (reuseParameters)
				{
                    if (paramValues != null)
                    {
                        for (int i = 0; i < count; i++)
                            cmd.Parameters[i].Value = paramValues[i];
                    }
                }
				else
				{
					// Otherwise the parameters are rebuilt from the query definition, one per
					// position. A null paramValues creates them without values, as the batch
					// methods do before their first set.
					cmd.Parameters.Clear();
					for (int i = 0; i < count; i++)
					{
                        var row = query.Parameters[i];
                        var p = cmd.CreateParameter(row.ValueName, row.ValueType, i);
                        if (paramValues != null)
                        {
                            p.Value = paramValues[i];
                        }
						cmd.Parameters.Add(p);
					}
				}
			} 
		}

		/// <summary>
		/// Calls func immediately. If delayExecution is false, the sequence is enumerated into an
		/// array at once, running any lazy iterator inside the caller's command scope; otherwise it
		/// is wrapped in EnumerateOnce.
		/// </summary>
		private static IEnumerable<T> Wrap<T>(Func<IEnumerable<T>> func, bool delayExecution)
		{
			var result = func();
			if (delayExecution)
			{
				return new EnumerateOnce<T>(result);
			}
			return result.ToArray();
		}

		protected class DbFieldReader : FieldReader
		{
		    private readonly QueryExecutor executor;
			private readonly DbDataReader reader;

			public DbFieldReader(QueryExecutor executor, DbDataReader reader)
			{
				this.executor = executor;
			    this.reader = reader;
				Init();
			}

			protected override int FieldCount
			{
				get { return reader.FieldCount; }
			}

			protected override Type GetFieldType(int ordinal)
			{
				return reader.GetFieldType(ordinal);
			}

			protected override bool IsDBNull(int ordinal)
			{
				return reader.IsDBNull(ordinal);
			}

			/// <summary>
			/// Generic reads go through the executor's Convert, so the enum, timestamp and GUID
			/// coercions apply here; the typed getters below read the reader directly.
			/// </summary>
			protected override T GetValue<T>(int ordinal)
			{
			    return (T) executor.Convert(reader.GetValue(ordinal), typeof (T));
			}

			protected override DateTime GetDateTime(int ordinal)
			{
				return reader.GetDateTime(ordinal);
			}

			protected override decimal GetDecimal(int ordinal)
			{
				return reader.GetDecimal(ordinal);
			}

			protected override double GetDouble(int ordinal)
			{
				return reader.GetDouble(ordinal);
			}

			protected override Guid GetGuid(int ordinal)
			{
				return reader.GetGuid(ordinal);
			}

			protected override short GetInt16(int ordinal)
			{
				return reader.GetInt16(ordinal);
			}

			protected override int GetInt32(int ordinal)
			{
				return reader.GetInt32(ordinal);
			}

			protected override long GetInt64(int ordinal)
			{
				return reader.GetInt64(ordinal);
			}

			protected override string GetString(int ordinal)
			{
				return reader.GetString(ordinal);
			}
		}
	}
}
