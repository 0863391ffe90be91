/*
 * Adapts a DbInternal database to the IQToolkit entity provider and hands query execution to an
 * Executer. It tracks the one DbCommand currently in use in _command. CommandF and TransactionF
 * reuse that command when a call is nested inside another, so inner work shares the outer
 * connection and, where one exists, its transaction. Otherwise they ask the database for a fresh
 * command and record it through SaveCommand for the duration of the call. Executing and
 * ExecutingTransaction report that state so the executor can choose between buffered and deferred
 * results.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit;
using WelriVio.Database;

namespace WelriVio.Data
{
    /// <summary>
    /// A LINQ IQueryProvider that services type.Query{T} the returns IQToolkit.IEntitySet{T}
    /// </summary>
	internal class DbEntityProvider : EntityProvider, IMapEnumeration, IDbEntityProvider
    {
        private readonly DbInternal _db;
        /// <summary>
        /// Command of the call in progress, or null when no CommandF or TransactionF call is
        /// active; set and cleared by SaveCommand and by the nested-transaction branch of
        /// TransactionF.
        /// </summary>
        private DbCommand _command;

        /// <summary>
        /// Constructs an EntityProvider given a database, a model and a query language
        /// </summary>
		public DbEntityProvider(DbInternal db, IMetaModel model, QueryLanguage language)
            : base(model, language)
        {
			if (db == null)
				throw new ArgumentNullException(nameof(db));
            // A database without a mapping source is rejected because GetEnumeration reads from
            // it.
            if (db.MappingSource == null)
				throw new ArgumentOutOfRangeException(nameof(db));

			_db = db;
		}

		public SqlBuilder Builder
		{
			get { return _db.Factory.Builder; }
		}

		public IMetaEnumeration GetEnumeration(Type enumType)
		{
			return _db.MappingSource.GetEnumeration(enumType);
		}

		protected override QueryExecutor CreateExecutor()
        {
            return new Executer(this);
        }

        public override T CommandF<T>(Func<DbCommand, T> func)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));

            // Nested call: run on the outer command so the work joins its connection and any
            // transaction.
            if (_command != null)
                return func(_command);

            return _db.CommandF(cmd => SaveCommand(cmd, func));
        }

        public override T TransactionF<T>(Func<DbCommand, T> func)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));

            if (_command == null)
            {
                return _db.TransactionF(cmd => SaveCommand(cmd, func));
            }
            else if (_command.Transaction != null)
            {
                return func(_command);
            }
            else
            {
                // The outer command has no transaction, so one is opened on its connection. A
                // transactional command is swapped into _command while func runs, so nested calls
                // see it, and the outer command is restored even if func throws. Commit only
                // happens when func returns normally.
                var connection = _command.Connection;
                using (var transaction = connection.BeginTransaction())
                {
                    T result;
                    using (var cmd = connection.CreateCommand(transaction))
                    {
                        var cmdOld = _command;
                        _command = cmd;
                        try
                        {
                            result = func(cmd);
                        }
                        finally
                        {
                            _command = cmdOld;
                        }
                    }
                    transaction.Commit();
                    return result;
                }
            }
        }

        public IEnumerable<T> CommandDeferred<T>(Func<DbCommand, IEnumerable<T>> func)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));

            return _db.CommandDeferred(func);
        }

        public override bool Executing()
        {
            return _command != null;
        }

        public override bool ExecutingTransaction()
        {
            var cmd = _command;
            return cmd != null && cmd.Transaction != null;
        }

        private T SaveCommand<T>(DbCommand cmd, Func<DbCommand, T> func)
        {
            if (cmd == null)
                throw new ArgumentNullException(nameof(cmd));
            if (func == null)
                throw new ArgumentNullException(nameof(func));

            _command = cmd;
            try
            {
                return func(cmd);
            }
            finally
            {
                _command = null;
            }
        }
    }
}
