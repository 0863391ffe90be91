/*
 * Wraps a provider factory and a connection string so that caller code runs against a fresh
 * connection on each call, optionally inside a transaction. The same wrapper also creates, builds,
 * drops or reports the status of the database. Each Command and Transaction method opens its own
 * connection and hands the caller a command. When the caller's code throws, the method logs the
 * exception and rethrows it, and the command and connection are disposed in every case.
 * InsertWithIdentity is a static helper that works on a command supplied by the caller: it tries
 * an update before an insert and can read back an identity value. NowUtc and Now give timestamps
 * truncated to hundredths of a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
    public class DbInternal
    {
        /// <summary>
        /// Drops sub-millisecond ticks and the last millisecond digit, so 12:00:05.987 becomes
        /// 12:00:05.980 (987 / 10 = 98, then 98 * 10 = 980); the constructor used leaves the Kind
        /// unspecified.
        /// </summary>
        public static DateTime NowUtc
        {
            get
            {
                var now = DateTime.UtcNow;
                var tenMsec = now.Millisecond / 10;
                return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, tenMsec * 10);
            }
        }

        /// <summary>
        /// Applies the same truncation as NowUtc, but to local time.
        /// </summary>
        public static DateTime Now
        {
            get
            {
                var now = DateTime.Now;
                var tenMsec = now.Millisecond / 10;
                return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, tenMsec * 10);
            }
        }

        /// <summary>
        /// Returns the identity value, or -1 when the spec has no identity column or the identity
        /// read yields null; the one command is reused for every statement, so its text changes as
        /// the method proceeds.
        /// </summary>
        public static long InsertWithIdentity(DbCommand command, IInsertSpec spec, SqlBuilder builder)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            if (spec == null) throw new ArgumentNullException(nameof(spec));
            if (builder == null) throw new ArgumentNullException(nameof(builder));

            var identity = -1L;

            // We need to do an update + conditional insert when upserting.
            // Upsert cannot be used when iserting with identity.
            var useUpsert = builder.SupportsUpsert && string.IsNullOrEmpty(spec.IdentityColumn);
            if (!useUpsert)
            {
                var update = spec.ToUpdate();
                // When ToUpdate yields null, the spec is not converted and goes straight to the
                // build below unchanged.
                if (update != null)
                {
                    builder.BuildSql(command, update);
                    // Any affected row counts as an existing record, and only zero affected rows
                    // falls through to the insert.
                    if (command.ExecuteNonQuery() > 0)
                    {
                        // The update was executed, now see if we need to read the identity.
                        // Note that this will break atomicity, so it may not be suitable
                        // in all situations.
                        if (!string.IsNullOrEmpty(spec.IdentityColumn))
                        {
                            // Selects the identity column from the same table with the update's
                            // where clause, so the result depends on that filter matching the
                            // updated row.
                            var query = SqlSpec.CreateSelect(
                                new ISelectColumnSpec[] { ColumnSpec.CreateSelect(spec.IdentityColumn) },
                                TableSpec.Create(spec.TableName),
                                where: update.Where);
                            builder.BuildSql(command, query);
                            var scalar = command.ExecuteScalar();
                            if (scalar != null)
                            {
                                identity = ObjectConverter.ToLong(scalar);
                            }
                        }

                        // Still -1 here when the spec has no identity column.
                        return identity;
                    }

                    // Converts the spec so that the statement built below is an insert.
                    spec = spec.ToInsert();
                }
            }

            builder.BuildSql(command, spec);

            if (!string.IsNullOrEmpty(spec.IdentityColumn))
            {
                // When the builder returns a separate identity statement, the insert runs alone
                // and that text replaces the command text before the scalar read; when the text is
                // empty, ExecuteScalar runs on the insert statement itself and its first value is
                // taken as the identity.
                var scopeCommandText = builder.ScopeIdentityCommand(spec);
                if (!string.IsNullOrEmpty(scopeCommandText))
                {
                    command.ExecuteNonQuery();
                    command.CommandText = scopeCommandText;
                }

                var scalar = command.ExecuteScalar();
                if (scalar != null)
                {
                    identity = ObjectConverter.ToLong(scalar);
                }
            }
            else
            {
                command.ExecuteNonQuery();
            }

            return identity;
        }

        /// <summary>
        /// Only the factory and the connection string are checked; the mapping source goes to each
        /// connection that GetConnection creates, and the logger receives errors from the Command
        /// and Transaction methods.
        /// </summary>
        public DbInternal(DbProviderFactory factory, string connectionString, MappingSource mappingSource, ILogger logger)
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));
            if (string.IsNullOrEmpty(connectionString)) throw new ArgumentNullException(nameof(connectionString));

            m_factory = factory;
            m_connectionString = connectionString;
            m_mappingSource = mappingSource;
            m_logger = logger;
        }

        public DbProviderFactory Factory => m_factory;
        public string ConnectionString => m_connectionString;
        public ILogger Logger => m_logger;
        public MappingSource MappingSource => m_mappingSource;

        /// <summary>
        /// Runs a stored procedure of a context and reads its rows at once. The local database
        /// keeps no procedures: each is a query over its context's tables.
        /// </summary>
        public IEnumerable<T> ExecuteProcedure<T>(Func<IEnumerable<T>> procedure)
        {
            if (procedure == null) throw new ArgumentNullException(nameof(procedure));
            return procedure().ToArray();
        }

        /// <summary>
        /// Opens a connection for this call only, and disposes the command and then the connection
        /// once func returns, so func must finish its reads before returning; a lazily built
        /// sequence belongs in CommandDeferred instead.
        /// </summary>
        public T CommandF<T>(Func<DbCommand, T> func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));

            using (var conn = GetConnection())
            {
                conn.Open();
                using var cmd = conn.CreateCommand();
                try
                {
                    return func(cmd);
                }
                catch (Exception exc)
                {
                    // A bare throw keeps the original stack trace after logging.
                    m_logger.Error(Strings.CommandFunctionError, exc.FormatXml());
                    throw;
                }
            }
        }

        /// <summary>
        /// As an iterator, this runs nothing until the first MoveNext; the connection opens then
        /// and stays open until the sequence is fully read or its enumerator is disposed.
        /// </summary>
        public IEnumerable<T> CommandDeferred<T>(Func<DbCommand, IEnumerable<T>> func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));

            using var conn = GetConnection();
            conn.Open();
            using var cmd = conn.CreateCommand();
            IEnumerator<T> enumerator;
            try
            {
                enumerator = func(cmd).GetEnumerator();
            }
            catch (Exception exc)
            {
                m_logger.Error(Strings.CommandFunctionError, exc.FormatXml());
                throw;
            }
            using (enumerator)
            {
                // MoveNext and Current sit in their own try because C# forbids yield return inside
                // a try block that has a catch clause; errors raised while reading are logged the
                // same way as errors from func.
                while (true)
                {
                    T t;
                    try
                    {
                        if (!enumerator.MoveNext())
                            break;
                        t = enumerator.Current;
                    }
                    catch (Exception exc)
                    {
                        m_logger.Error(Strings.CommandFunctionError, exc.FormatXml());
                        throw;
                    }
                    yield return t;
                }
            }
        }

        public void CommandA(Action<DbCommand> act)
        {
            if (act == null) throw new ArgumentNullException(nameof(act));

            // Reuses CommandF, so connection handling and error logging stay in one place.
            CommandF(cmd =>
            {
                act(cmd);
                return 0;    // Since C# doesn't let us specify void here... 
            });
        }

        /// <summary>
        /// Runs func with a command enlisted in a new transaction on a fresh connection.
        /// </summary>
        public T TransactionF<T>(Func<DbCommand, T> func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));

            using (var conn = GetConnection())
            {
                conn.Open();

                using (var tran = conn.BeginTransaction())
                {
                    T result;
                    using (var cmd = conn.CreateCommand(tran))
                    {
                        try
                        {
                            result = func(cmd);
                        }
                        catch (Exception exc)
                        {
                            m_logger.Error(Strings.TransactionFunctionError, exc.FormatXml());
                            throw;
                        }
                    }
                    // Commit is reached only when func returns without throwing; on an exception,
                    // the transaction is disposed without a commit.
                    tran.Commit();
                    return result;
                }
            }
        }

        public void TransactionA(Action<DbCommand> act)
        {
            if (act == null) throw new ArgumentNullException(nameof(act));

            TransactionF(cmd =>
            {
                act(cmd);
                return 0;    // Since C# doesn't let us specify void here... 
            });
        }

        /// <summary>
        /// The connection is not opened here before CreateDatabase, and a null model creates the
        /// database without building any schema.
        /// </summary>
        public void CreateDatabase(IMetaModel model)
        {
            using var conn = GetConnection();
            conn.CreateDatabase();
            if (model != null)
            {
                BuildDatabaseImpl(conn, model);
            }
        }

        public void BuildDatabase(IMetaModel model)
        {
            // Unlike CreateDatabase, this requires a model and opens the connection first.
            if (model == null) throw new ArgumentNullException(nameof(model));

            using var conn = GetConnection();
            conn.Open();
            BuildDatabaseImpl(conn, model);
        }

        private void BuildDatabaseImpl(DbConnection connection, IMetaModel model)
        {
            // A null or empty DDL list opens no transaction; otherwise all statements run in one
            // transaction, which is committed only after every statement has executed.
            var statements = m_factory.Builder.BuildDdl(model);
            if (statements != null && statements.Any())
            {
                using var tran = connection.BeginTransaction();
                using var cmd = connection.CreateCommand(tran);
                DdlStatement.Execute(cmd, statements);
                tran.Commit();
            }
        }

        public void DropDatabase()
        {
            using var conn = GetConnection();
            conn.DropDatabase();
        }

        /// <summary>
        /// Reads the status from a new connection that this method does not open, and disposes that
        /// connection afterwards.
        /// </summary>
        public DbStatus GetStatus()
        {
            using var conn = GetConnection();
            return conn.GetStatus();
        }

        /// <summary>
        /// Each call creates a new connection; the shown factory adds it to its tracked collection
        /// and throws ObjectDisposedException once that collection is null.
        /// </summary>
        protected DbConnection GetConnection() => m_factory.CreateConnection(m_connectionString, m_mappingSource);

        private string m_connectionString;
        private DbProviderFactory m_factory;
        private MappingSource m_mappingSource;
        private ILogger m_logger;
    }
}
