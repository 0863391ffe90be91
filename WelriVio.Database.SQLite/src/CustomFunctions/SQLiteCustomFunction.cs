/*
 * Base for SQL scalar functions implemented in C#, with a factory that builds one instance of each
 * date-time function. Register passes the name, argument count and determinism flag to
 * sqlite3_create_function with Execute as the callback, and returns SQLite's result code. When
 * SQLite invokes the function, Execute forwards to the subclass's OnExecute and reports any thrown
 * exception as the call's SQL error, using its message.
 */
using SQLitePCL;
using System;
using System.Collections.Generic;

namespace WelriVio.Database.SQLite.CustomFunctions
{
    abstract class SQLiteCustomFunction
    {
        public static IReadOnlyCollection<SQLiteCustomFunction> CreateFunctions()
        {
            return new List<SQLiteCustomFunction>()
            {
                // Date functions
                new DateTimeAddYears(),
                new DateTimeAddMonths(),
                new DateTimeAddDays(),
                new DateTimeAddHours(),
                new DateTimeAddMinutes(),
                new DateTimeAddSeconds(),
                new DateTimeDate(),
                new DateTimeTime(),
                new DateTimeFormat(),
            };
        }

        public string Name { get; }
        public bool Deterministic { get; }
        public int ArgCount { get; }

        public SQLiteCustomFunction(string name, bool deterministic, int argCount)
        {
            // Empty names are rejected too, both as ArgumentNullException.
            if (string.IsNullOrEmpty(name)) { throw new ArgumentNullException(nameof(name)); }

            this.Name = name;
            this.Deterministic = deterministic;
            this.ArgCount = argCount;
        }

        protected abstract void OnExecute(sqlite3_context ctx, sqlite3_value[] args);

        internal int Register(sqlite3 db)
        {
            // A deterministic function lets SQLite reuse or factor out calls with equal arguments;
            // otherwise no flags are set.
            int flags = Deterministic ? raw.SQLITE_DETERMINISTIC : 0;
            return raw.sqlite3_create_function(
                db,
                this.Name,
                this.ArgCount,
                flags,
                null,
                this.Execute
            );
        }

        private void Execute(sqlite3_context ctx, object user_data, sqlite3_value[] args)
        {
            try
            {
                this.OnExecute(ctx, args);
            }
            catch (Exception ex)
            {
                raw.sqlite3_result_error(ctx, ex.Message);
            }
        }
    }
}
