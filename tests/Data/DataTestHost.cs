/*
 * Sets up a real SQLite user database through the app's own controller and builds the app's
 * DataHandler over it. The user and permissions are interface stubs, and priorities come from a
 * fixed map. Each host takes its own database id, removes any leftover database under that id,
 * creates and logs into a fresh one, and deletes it again in Dispose. Insert saves rows and then
 * refreshes the execution-instance filter; InsertWorkTask uses Insert to add the four linked rows
 * of one work task.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Services;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Tests.Framework;

namespace Weltador.Mobile.MWorkOrder.Tests.Data
{
    /// <summary>
    /// A real SQLite database with the app's tables, opened through the app's own controller, and
    /// a data handler over it for the user ALAIN.
    /// </summary>
    internal sealed class DataTestHost : IDisposable
    {
        public const string UserId = "ALAIN";
        /// <summary>
        /// Shared by all hosts in the process. Interlocked.Increment hands out 7301, 7302 and so
        /// on, so hosts created in parallel never share a database.
        /// </summary>
        private static int _nextId = 7300;
        private readonly int _id;

        public DataTestHost()
        {
            FrameworkTestHost.EnsurePlatform();
            _id = System.Threading.Interlocked.Increment(ref _nextId);
            Db = new AppsTestDatabase();
            // Ids restart at the same value in every process, so a database left by an earlier run
            // is removed before a new one is created.
            Db.DeleteDatabase(_id);
            Db.CreateDatabaseForUser(_id, UserId, "secret");
            Db.Login(_id, UserId, "secret");
            // The user stub answers these four properties from the dictionary and every other
            // member with its default.
            User = Stub<IUser>(new Dictionary<string, object>
            {
                ["UserId"] = UserId, ["EmployeeNo"] = "E1", ["Company"] = "C1", ["Contract"] = "S1"
            });
            // With no values, every permission reads as false or null.
            Permissions = Stub<IAppPermissions>(new Dictionary<string, object>());
            Priorities = new HighLowPriorities();
            Filter = new ExecutionInstanceFilter(Db, Priorities);
            Handler = new DataHandler(null, Db, FrameworkTestHost.Logger, Permissions, User, Priorities, Filter);
            // Makes company C1's site S1 an allowed site; InsertWorkTask gives its rows the same
            // site and company.
            Insert(new MobileUserAllowedSiteRow { Contract = "S1", Company = "C1" });
        }

        public AppsTestDatabase Db { get; }
        public IUser User { get; }
        public IAppPermissions Permissions { get; }
        public IPriorities Priorities { get; }
        public ExecutionInstanceFilter Filter { get; }
        public DataHandler Handler { get; }

        /// <summary>
        /// Inserts the rows in one context and saves them.
        /// </summary>
        public void Insert(params RowBase[] rows)
        {
            // All rows go into one context and one SubmitChanges, and each row picks its table by
            // its run-time type.
            var ctx = Db.CreateDataContext();
            foreach (var row in rows)
            {
                ctx.GetTable(row.GetType()).InsertOnSubmit(row);
            }
            ctx.SubmitChanges(false);
            // The filter is refreshed after each save, so tests need not do it themselves.
            Filter.Refresh();
        }

        /// <summary>
        /// A work task of the user: task, work order, mobile work order and execution instance.
        /// </summary>
        public void InsertWorkTask(long taskSeq, DateTime? allocatedStart, string priorityId = null,
            JtExecutionInstanceStates state = JtExecutionInstanceStates.Accepted)
        {
            // The work order number is taskSeq times ten and is shared by the work order, task and
            // mobile work order rows, so taskSeq 4 gives work order 40. The execution instance is
            // number 1 of the task, and its resource activity sequence equals taskSeq.
            Insert(new ActiveWorkOrderRow { WoNo = taskSeq * 10, Contract = "S1", Company = "C1" },
                new JtTaskRow { TaskSeq = taskSeq, WoNo = taskSeq * 10, PriorityId = priorityId, Site = "S1", Company = "C1", Description = "Task " + taskSeq },
                new MobileWorkOrderRow { MobileWorkOrderSeq = taskSeq, UserId = UserId, TaskSeq = taskSeq, WoNo = taskSeq * 10, ExecutionInstanceSeq = 1, AssignmentType = MobileAssignmentType.Allocated },
                new JtExecutionInstanceRow { TaskSeq = taskSeq, ExecutionInstanceSeq = 1, AllocatedStart = allocatedStart, Objstate = state, ResourceActivitySeq = taskSeq, VisitId = 1 });
        }

        public void Dispose()
        {
            Db.Disconnect();
            // The database is closed first, then removed under this host's id.
            Db.DeleteDatabase(_id);
        }

        private static T Stub<T>(IDictionary<string, object> values)
        {
            // DispatchProxy builds a class that implements T and sends its calls to a ValueProxy;
            // Values is set right after, before any call.
            var stub = DispatchProxy.Create<T, ValueProxy>();
            ((ValueProxy)(object)stub).Values = values;
            return stub;
        }

        /// <summary>
        /// Answers a property from the given values, and anything else with its type's default.
        /// </summary>
        public class ValueProxy : DispatchProxy
        {
            public IDictionary<string, object> Values { get; set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // A getter's name loses its get_ prefix, so get_UserId is looked up as UserId; any
                // other method is looked up by its own name.
                var name = targetMethod.Name.StartsWith("get_", StringComparison.Ordinal) ? targetMethod.Name.Substring(4) : targetMethod.Name;
                if (Values.TryGetValue(name, out var value))
                    return value;
                var type = targetMethod.ReturnType;
                // A name with no value gives a value type's default, or null for reference types
                // and void, since no instance of void can be made.
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        /// <summary>
        /// Priority "1" is high and "3" low; any other priority is medium.
        /// </summary>
        private sealed class HighLowPriorities : IPriorities
        {
            public IEnumerable<string> High => new[] { "1" };
            public IEnumerable<string> Low => new[] { "3" };
            public void Refresh() { }
            /// <summary>
            /// Any id other than "1" or "3", null included, maps to Medium.
            /// </summary>
            public PriorityCategory MapCategory(string priorityId) =>
                priorityId == "1" ? PriorityCategory.High : priorityId == "3" ? PriorityCategory.Low : PriorityCategory.Medium;
        }
    }

    internal sealed class AppsTestDatabase : DatabaseController<AppsDataContext>, IAppsDataContextProvider
    {
        public AppsTestDatabase() : base(FrameworkTestHost.Logger, new LocalisedStrings())
        {
        }

        protected override AppsDataContext OnCreateDataContext(DbInternal dbInternal) => new AppsDataContext(dbInternal);
        protected override string GetAppVersion() => "1.0";
        protected override string GetSchemaVersion() => "4.10.0";
    }
}
