/*
 * Defines a small test schema of two server-mapped row types with their data context, and creates
 * fresh SQLite databases for any data context type. CreateDatabase loads the provider by its
 * assembly name and gives each call its own numbered file. It then creates the tables described by
 * the context's mapping model and returns the database handle.
 */
using System;
using System.Globalization;
using System.Threading;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Tests.Database
{
    public enum WorkState
    {
        Open,
        Started,
        Done
    }

    [Table]
    public class WorkItemRow : RemoteRow
    {
        private string _code;
        private string _description;
        private int _priority;
        private WorkState _state;

        public WorkItemRow() : base("work_item")
        {
        }

        /// <summary>
        /// Code must be set and is the row's primary key on the server side.
        /// </summary>
        [Column(Storage = "_code", Mandatory = true, ServerPrimaryKey = true)]
        public string Code { get => _code; set => SetProperty(ref _code, value); }

        [Column(Storage = "_description", Mandatory = true)]
        public string Description { get => _description; set => SetProperty(ref _description, value); }

        [Column(Storage = "_priority")]
        public int Priority { get => _priority; set => SetProperty(ref _priority, value); }

        [Column(Storage = "_state")]
        public WorkState State { get => _state; set => SetProperty(ref _state, value); }
    }

    [Table]
    public class WorkNoteRow : RemoteRow
    {
        private string _itemCode;
        private string _text;

        public WorkNoteRow() : base("work_note")
        {
        }

        [Column(Storage = "_itemCode")]
        public string ItemCode { get => _itemCode; set => SetProperty(ref _itemCode, value); }

        [Column(Storage = "_text")]
        public string Text { get => _text; set => SetProperty(ref _text, value); }
    }

    public class WorkContext : DataContext
    {
        public WorkContext(DbInternal db) : base(db)
        {
        }

        /// <summary>
        /// Each property returns the context's table for its row type.
        /// </summary>
        public Table<WorkItemRow> WorkItems => GetTable<WorkItemRow>();
        public Table<WorkNoteRow> WorkNotes => GetTable<WorkNoteRow>();
    }

    /// <summary>
    /// Creates a user database the way the database controller does: the provider loaded by its
    /// assembly name, a database_N.db file in the app's data folder, the schema from the context.
    /// </summary>
    internal static class DatabaseTestHost
    {
        public const string ProviderName = "WelriVio.Database.SQLite, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        /// <summary>
        /// Incremented with Interlocked, so the first call uses database 9001 and concurrent calls
        /// never share a file.
        /// </summary>
        private static int g_next;

        public static DbInternal CreateDatabase<T>() where T : DataContextBase
        {
            // The data folder is made ready first, because the connection string gives only a file
            // name.
            Bottom.FolderDataSource.Ensure();

            var factory = DbProviderFactory.Create(ProviderName, null);
            var id = 9000 + Interlocked.Increment(ref g_next);
            var connectionString = string.Format(CultureInfo.InvariantCulture, "Transaction Timeout=15;data source=database_{0}.db", id);
            var db = new DbInternal(factory, connectionString, new AttributeMappingSource(null, null, null), null);
            // The schema comes from the mapping model of T, so only the tables that T's mapping
            // describes are created.
            db.CreateDatabase(db.MappingSource.GetModel(typeof(T)));
            return db;
        }
    }
}
