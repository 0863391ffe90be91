using System;
using System.Collections.Generic;

namespace WelriVio.Data
{
    /// <summary>
    /// Extensions for the model table.
    /// </summary>
    public static class TableExtensions
    {
        /// <summary>
        /// Adds a range of rows to be inserted on submit.
        /// </summary>
        /// <typeparam name="T">The type of row in the database table.</typeparam>
        /// <param name="table">The typed model table.</param>
        /// <param name="rows">The rows to insert.</param>
        public static void InsertAllOnSubmit<T>(this Table<T> table, IEnumerable<T> rows)
        {
            // A null table throws even when rows is null. A null rows collection queues nothing.
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (rows != null)
            {
                foreach (var row in rows)
                {
                    // Rows are queued one at a time. If one throws, for example a null row or one
                    // tracked with another action, the rows before it stay queued.
                    table.InsertOnSubmit(row);
                }
            }
        }

        /// <summary>
        /// Removes a range of rows logically.
        /// </summary>
        /// <typeparam name="T">The type of row in the database table.</typeparam>
        /// <param name="table">The typed model table.</param>
        /// <param name="rows">The rows to delete.</param>
        public static void DeleteAllOnSubmit<T>(this Table<T> table, IEnumerable<T> rows)
        {
            // Deletes with no projection.
            DeleteAllOnSubmit(table, null, rows);
        }

        /// <summary>
        /// Removes a range of rows logically.
        /// </summary>
        /// <typeparam name="T">The type of row in the database table.</typeparam>
        /// <param name="table">The typed model table.</param>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the deletion is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="rows">The rows to delete.</param>
        public static void DeleteAllOnSubmit<T>(this Table<T> table, string projectionName, IEnumerable<T> rows)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (rows != null)
            {
                foreach (var row in rows)
                {
                    // As with inserts, a failing row leaves the earlier rows queued for delete.
                    table.DeleteOnSubmit(projectionName, row);
                }
            }
        }
    }
}
