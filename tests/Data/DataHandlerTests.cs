/*
 * These tests exercise the work-order data handler against a database that each test seeds through
 * its own DataTestHost, disposed by the using block. Each test inserts rows such as work tasks,
 * steps, materials, pool rows, pictures, objects and causes, and then reads them back through
 * host.Handler, host.Filter or TimeReportHelper. The checks cover which rows a query selects, the
 * order they come in, and how values such as free stock, localized descriptions and clocking state
 * are worked out. One test uses no host and checks a row method directly.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Data
{
    /// <summary>
    /// xUnit runs test classes in the same named collection one after another, not in parallel, so
    /// these tests never overlap with the other "Framework" classes.
    /// </summary>
    [Collection("Framework")]
    public class DataHandlerTests
    {
        [Fact]
        public async Task WorkOrderListFollowsTheQuickFilters()
        {
            using (var host = new DataTestHost())
            {
                // Task 1 is due today at 09:00 with priority "1" and no state given, so its state
                // comes from InsertWorkTask's defaults.
                host.InsertWorkTask(1, DateTime.Today.AddHours(9), "1");
                // Task 2 is due tomorrow with priority "2" and work started, so it is the one task
                // outside ReadyToStart.
                host.InsertWorkTask(2, DateTime.Today.AddDays(1).AddHours(9), "2", JtExecutionInstanceStates.Workstarted);
                // Task 3 was due three days ago and has no priority, so it is the Overdue and
                // PriorityNone case.
                host.InsertWorkTask(3, DateTime.Today.AddDays(-3), null);

                // The helper sorts the task sequence numbers, so the asserts do not depend on the
                // order the handler returns rows in.
                async Task<long[]> List(WorkOrderFilter filter) =>
                    (await host.Handler.GetWorkTaskDataAsync(DataTestHost.UserId, ExecutionInstancesNavParam.FromFilter(filter)))
                        .Select(x => x.TaskSeq).OrderBy(x => x).ToArray();

                // With no filter, all three seeded tasks come back. This also shows that the date
                // and state filters below narrow the list rather than fetch other data.
                Assert.Equal(new long[] { 1, 2, 3 }, await List(WorkOrderFilter.All));
                Assert.Equal(new long[] { 1 }, await List(WorkOrderFilter.Today));
                Assert.Equal(new long[] { 2 }, await List(WorkOrderFilter.Tomorrow));
                // The timeline's Future column starts tomorrow (after Today).
                Assert.Equal(new long[] { 2 }, await List(WorkOrderFilter.Future));
                Assert.Equal(new long[] { 3 }, await List(WorkOrderFilter.Overdue));
                // The priority filters map "1" to High, "2" to Medium and a null priority to None.
                Assert.Equal(new long[] { 1 }, await List(WorkOrderFilter.PriorityHigh));
                Assert.Equal(new long[] { 2 }, await List(WorkOrderFilter.PriorityMedium));
                Assert.Equal(new long[] { 3 }, await List(WorkOrderFilter.PriorityNone));
                Assert.Equal(new long[] { 2 }, await List(WorkOrderFilter.WorkStarted));
                // Tasks 1 and 3 have the default state and count as ready, while task 2 is left
                // out because work has started on it.
                Assert.Equal(new long[] { 1, 3 }, await List(WorkOrderFilter.ReadyToStart));
                // Task 4 is inserted only after the filters above are checked, so their expected
                // lists stay the same. It has no date, so it can't fall into a date filter.
                host.InsertWorkTask(4, null, null, JtExecutionInstanceStates.Incompleted);
                Assert.Equal(new long[] { 4 }, await List(WorkOrderFilter.Deviated));

                // The home screen offers the quick filters switched on in its configuration, each
                // with its count.
                host.Insert(new MobileHomeConfTypeOptionsRow { Id = "DATE_OVER", Type = "QUICK", UsedInApplication = FndBoolean.True, OptOrder = 2 },
                    new MobileHomeConfTypeOptionsRow { Id = "DATE_TODAY", Type = "QUICK", UsedInApplication = FndBoolean.True, OptOrder = 1 },
                    new MobileHomeConfTypeOptionsRow { Id = "PRIORITY_HIGH", Type = "QUICK", UsedInApplication = FndBoolean.False });
                // DATE_TODAY has OptOrder 1 and DATE_OVER has OptOrder 2, so they come back in
                // that order even though they were inserted the other way round. PRIORITY_HIGH is
                // switched off and is left out.
                var quickFilters = host.Filter.GetAvailableQuickFilters().ToArray();
                Assert.Equal(new[] { WorkOrderFilter.Today, WorkOrderFilter.Overdue }, quickFilters.Select(x => x.Filter));
                // Each offered filter counts one task: Today matches task 1 and Overdue matches
                // task 3, while undated task 4 isn't counted as overdue.
                Assert.All(quickFilters, x => Assert.Equal(1, x.Count));
            }
        }

        [Fact]
        public async Task TaskStepsMaterialsAndStockComeFromTheirTables()
        {
            using (var host = new DataTestHost())
            {
                // Task 5 carries the material lines and steps below, all keyed by TaskSeq 5, with
                // work order 50 on the material lines.
                host.InsertWorkTask(5, DateTime.Today, "2");
                // The steps are inserted in reverse order, so the assert on the step descriptions
                // shows the handler sorts them by TaskStepSeq.
                host.Insert(
                    new JtTaskStepRow { TaskSeq = 5, TaskStepSeq = 2, Description = "second" },
                    new JtTaskStepRow { TaskSeq = 5, TaskStepSeq = 1, Description = "first" },
                    new MobileMaterialReqLineRow { TaskSeq = 5, WoNo = 50, LineItemNo = 1, PartNo = "P1", SpareContract = "S1", PlanQty = 2 },
                    new MobileMaterialReqLineRow { TaskSeq = 5, WoNo = 50, LineItemNo = 2, PartNo = "P2", SpareContract = "S1", QtyIssued = 1 },
                    new InventoryPartRow { Contract = "S1", PartNo = "P1", PartDesc = "Filter" },
                    Location("L1", 10, 4),
                    Location("L2", 2, 5));

                var steps = (await host.Handler.GetTaskStepsAsync(5)).Select(x => x.JtTaskStep.Description).ToArray();
                Assert.Equal(new[] { "first", "second" }, steps);

                // P1 has only a planned quantity and P2 has only an issued quantity, so the
                // Planned and Reported views each pick out exactly one line.
                var planned = await host.Handler.GetTaskMaterialsAsync(50, 5, MaterialView.Planned);
                var reported = await host.Handler.GetTaskMaterialsAsync(50, 5, MaterialView.Reported);
                Assert.Equal("P1", Assert.Single(planned).Material.PartNo);
                // The planned line is joined to its inventory part by site and part number, which
                // is how PartDesc "Filter" reaches it.
                Assert.Equal("Filter", planned.Single().SyncPart.PartDesc);
                Assert.Equal("P2", Assert.Single(reported).Material.PartNo);

                // Free stock per location, each floored at zero: (10 - 4) + 0.
                var stock = await host.Handler.GetStockActionDetailsAsync("S1", "P1");
                Assert.Equal(6, stock.Quantity);
                // A part with no location rows yields null rather than a zero quantity.
                Assert.Null(await host.Handler.GetStockActionDetailsAsync("S1", "UNKNOWN"));
            }
        }

        [Fact]
        public async Task PoolAndOutgoingStockLeaveOutWorkAlreadyTakenOrDone()
        {
            using (var host = new DataTestHost())
            {
                // Task 8 is a normal work task with an execution instance. The pool row below that
                // points to it must not reappear in the pool list.
                host.InsertWorkTask(8, DateTime.Today);
                host.Insert(
                    new JtTaskRow { TaskSeq = 9, WoNo = 90, Description = "Pool task" },
                    new MobileWorkOrderRow { MobileWorkOrderSeq = 9, UserId = DataTestHost.UserId, TaskSeq = 9, WoNo = 90, AssignmentType = MobileAssignmentType.Pool },
                    // Created on the device and kept: a work task with its execution instance.
                    new MobileWorkOrderRow { MobileWorkOrderSeq = -1, UserId = DataTestHost.UserId, TaskSeq = 8, WoNo = 80, ExecutionInstanceSeq = 1, AssignmentType = MobileAssignmentType.PoolKeep },
                    new OutgoingTransportTaskLineRow { TransportTaskId = 1, LineNo = 1, PartNo = "P1", TransportTaskStatusDb = "CREATED" },
                    new OutgoingTransportTaskLineRow { TransportTaskId = 2, LineNo = 1, PartNo = "P1", TransportTaskStatusDb = "EXECUTED" });

                // Only task 9, the plain Pool row, is returned, and the PoolKeep row for task 8 is
                // left out.
                Assert.Equal(9, Assert.Single(await host.Handler.GetPoolTasks()).JtTask.TaskSeq);
                // A pool task opened on the detail page is read as a work task without an execution instance.
                Assert.Null((await host.Handler.GetExecutionInstanceObjectAsync(9)).WorkTask.JtExecutionInstance);
                // Of the two transport lines, only the one with status CREATED is returned; the
                // EXECUTED one is left out.
                Assert.Equal(1, Assert.Single((await host.Handler.GetOutgoingTransportTasksAsync()).OutgoingTasks).TransportTaskId);
            }
        }

        [Fact]
        public async Task PictureRowsAreThoseOfTheTaskOrOfEveryTask()
        {
            using (var host = new DataTestHost())
            {
                host.InsertWorkTask(3, DateTime.Today);
                host.InsertWorkTask(4, DateTime.Today);
                host.Insert(new MobileWorkOrderPictureRow { SeqNo = 1, TaskSeq = 3, Description = "pump" },
                    new MobileWorkOrderPictureRow { SeqNo = 2, TaskSeq = 4, Description = "valve" });

                // Given a task sequence, only that task's pictures are returned.
                Assert.Equal("valve", Assert.Single(await host.Handler.GetPictureRowsAsync(4)).Description);
                // With no argument, the pictures of every task are returned. They are sorted here
                // because the call gives no order.
                Assert.Equal(new[] { "pump", "valve" }, (await host.Handler.GetPictureRowsAsync()).Select(x => x.Description).OrderBy(x => x));
            }
        }

        /// <summary>
        /// Builds a location row for part P1 at site S1 with "*" in its other stock keys. Callers
        /// set the location number, the on-hand quantity and the reserved quantity, and free stock
        /// is on-hand minus reserved.
        /// </summary>
        private static MobileMaterialLocationRow Location(string locationNo, double onHand, double reserved) =>
            new MobileMaterialLocationRow
            {
                Contract = "S1", PartNo = "P1", LocaNo = locationNo, QtyOnhand = onHand, QtyReserved = reserved,
                ActivitySeq = 0, ConfigurationId = "*", EcLevel = "1", LbNo = "*", SerialNo = "*", WdrNo = "*"
            };

        [Fact]
        public void AnOfflineMoveTakesTheStockKeysOfItsOnlyLocation()
        {
            var location = Location("L2", 3, 0);
            location.ConfigurationId = "CFG2";
            var move = new MobileInvPartOfflineMoveRow { PartNo = "P1", FromContract = "S1", ConfigurationId = "*" };

            // Given a single location, the move copies that location's number and its
            // ConfigurationId ("CFG2"), replacing the move's own "*".
            move.SetMaterialLocation(new[] { location });

            Assert.Equal("L2", move.FromLocationNo);
            Assert.Equal("CFG2", move.ConfigurationId);
        }

        [Fact]
        public void StartingAndCompletingWorkOpensAndClosesATimeReport()
        {
            using (var host = new DataTestHost())
            {
                host.InsertWorkTask(7, DateTime.Today);
                // Each step uses a fresh data context after SubmitChanges, so the asserts read
                // what was stored rather than what a context had cached.
                var ctx = host.Db.CreateDataContext();
                var workTask = ctx.GetWorkTask(7, DataTestHost.UserId);

                // Starting work opens a Work clocking with no stop time.
                TimeReportHelper.UpdateTimeData(ctx, workTask, ExecutionInstanceTransition.StartWork, host.Permissions, host.User);
                ctx.SubmitChanges(true);

                ctx = host.Db.CreateDataContext();
                var open = Assert.Single(ctx.MobileTaskClockings.ToArray());
                Assert.Equal(JtTaskClockingCategory.Work, open.ClockingCategory);
                Assert.Null(open.StopTime);

                // The work task is read again in the new context before the Complete transition is
                // applied to it.
                workTask = ctx.GetWorkTask(7, DataTestHost.UserId);
                TimeReportHelper.UpdateTimeData(ctx, workTask, ExecutionInstanceTransition.Complete, host.Permissions, host.User);
                ctx.SubmitChanges(true);

                // Completing reuses the same clocking row instead of adding one: it is still the
                // only row, now with a stop time and marked ClockedOut.
                var closed = Assert.Single(host.Db.CreateDataContext().MobileTaskClockings.ToArray());
                Assert.NotNull(closed.StopTime);
                Assert.Equal(JtTaskClockingType.ClockedOut, closed.ClockingType);
            }
        }

        [Fact]
        public async Task ObjectDetailsCarryTheTypeDesignation()
        {
            using (var host = new DataTestHost())
            {
                // The chain runs from the object's Type "PUMP" to the type designation, then by
                // KeyRef to the technical object reference, then by TechnicalSpecNo 9 to the
                // numeric attribute.
                host.Insert(
                    new EquipmentObjectRow { Contract = "S1", MchCode = "PUMP-1", Type = "PUMP", ObjectRowKey = "K1" },
                    new TypeDesignationRow { Type = "PUMP", Description = "Pump type", KeyRef = "TYPE=PUMP^" },
                    new TechnicalObjectReferenceRow { KeyRef = "TYPE=PUMP^", TechnicalSpecNo = 9 },
                    new TechnicalSpecNumericRow { TechnicalSpecNo = 9, TechnicalClass = "PUMPS", Attribute = "POWER" });

                var obj = await host.Handler.GetObjectDetailsWithTypeDesignationAsync("S1", "PUMP-1");

                Assert.Equal("Pump type", Assert.Single(obj.TypeDesignationFields.TypeDesignations).Description);
                Assert.Equal("POWER", Assert.Single(obj.TypeDesignationFields.TechnicalSpecNumerics).TechnicalSpecNumericRow.Attribute);
                // An object that doesn't exist gives null instead of an empty detail object.
                Assert.Null(await host.Handler.GetObjectDetailsWithTypeDesignationAsync("S1", "NONE"));
            }
        }

        [Fact]
        public async Task StreamedObjectParentsAndChildrenComeFromEveryObject()
        {
            using (var host = new DataTestHost())
            {
                // The loader reads the objects ordered by site in pages of 500, so the S2 objects
                // come after the first page.
                host.Insert(Enumerable.Range(1, 600).Select(i => new EquipmentObjectRow { Contract = "S1", MchCode = "FILLER-" + i }).ToArray());
                // MID's parent is TOP and LEAF's parent is MID, all at site S2, so MID sits in the
                // middle of a three-level chain.
                host.Insert(new EquipmentObjectRow { Contract = "S2", MchCode = "TOP" },
                    new EquipmentObjectRow { Contract = "S2", MchCode = "MID", SupContract = "S2", SupMchCode = "TOP" },
                    new EquipmentObjectRow { Contract = "S2", MchCode = "LEAF", SupContract = "S2", SupMchCode = "MID" });

                var tree = await host.Handler.GetStructureTypeObjectParentsStreamAsync(System.Threading.CancellationToken.None, "S2", "MID", StructureType.Function);

                // The parents run from the top down and end with the requested object itself. Only
                // the direct child LEAF is listed below it.
                Assert.Equal(new[] { "TOP", "MID" }, tree.Parents.Select(x => x.MchCode));
                Assert.Equal("LEAF", Assert.Single(tree.Children).MchCode);
                // StopLevel is 3 for this three-level chain.
                Assert.Equal(3, tree.StopLevel);
            }
        }

        [Fact]
        public async Task TransitionCausesAreTheTasksOnesInTheUsersLanguage()
        {
            using (var host = new DataTestHost())
            {
                // PARTS (type "C") is returned and AUDIT (type "W") is left out. PARTS's
                // description is replaced by its language row "Pieces attendues".
                host.Insert(
                    new OnHoldReasonRow { ReasonId = "PARTS", Description = "Waiting for parts", OnHoldType = "C" },
                    new OnHoldReasonRow { ReasonId = "AUDIT", Description = "Held for audit", OnHoldType = "W" },
                    new LanguageDescriptionRow { KeyType = "ON_HOLD_REASON", KeyValue = "PARTS", Description = "Pieces attendues" },
                    new IncompletionCauseRow { IncompletionCause = "TIME", Description = "Ran out of time", Method = "T" },
                    new IncompletionCauseRow { IncompletionCause = "BUDGET", Description = "Over budget", Method = "W" },
                    new CancelWorkOrderCauseRow { CancelWorkOrderCause = "CUST", Description = "By customer", JtExecutionInstance = FndBoolean.True, JtTaskStep = FndBoolean.False });

                Assert.Equal("Pieces attendues", Assert.Single(await host.Handler.GetOnHoldTaskCausesAsync()).Description);
                // Only TIME, with Method "T", is returned and BUDGET, with Method "W", is left
                // out. Content holds the cause code rather than its description.
                Assert.Equal("TIME", Assert.Single(await host.Handler.GetIncompletionTaskCausesAsync()).Content);
                // CUST is flagged for execution instances but not for task steps, so the
                // WorkAssignment filter returns it and the TaskStep filter returns nothing.
                Assert.Equal("CUST", Assert.Single(await host.Handler.GetCancelTaskCausesAsync(CancelCauseFilter.WorkAssignment)).Content);
                Assert.Empty(await host.Handler.GetCancelTaskCausesAsync(CancelCauseFilter.TaskStep));
            }
        }
    }
}
