/*
 * Works with the first sync's data through one shared SyncedSession. It covers execution-state
 * transitions and the transition rows they queue, form rules, document lists, time reports, a
 * change the server refuses and its resend, server keys for records made on the phone, historical
 * task lists and the HTML report. Most steps run on the session's UI thread through Ui.Run. Tests
 * that check what a change queues wrap it in WithoutSync, so the rows wait for the explicit Sync.
 * All tests share one app and database, so rows a test inserts stay for the tests after it.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.ExecutionStates;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Forms.PoReceipts;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists.HistoricalTasks;
using Weltador.Mobile.MWorkOrder.Core.Reporting;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data.Transitions;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Services.Sync;
using WelriVio.UI.Fields;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Core
{
    /// <summary>
    /// A work order the first sync brought, worked through the app's execution states, forms and
    /// report.
    /// </summary>
    [Collection("Core")]
    public class WorkOrderTests : IClassFixture<SyncedSession>
    {
        /// <summary>
        /// The session comes from the class fixture and is created once for all the tests of this
        /// class.
        /// </summary>
        private readonly SyncedSession _session;

        public WorkOrderTests(SyncedSession session)
        {
            _session = session;
        }

        /// <summary>
        /// Runs the transition on the UI thread with transition events raised. It returns whether
        /// the handler accepted the transition.
        /// </summary>
        private Task<bool> Transition(long mobileWorkOrderSeq, ExecutionInstanceTransition transition) =>
            _session.Ui.Run(() => _session.Resolve<IExecutionInstanceHandler>().TransitionWorkTaskAsync(mobileWorkOrderSeq,
                new ExecutionInstanceTransitionOptions { Transition = transition, RaiseTransitionEvents = true }));

        /// <summary>
        /// Lists the table name of each queued transition row, read from a new data context. A
        /// table appears here while its change waits to be sent.
        /// </summary>
        private string[] QueuedTables() =>
            _session.Resolve<IAppsDataContextProvider>().CreateDataContext().TransitionRows.ToArray().Select(x => x.TableName).ToArray();

        [Fact]
        public async Task AcceptedWorkOrder_IsStarted_HeldAndResumed_ThenCompleted_EachChangeTakenByTheServer()
        {
            var data = _session.Data;
            var handler = _session.Resolve<IExecutionInstanceHandler>();
            // Work task 2 starts accepted, so StartWork is offered and Complete is not.
            var accepted = await data.GetWorkTaskDetailsAsync(2);
            Assert.Contains(ExecutionInstanceTransition.StartWork, await handler.GetSelectableTransitionsAsync(accepted));
            Assert.DoesNotContain(ExecutionInstanceTransition.Complete, await handler.GetSelectableTransitionsAsync(accepted));

            // With sync off, starting the work leaves a jt_execution_instance transition row that
            // can be checked before it is sent.
            await _session.WithoutSync(async () =>
            {
                Assert.True(await Transition(2, ExecutionInstanceTransition.StartWork));
                Assert.Contains("jt_execution_instance", QueuedTables());
            });
            await _session.Sync();
            // After the sync the row is gone. The reloaded task shows Workstarted and has a work
            // start time.
            Assert.DoesNotContain("jt_execution_instance", QueuedTables());
            var started = await data.GetWorkTaskDetailsAsync(2);
            Assert.Equal(JtExecutionInstanceStates.Workstarted, started.JtExecutionInstance.Objstate);
            Assert.NotNull(started.JtExecutionInstance.WorkStart);

            await _session.WithoutSync(async () => Assert.True(await Transition(2, ExecutionInstanceTransition.OnHold)));
            await _session.Sync();
            var held = await data.GetWorkTaskDetailsAsync(2);
            Assert.True(held.IsOnHold);
            // While the task is on hold, OffHold is the only transition offered.
            Assert.Equal(new[] { ExecutionInstanceTransition.OffHold }, await handler.GetSelectableTransitionsAsync(held));

            // Two transitions are queued before a single sync. Both are taken, and the task ends
            // Completed with nothing left queued.
            await _session.WithoutSync(async () =>
            {
                Assert.True(await Transition(2, ExecutionInstanceTransition.OffHold));
                Assert.True(await Transition(2, ExecutionInstanceTransition.Complete));
            });
            await _session.Sync();
            var completed = await data.GetWorkTaskDetailsAsync(2);
            Assert.Equal(JtExecutionInstanceStates.Completed, completed.JtExecutionInstance.Objstate);
            Assert.DoesNotContain("jt_execution_instance", QueuedTables());
            Assert.Empty(_session.Ui.Errors);
        }

        [Fact]
        public async Task StateRules_RefuseTransitionsTheStateDoesNotOffer()
        {
            var assigned = await _session.Data.GetWorkTaskDetailsAsync(1);
            await _session.Ui.Run(() =>
            {
                // The state classes are used directly on the task loaded as Assigned. Complete is
                // refused, while Accept succeeds and sets Objstate on that loaded object.
                // Completed refuses StartWork.
                Assert.False(new Assigned(assigned).ChangeState(ExecutionInstanceTransition.Complete, "TECH1"));
                Assert.True(new Assigned(assigned).ChangeState(ExecutionInstanceTransition.Accept, "TECH1"));
                Assert.Equal(JtExecutionInstanceStates.Accepted, assigned.JtExecutionInstance.Objstate);
                Assert.False(new Completed(assigned).ChangeState(ExecutionInstanceTransition.StartWork, "TECH1"));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void BackgroundTracking_StaysOffOnAndroid_WhenTheParametersDoNotEnableIt()
        {
            var parameters = _session.Resolve<WelriVio.Framework.Parameters.IAppParameters>();

            // The first sync brings no ENABLE_BACKGROUND_TRACKING parameter, and without it
            // background tracking stays off.
            Assert.Null(parameters.Parameters.Get("ENABLE_BACKGROUND_TRACKING"));
            Assert.False(parameters.GetEnableBackgroundLocationTracking());
        }

        [Fact]
        public async Task ExpenseForm_RejectsAZeroQuantity()
        {
            await _session.Ui.Run(async () =>
            {
                var form = _session.Resolve<ExpensesFormData>();
                await form.LoadNewExpense(3);
                var quantity = form.Form.FindField("TaskExpense.Quantity");
                // A quantity of 0 makes the save fail and marks the quantity field invalid, even
                // though a cost is set.
                quantity.Value = 0d;
                form.Form.FindField("Cost").Value = 12.5;

                Assert.False(await form.SaveChangesAsync());
                Assert.False(quantity.IsValid);
            });
        }

        [Fact]
        public async Task KeepOrReturnForm_OffersReturnTravel_OnlyWhenReturnIsPicked()
        {
            await _session.Ui.Run(async () =>
            {
                // StartReturnTravel is toggled both ways to show that its visibility follows each
                // change of KeepReturn.
                var form = _session.Resolve<ReportInFindKeepFormData>();
                await form.LoadExecutionInstanceAsync(3);
                var returnTravel = form.Form.FindField("StartReturnTravel");
                Assert.False(returnTravel.IsVisible);

                form.Form.FindField("KeepReturn").Value = true;
                Assert.True(returnTravel.IsVisible);
                form.Form.FindField("KeepReturn").Value = false;
                Assert.False(returnTravel.IsVisible);
            });
        }

        [Fact]
        public async Task TechnicalNumericForm_OpenedWithEditingApproved_LetsTheValueBeEdited()
        {
            await _session.Ui.Run(async () =>
            {
                var form = _session.Resolve<TechnicalNumericFormData>();
                // Loaded with the third argument true, the value field is editable while the upper
                // limit stays read-only.
                await form.LoadDataAsync(9001, "FLOW", true);

                Assert.False(form.Form.FindField("TechSpec.ValueNo").ActualIsReadOnly);
                Assert.True(form.Form.FindField("TechSpec.UpperLimit").ActualIsReadOnly);
            });
        }

        [Fact]
        public async Task TaskStepForm_OfAnOpenWorkTask_LetsTheRemarkBeEdited()
        {
            await _session.Ui.Run(async () =>
            {
                var form = _session.Resolve<TaskStepFormData>();
                // Loads step 1 of task 1 with an array of step numbers. The form opens in Update
                // with the remark editable.
                await form.LoadTaskStepAsync(1, 1, new long[] { 1, 2, 3 });

                Assert.Equal(FieldEditState.Update, form.Form.EditState);
                Assert.False(form.Form.FindField("TaskStep.Remark").ActualIsReadOnly);
            });
        }

        [Fact]
        public async Task TaskStepDocuments_ListOnlyTheStepsOwn_NotThoseOfAStepWhoseNumberStartsTheSame()
        {
            var ctx = _session.Resolve<IAppsDataContextProvider>().CreateDataContext();
            // Steps 12 and 123 of task 3001 each get one document whose key ref is built from the
            // task, 1 and the step. A match on "12" as a prefix would also pick up step 123's
            // document, so listing step 12 must return only "Step 12".
            foreach (var step in new long[] { 12, 123 })
            {
                ctx.JtTaskSteps.InsertOnSubmit(new JtTaskStepRow { TaskSeq = 3001, TaskStepSeq = step });
                var doc = new MobileDocumentRevisionRow { DocClass = "WO-DOC", DocNo = "D" + step, DocSheet = "1", DocRev = "A1", OldDocRevRec = "FALSE", Title = "Step " + step };
                doc.SetKeyRefFromTaskSeq(3001, 1, step);
                ctx.MobileDocumentRevisions.InsertOnSubmit(doc);
            }
            ctx.SubmitChanges(false);
            var workTask = await _session.Data.GetWorkTaskDetailsAsync(1);

            var titles = await _session.Ui.Run(async () =>
            {
                var list = _session.Resolve<Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions.DocumentsListData>();
                await list.LoadAsync(workTask, 12);
                return list.Items.Select(x => x.DocumentRevision.Title).ToArray();
            });

            Assert.Equal(new[] { "Step 12" }, titles);
        }

        [Fact]
        public async Task DocumentsList_OtherTaskLoadedWhileASyncReloadFetches_ShowsTheOtherTasksDocuments()
        {
            var first = await _session.Data.GetWorkTaskDetailsAsync(1);
            var other = await _session.Data.GetWorkTaskDetailsAsync(2);
            var ctx = _session.Resolve<IAppsDataContextProvider>().CreateDataContext();
            // One document for each of the two tasks, titled with its task seq so the list shows
            // whose documents it ends up holding.
            foreach (var task in new[] { first, other })
            {
                var doc = new MobileDocumentRevisionRow { DocClass = "WO-DOC", DocNo = "L" + task.TaskSeq, DocSheet = "1", DocRev = "A1", OldDocRevRec = "FALSE", Title = "Loaded " + task.TaskSeq };
                doc.SetKeyRefFromTaskSeq(task.TaskSeq, 1, null);
                ctx.MobileDocumentRevisions.InsertOnSubmit(doc);
            }
            ctx.SubmitChanges(false);
            // DispatchProxy.Create returns an IDataHandler whose calls go to
            // HeldDocumentsData.Invoke. Casting it back reaches the proxy's own properties.
            var data = DispatchProxy.Create<IDataHandler, HeldDocumentsData>();
            var held = (HeldDocumentsData)(object)data;
            held.Real = _session.Data;

            var titles = await _session.Ui.Run(async () =>
            {
                var events = new Prism.Events.EventAggregator();
                var list = new Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions.DocumentsListData(data, _session.Resolve<WelriVio.Framework.UI.IUiController>(),
                    events, _session.Resolve<IAppNavigationService>(), _session.Resolve<IUpdateHandler>());
                // The list is built by hand with its own event aggregator so the test can publish
                // the data change itself.
                list.IsActive = true;
                await list.LoadAsync(first);

                // A sync brings a document revision: the list reloads twice, and the second fetch is held.
                held.Fetches = 0;
                var changes = new WelriVio.Data.DataChangeSet();
                // A change to one document revision row, published with "Sync" as its source,
                // makes the active list reload.
                changes.AddRow(ctx.Model.GetTable(typeof(MobileDocumentRevisionRow)), 1);
                events.GetEvent<WelriVio.AppData.DataChangedEvent>().Publish(new WelriVio.AppData.DataChangedEventArgs(changes, "Sync"));
                // Waits until the second reload's fetch is being held, then starts loading the
                // other task while that fetch still waits.
                await held.SecondFetchStarted.Task.Within(10, "the sync's second reload");

                var load = list.LoadAsync(other);
                // The held fetch was started for the first task and now finishes after the other
                // task's load began. The list must still end with the other task's documents, not
                // the late first ones.
                held.Release.SetResult(true);
                await load.Within(10, "the other task's load");
                return list.Items.Select(x => x.DocumentRevision.Title).ToArray();
            });

            Assert.Contains("Loaded " + other.TaskSeq, titles);
            Assert.DoesNotContain("Loaded " + first.TaskSeq, titles);
        }

        /// <summary>
        /// The session's data handler, with the second documents fetch after Fetches is zeroed held
        /// until Release.
        /// </summary>
        public class HeldDocumentsData : DispatchProxy
        {
            /// <summary>
            /// Every call other than the held fetch is passed to Real with its original arguments.
            /// </summary>
            public IDataHandler Real { get; set; }
            /// <summary>
            /// At -1 counting is off, so documents fetches made before the test sets Fetches to 0
            /// pass straight through.
            /// </summary>
            public int Fetches { get; set; } = -1;
            /// <summary>
            /// RunContinuationsAsynchronously stops SetResult from running the awaiting code inline
            /// inside Invoke or the waiting test.
            /// </summary>
            public TaskCompletionSource<bool> SecondFetchStarted { get; } = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            public TaskCompletionSource<bool> Release { get; } = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // The && stops the increment while Fetches is negative. With Fetches set to 0, the
                // first documents fetch makes it 1 and passes through. The second makes it 2 and
                // is held, and later ones make it 3 or more and pass.
                if (targetMethod.Name == nameof(IDataHandler.GetTaskDocumentsAsync) && Fetches >= 0 && ++Fetches == 2)
                {
                    SecondFetchStarted.SetResult(true);
                    // The two arguments are read as the task seq and the task-step flag, the
                    // parameters of GetTaskDocumentsAsync.
                    return HeldFetch((long)args[0], (bool)args[1]);
                }
                return targetMethod.Invoke(Real, args);
            }

            private async Task<System.Collections.Generic.IEnumerable<TaskDocument>> HeldFetch(long taskSeq, bool isTaskStep)
            {
                // Waits for Release, then runs the real fetch with the same arguments, so the
                // caller gets real documents, only late.
                await Release.Task;
                return await Real.GetTaskDocumentsAsync(taskSeq, isTaskStep);
            }
        }

        [Fact]
        public async Task TimeReportForm_AfterEdit_CancelLeavesTheReportReadOnly_AndSaveOpensANewReportToCreate()
        {
            await _session.Ui.Run(async () =>
            {
                var form = _session.Resolve<TimeReportFormData>();
                // A new report for task 3 with quantity 1 is saved. The saved clocking is then
                // reopened through its ClockingSeq.
                await form.LoadNewTaskTimeReportAsync(3);
                var saved = form.TaskClocking;
                form.Form.FindField("Quantity").Value = 1.0;
                Assert.True(await form.SaveChangesAsync());

                // From here a save opens a new report, as on the phone.
                form.ReloadOnSave = true;
                await form.LoadExistingTaskTimeReportAsync(3, saved.ClockingSeq);
                await form.EditTimeReportCommand.AwaitableExecute(null);
                Assert.Equal(FieldEditState.Update, form.Form.EditState);
                // Cancelling after an edit returns the report to ReadOnly instead of leaving it
                // editable.
                await form.CancelChangesAsync();
                Assert.Equal(FieldEditState.ReadOnly, form.Form.EditState);

                await form.EditTimeReportCommand.AwaitableExecute(null);
                // With ReloadOnSave set, saving the edit leaves a new unsaved report in Insert
                // state.
                Assert.True(await form.SaveChangesAsync());
                Assert.True(form.TaskClocking.IsNew());
                Assert.Equal(FieldEditState.Insert, form.Form.EditState);
            });
        }

        [Fact]
        public async Task ConditionCodeOrLocationTypedIn_IsLoadedOnTheUiThread()
        {
            var ctx = _session.Resolve<IAppsDataContextProvider>().CreateDataContext();
            // Inserts the condition code USED locally so the typed value has a row to load.
            ctx.ConditionCodes.InsertOnSubmit(new ConditionCodeRow { ConditionCode = "USED", Description = "Used" });
            ctx.SubmitChanges(false);

            // Types the value into the field and gives the thread the form's row property changed on.
            async Task<int> LoadedOn(WelriVio.UI.Forms.FormData form, string field, object value, string property)
            {
                // The handler records the thread it runs on. It completes only for the watched
                // property once that property is non-null, so a change that resets the property to
                // null is skipped.
                var loaded = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
                form.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == property && form.GetType().GetProperty(property).GetValue(form) != null)
                        loaded.TrySetResult(System.Environment.CurrentManagedThreadId);
                };
                form.Form.FindField(field).Value = value;
                // The wait fails after 10 seconds if the property never gets a value.
                await loaded.Task.Within(10, property + " loaded");
                return loaded.Task.Result;
            }

            await _session.Ui.Run(async () =>
            {
                var uiThread = System.Environment.CurrentManagedThreadId;
                var returns = _session.Resolve<TaskReturnFormData>();
                await returns.LoadNewReturn(3);
                // Each typed value must load its row and raise the change on the UI thread the
                // form runs on. The loaded row carries the stored description.
                Assert.Equal(uiThread, await LoadedOn(returns, "Return.ConditionCode", "USED", nameof(TaskReturnFormData.ConditionCode)));
                Assert.Equal("Used", returns.ConditionCode.Description);

                var receipt = _session.Resolve<PoReceiptFormData>();
                await receipt.LoadPoReceiptAsync("PO5001", "1", "1");
                Assert.Equal(uiThread, await LoadedOn(receipt, "PoReceipt.ConditionCode", "USED", nameof(PoReceiptFormData.ConditionCode)));
                // The location WH-A1 is not inserted here, so it comes from the first sync's data.
                Assert.Equal(uiThread, await LoadedOn(receipt, "PoReceipt.LocationNo", "WH-A1", nameof(PoReceiptFormData.Location)));
            });
        }

        [Fact]
        public async Task ExpenseTheServerRefuses_ShowsAsFailedWithItsMessage_AndGoesThroughWhenResentWithAnEditedKey()
        {
            // Takes the expense row number the phone would use next and inserts a server row with
            // that transaction id, so the phone's expense will clash with it.
            var taken = await _session.Data.GetNextWorkOrderExpenseRowNo(3001);
            await _session.Server.InsertRow("mobile_task_expenses", "{\"transaction_id\": " + taken + ", \"task_seq\": 3001}");
            await _session.Ui.Run(async () =>
            {
                var form = _session.Resolve<ExpensesFormData>();
                await form.LoadNewExpense(1);
                form.Form.FindField("TaskExpense.Quantity").Value = 1d;
                form.Form.FindField("Cost").Value = 8.0;
                // The save succeeds locally; the clash only shows when the sync sends the row.
                Assert.True(await form.SaveChangesAsync());
            });

            await _session.Sync();
            // The refused change stays queued as Failed, with the server's "already exists"
            // message, and the sync handler reports failing messages out.
            var failed = _session.Resolve<IAppsDataContextProvider>().CreateDataContext().TransitionRows.ToArray().Single(x => x.TableName == "mobile_task_expenses");
            Assert.Equal(SyncState.Failed, failed.SyncState);
            Assert.Contains("already exists", failed.ErrorMessage);
            Assert.True(await _session.Resolve<ISyncDataHandler>().HasFailingMessagesOutAsync());

            // Reopens the failed transition by its row id, moves transaction_id 1000 below the
            // taken number and resends. After the next sync no expense row is queued.
            var transition = await TransitionData.FromTransitionRowId(_session.Resolve<IDataContextProvider>(), LoggerManager.Instance.Logger, failed.RowId);
            var changes = transition.GetTransitionChanges().ToArray();
            changes.Single(x => x.FieldName == "transaction_id").Value = taken - 1000;
            await transition.Resend(changes);
            await _session.Sync();
            Assert.DoesNotContain("mobile_task_expenses", QueuedTables());
        }

        [Fact]
        public async Task DetailForm_OfAWorkOrderMadeOnThePhone_ShowsTheServersNumbersWhenItsLoadEnds()
        {
            // A work order kept on the phone, as new work makes it: the phone's own (negative) numbers.
            var data = _session.Data;
            // The new records take the site of task 3001.
            var site = (await data.GetTaskAsync(3001)).Site;
            var woNo = await data.GetNextClientWorkOrderNo();
            var taskSeq = await data.GetNextClientTaskSequence();
            await _session.Ui.Run(async () =>
            {
                var update = _session.Resolve<IUpdateHandler>();
                // A work order and a task with the phone's numbers are attached and submitted.
                // Then an Assigned execution instance is created for the task.
                update.Attach(new ActiveWorkOrderRow { WoNo = woNo, Contract = site, ErrDescr = "Drain valve dripping at pump house", RegDate = System.DateTime.Now });
                update.Attach(new JtTaskRow { TaskSeq = taskSeq, WoNo = woNo, Site = site, Description = "Drain valve dripping at pump house", ReportedDate = System.DateTime.Now });
                await update.SubmitChangesAsync();
                Assert.True(await _session.Resolve<IExecutionInstanceHandler>().CreateExecutionInstance(
                    new JtExecutionInstanceRow { TaskSeq = taskSeq, Objstate = JtExecutionInstanceStates.Assigned, AllocatedStart = System.DateTime.Now, AllocatedFinish = System.DateTime.Now }, true, null, null));
            });
            await _session.Sync();
            // After the sync, server keys must exist for both the phone's task and its work order.
            var serverTaskNo = await data.GetTaskSeqServerKey(taskSeq);
            var serverWoNo = await data.GetWoNoServerKey(woNo);
            Assert.NotNull(serverTaskNo);
            Assert.NotNull(serverWoNo);
            // The mobile work order is found by the phone's own task seq, which is kept locally.
            var mobileWorkOrderSeq = _session.Resolve<IAppsDataContextProvider>().CreateDataContext().MobileWorkOrders.ToArray().Single(x => x.TaskSeq == taskSeq).MobileWorkOrderSeq;

            await _session.Ui.Run(async () =>
            {
                var form = _session.Resolve<DetailFormData>();
                await form.LoadExecutionInstanceAsync(mobileWorkOrderSeq);

                // Loaded by its mobile sequence, the form shows the server's task and work order
                // numbers, not the phone's.
                Assert.Equal(serverTaskNo, form.TaskNo);
                Assert.Equal(serverWoNo, form.DisplayWoNo);
            });
        }

        [Fact]
        public async Task ConnectedWorkAssignmentLinks_ListTheWorkOrdersAndTheTasksHistoricalTasks()
        {
            // The detail panel's two links, as the page receives their parameter.
            Task<string[]> Listed(long number, HistoricalExecutionInstancesNavParam.Intentions intent) => _session.Ui.Run(async () =>
            {
                var list = _session.Resolve<HistoricalTaskListData>();
                // The parameter goes through ToNavigationParameter and back, as a page receives it
                // on navigation.
                await list.LoadData(HistoricalExecutionInstancesNavParam.FromNavigationParameter(HistoricalExecutionInstancesNavParam.Create(number, intent).ToNavigationParameter()));
                return list.Items.Select(x => x.HistoricalTask.Description).ToArray();
            });

            // Each intent lists exactly one historical task, identified by its description from
            // the first sync's data.
            Assert.Equal(new[] { "Replace pump coupling" }, await Listed(1902, HistoricalExecutionInstancesNavParam.Intentions.ConnectedWorkAssignments));
            Assert.Equal(new[] { "Tighten motor terminals" }, await Listed(2904, HistoricalExecutionInstancesNavParam.Intentions.TaskConnectedWorkAssignments));
        }

        [Fact]
        public async Task WorkOrderReport_RendersTheTemplateWithTheWorkOrdersData()
        {
            var workTask = await _session.Data.GetWorkTaskDetailsAsync(1);

            // Pictures load as null through the test handler, so the report is built from the work
            // order's data alone.
            var html = await new TestReportHandler(_session.Data).GetWorkOrderHtmlReportAsync(workTask);

            Assert.Contains("Seal leaking on main pump", html);
            Assert.Contains(Resources.WorkOrderNo + " 2001", html);
            // No "{{" left in the html means every template placeholder was replaced.
            Assert.DoesNotContain("{{", html);
        }

        /// <summary>
        /// Overrides only the loading of picture data, which returns null, and keeps the rest of
        /// the report handler.
        /// </summary>
        private sealed class TestReportHandler : ReportHandler
        {
            public TestReportHandler(IDataHandler data) : base(data)
            {
            }

            protected override Task<byte[]> GetPictureDataAsync(MobileWorkOrderPictureRow pictureRow) => Task.FromResult<byte[]>(null);
        }
    }
}
