using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Unity;
using Weltador.Mobile.MWorkOrder.Tests.Framework;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.DynamicAssistants;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Services;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>A command opens a dynamic assistant, which asks for one value a step and finishes with its command.</summary>
    [Collection("Android")]
    public class DynamicAssistantTests
    {
        [Fact]
        public void ACommandRunsADynamicAssistantStepByStep()
        {
            using var device = AndroidTestHost.Start();
            using var account = new OfflineAccount(device, 7307);
            // Login comes first, because the session container used below exists only once a
            // session is open.
            account.Login();
            var logger = FrameworkTestHost.Logger;
            var data = new StepsDataHandler();
            var metadata = ClientMetadata.Create(logger, Metadata());
            // The executor is built over the test's metadata and data handler, the dialog service
            // from the host container, and an assistant dialog service over its activity service.
            var executor = new CommandExecutor(logger, new ExpressionRunner(logger), metadata, data, account.App, null, device.Container.Resolve<IDialogService>(), null,
                new AssistantDialogService(device.Container.Resolve<IActivityService>()));
            // The test's metadata, handler and executor are put in the logged-in session's
            // container, so anything resolving these interfaces from the session gets them.
            var session = account.App.CurrentSession.InitializedUnityContainer;
            session.RegisterInstance<IMetadata>(metadata);
            session.RegisterInstance<IDataHandler>(data);
            session.RegisterInstance<ICommandExecutor>(executor);
            var host = AndroidTestHost.Launch<HostActivity>();
            // The assistant name NewOrder must match its key under Layout.Assistants in Metadata.
            var command = new CpiCommand { Execute = new[] { new CpiExecute { Call = new CpiExecuteCall { Method = CpiExecuteCallMethod.Assistant, Args = new CpiAssistantCallArgs { Name = "NewOrder" } } } } };

            // OnUi hands back the command's task while the assistant still waits for answers; the
            // task is checked only after Finish.
            var run = AndroidTestHost.OnUi(() => executor.ExecuteAsync("P", new PageData(logger, metadata, data).DefaultViewData, command));
            Assert.True(Device.CurrentActivity is DynamicAssistantDialogActivity, Screen.Describe());
            Assert.NotNull(Driver.Find("What is broken"));
            // Finish is expected to be disabled while the required steps are unanswered.
            Assert.False(Driver.Find("assistant_finish").Enabled);

            // The same view id takes the value of every step; after Next, the second step shows
            // Site, which has no Label and is expected on screen by its Name.
            Driver.Type("assistant_step_value", "Pump");
            Driver.Tap("assistant_next");
            Assert.NotNull(Driver.Find("Site"));
            Driver.Type("assistant_step_value", "S1");
            // Finish runs the finish command, where ${Description} and ${Site} take Pump and S1,
            // giving the single recorded call {Description: Pump, Site: S1}.
            Driver.Tap("assistant_finish");

            // Driver calls pump the UI loop, so the Finish tap has let the run complete; the
            // message adds the number of recorded actions to the screen description.
            Assert.True(run.IsCompleted, data.Actions.Count + Screen.Describe());
            Assert.True(run.Result.Is(ExecuteResult.Ok));
            // The assistant dialog has closed, leaving the activity launched above as the current
            // one.
            Assert.Same(host, Device.CurrentActivity);
            var action = Assert.Single(data.Actions);
            Assert.Equal("Pump", action["Description"]);
            Assert.Equal("S1", action["Site"]);
            AndroidTestHost.AssertNoCrash();
        }

        /// <summary>
        /// This declares one client with one assistant. Because the assistant is dynamic, its steps
        /// come from the setup function OrderSteps, which PerformFunctionAsync answers. Its finish
        /// command calls the action CreateOrder, with parameters filled from the step values.
        /// </summary>
        private static CpiMetadata Metadata() => new CpiMetadata
        {
            Clients = new[]
            {
                new CpiClientMetadata
                {
                    // This matches the client name "P" that the test passes to ExecuteAsync.
                    Name = "P",
                    Projection = new CpiProjection { Name = "P", Entities = new Dictionary<string, CpiEntity> { ["Order"] = new CpiEntity { Name = "Order" } } },
                    Layout = new CpiLayout
                    {
                        Assistants = new Dictionary<string, CpiAssistant>
                        {
                            ["NewOrder"] = new CpiAssistant
                            {
                                Name = "NewOrder", Label = "New order", Entity = "Order", IsDynamic = true, DynamicSetupFunction = "OrderSteps",
                                FinishCommand = new CpiCommand
                                {
                                    Name = "Finish",
                                    Execute = new[] { new CpiExecute { Call = new CpiExecuteCall { Method = CpiExecuteCallMethod.Action, Args = new CpiActionCallArgs { Name = "CreateOrder", Params = new Dictionary<string, string> { ["Description"] = "${Description}", ["Site"] = "${Site}" } } } } }
                                }
                            }
                        }
                    }
                }
            }
        };

        /// <summary>The projection's side: the steps of the assistant's setup function; the actions it is asked to run.</summary>
        private sealed class StepsDataHandler : IDataHandler
        {
            /// <summary>
            /// These are the parameter dictionaries of each PerformActionAsync call, in call order;
            /// the test expects exactly one.
            /// </summary>
            public List<IReadOnlyDictionary<string, object>> Actions { get; } = new List<IReadOnlyDictionary<string, object>>();

            /// <summary>
            /// Arguments are ignored: any function returns the same two step rows. Both are
            /// Required; only Description has a Label.
            /// </summary>
            public Task<ExecuteResult> PerformFunctionAsync(string projectionName, string functionName, IReadOnlyDictionary<string, object> parameters) =>
                Task.FromResult(new ExecuteResult(new[]
                {
                    new Dictionary<string, object> { ["Name"] = "Description", ["Label"] = "What is broken", ["Required"] = true },
                    new Dictionary<string, object> { ["Name"] = "Site", ["Required"] = true },
                }));

            /// <summary>
            /// Each action is recorded and answered Ok, so the finish command succeeds without a
            /// database.
            /// </summary>
            public Task<ExecuteResult> PerformActionAsync(string projectionName, string actionName, IReadOnlyDictionary<string, object> parameters)
            {
                Actions.Add(parameters);
                return Task.FromResult(ExecuteResult.Ok);
            }

            /// <summary>
            /// Preparing an entity gives an empty row named by RemoteNaming.ToTableName for that
            /// entity.
            /// </summary>
            public Task<ExecuteResult> EntityPrepareAsync(string projectionName, string entityName, CancellationToken cancelToken, string entitySetName = "") =>
                Task.FromResult(new ExecuteResult(new RemoteRow(RemoteNaming.ToTableName(entityName))));

            /// <summary>
            /// Every record read or write throws NotSupportedException, so the run fails if the
            /// assistant reaches any of these.
            /// </summary>
            public Task<EntityQueryResult> GetRecordsAsync(EntityQuery query, CancellationToken cancelToken) => throw new NotSupportedException();
            public Task<EntityRecord> GetRecordAsync(EntityQuery query, CancellationToken cancelToken) => throw new NotSupportedException();
            public Task<EntityRecord> GetRecordAsync(EntityDataSource dataSource, ObjKey key, CancellationToken cancelToken) => throw new NotSupportedException();
            public Task<ExecuteResult> EntityInsertAsync(string projectionName, RemoteRow row, CancellationToken cancelToken) => throw new NotSupportedException();
            public Task<ExecuteResult> EntityUpdateAsync(string projectionName, RemoteRow row, IEnumerable<string> changedMembers, CancellationToken cancelToken) => throw new NotSupportedException();
            public Task<ExecuteResult> EntityDeleteAsync(string projectionName, RemoteRow row, CancellationToken cancelToken) => throw new NotSupportedException();
        }
    }
}
