using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Unity;
using WelriVio.AppData;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Framework.UI.Elements;
using WelriVio.Framework.UI.Pages;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Tests.Framework
{
    /// <summary>
    /// A projection "P" with an Order entity, a page showing it in a group, a two-step assistant and
    /// the framework's own element creator and command executor over an in-memory data handler.
    /// </summary>
    internal sealed class MetadataClientTestHost
    {
        public MemoryDataHandler Data { get; } = new MemoryDataHandler();
        public TestDialogService Dialogs { get; } = new TestDialogService();
        public IEventAggregator Events { get; } = new EventAggregator();
        public IMetadata Metadata { get; }
        public ILogger Logger { get; }
        public IExpressionRunner ExpressionRunner { get; }
        public CommandExecutor Executor { get; }
        public ElementCreator ElementCreator { get; }

        public MetadataClientTestHost()
        {
            FrameworkTestHost.EnsurePlatform();
            Logger = FrameworkTestHost.Logger;
            Metadata = ClientMetadata.Create(Logger, CreateCpi());
            ExpressionRunner = new ExpressionRunner(Logger);
            var container = new UnityContainer();
            container.RegisterInstance(Metadata);
            var resolver = new ContainerResolver(container);
            Executor = new CommandExecutor(Logger, ExpressionRunner, Metadata, Data, resolver, null, Dialogs, null, null);
            ElementCreator = new ElementCreator(resolver, Metadata, ExpressionRunner, Executor, Logger, Dialogs);
        }

        public ElementPage CreateElementPage() =>
            new ElementPage(Events, Dialogs, Metadata, Data, Logger, ElementCreator, Executor, ExpressionRunner, null, new TestDocumentHandler(), null);

        public AssistantPage CreateAssistantPage() =>
            new AssistantPage(Events, Dialogs, Metadata, Data, Logger, ElementCreator, Executor, ExpressionRunner);

        public static CpiCommand ActionCommand(string name, string action, Dictionary<string, string> parameters) => new CpiCommand
        {
            Name = name,
            Execute = new[] { new CpiExecute { Call = new CpiExecuteCall { Method = CpiExecuteCallMethod.Action, Args = new CpiActionCallArgs { Name = action, Params = parameters } } } }
        };

        private static CpiMetadata CreateCpi()
        {
            var description = new CpiField { Attribute = "Description", Label = "Description" };
            var layout = new CpiLayout
            {
                Pages = new Dictionary<string, CpiPage>
                {
                    ["OrderPage"] = new CpiPage
                    {
                        Name = "OrderPage", Label = "Order", Entity = "Order",
                        Content = new[] { new CpiElementContent { Group = "OrderGroup" } }
                    }
                },
                Groups = new Dictionary<string, CpiGroup>
                {
                    ["OrderGroup"] = new CpiGroup { Name = "OrderGroup", Entity = "Order", Content = new[] { new CpiFieldContent { Field = description } } }
                },
                Assistants = new Dictionary<string, CpiAssistant>
                {
                    ["NewOrder"] = new CpiAssistant
                    {
                        Name = "NewOrder", Label = "New order", Entity = "Order",
                        Steps = new[]
                        {
                            new CpiAssistantStep
                            {
                                Name = "Describe",
                                Valid = new CpiExpression { JsonLogic = JToken.Parse("{\"!=\":[{\"var\":\"Description\"},null]}") },
                                Content = new[] { new CpiElementContent { Group = "OrderGroup" } }
                            },
                            new CpiAssistantStep { Name = "Confirm" }
                        },
                        FinishCommand = ActionCommand("Finish", "CreateOrder", new Dictionary<string, string> { ["Description"] = "${Description}" })
                    }
                }
            };

            return new CpiMetadata
            {
                Clients = new[]
                {
                    new CpiClientMetadata
                    {
                        Name = "P",
                        Projection = new CpiProjection { Name = "P", Entities = new Dictionary<string, CpiEntity> { ["Order"] = new CpiEntity { Name = "Order" } } },
                        Layout = layout
                    }
                }
            };
        }

        private sealed class ContainerResolver : IResolver
        {
            private readonly IUnityContainer _container;

            public ContainerResolver(IUnityContainer container) => _container = container;

            public bool TryResolve<T>(out T result) where T : class
            {
                result = _container.IsRegistered<T>() || !typeof(T).IsInterface ? _container.Resolve<T>() : null;
                return result != null;
            }

            public object Resolve(Type type) => _container.Resolve(type);

            public object BuildUp(object obj) => _container.BuildUp(obj.GetType(), obj);
        }
    }

    /// <summary>
    /// The data handler of the metadata client over rows kept in memory, recording what is stored and called.
    /// </summary>
    internal sealed class MemoryDataHandler : IDataHandler
    {
        public List<RemoteRow> Rows { get; } = new List<RemoteRow>();
        public List<string[]> Updates { get; } = new List<string[]>();
        public List<Tuple<string, IReadOnlyDictionary<string, object>>> Actions { get; } = new List<Tuple<string, IReadOnlyDictionary<string, object>>>();

        public Task<EntityQueryResult> GetRecordsAsync(EntityQuery query, CancellationToken cancelToken)
        {
            var records = Rows.Where(x => x.TableName == RemoteNaming.ToTableName(query.DataSource.EntityName)).Select(x => new EntityRecord(x, null)).ToList();
            return Task.FromResult(new EntityQueryResult(query, records, false));
        }

        public async Task<EntityRecord> GetRecordAsync(EntityQuery query, CancellationToken cancelToken) => (await GetRecordsAsync(query, cancelToken)).Records.FirstOrDefault();

        public Task<EntityRecord> GetRecordAsync(EntityDataSource dataSource, ObjKey key, CancellationToken cancelToken) => GetRecordAsync(new EntityQuery(dataSource), cancelToken);

        public Task<ExecuteResult> EntityPrepareAsync(string projectionName, string entityName, CancellationToken cancelToken, string entitySetName = "") =>
            Task.FromResult(new ExecuteResult(new RemoteRow(RemoteNaming.ToTableName(entityName))));

        public Task<ExecuteResult> EntityInsertAsync(string projectionName, RemoteRow row, CancellationToken cancelToken)
        {
            Rows.Add(row);
            return Task.FromResult(ExecuteResult.Ok);
        }

        public Task<ExecuteResult> EntityUpdateAsync(string projectionName, RemoteRow row, IEnumerable<string> changedMembers, CancellationToken cancelToken)
        {
            Updates.Add(changedMembers.ToArray());
            return Task.FromResult(ExecuteResult.Ok);
        }

        public Task<ExecuteResult> EntityDeleteAsync(string projectionName, RemoteRow row, CancellationToken cancelToken)
        {
            Rows.Remove(row);
            return Task.FromResult(ExecuteResult.Ok);
        }

        public Task<ExecuteResult> PerformActionAsync(string projectionName, string actionName, IReadOnlyDictionary<string, object> parameters)
        {
            Actions.Add(Tuple.Create(actionName, parameters));
            return Task.FromResult(ExecuteResult.Ok);
        }

        public Task<ExecuteResult> PerformFunctionAsync(string projectionName, string functionName, IReadOnlyDictionary<string, object> parameters) =>
            Task.FromResult(ExecuteResult.None);
    }

    /// <summary>
    /// Documents of one record, with the files that are on the device.
    /// </summary>
    internal sealed class TestDocumentHandler : IDocumentHandler
    {
        public List<DocRevisionInfo> Documents { get; } = new List<DocRevisionInfo>();
        public HashSet<string> LocalFiles { get; } = new HashSet<string>();

        public Task<bool> IsEnabledFor(string entityName) => Task.FromResult(true);
        public Task<bool> CanCreateNew(string entityName, string keyRef) => Task.FromResult(true);
        public Task<int> GetDocumentCountAsync(string entityName, string keyRef) => Task.FromResult(Documents.Count);
        public Task<IReadOnlyList<DocRevisionInfo>> GetDocumentInfosAsync(string entityName, string keyRef) => Task.FromResult<IReadOnlyList<DocRevisionInfo>>(Documents);
        public Task<ILocalFileInfo> GetLocalFileForDocumentAsync(EdmFile edmFile) => Task.FromResult<ILocalFileInfo>(new LocalFile(edmFile.FileName, LocalFiles.Contains(edmFile.FileName)));
        public Task CleanupOldDocuments() => Task.CompletedTask;

        private sealed class LocalFile : ILocalFileInfo
        {
            private readonly bool _exists;

            public LocalFile(string path, bool exists)
            {
                FilePath = path;
                _exists = exists;
            }

            public string FilePath { get; }
            public string FullFilePath => FilePath;
            public Task<bool> ExistsAsync() => Task.FromResult(_exists);
            public Task DeleteAsync() => Task.CompletedTask;
            public Task<Stream> OpenStreamAsync(LocalFileMode mode, LocalFileAccess access) => Task.FromResult<Stream>(new MemoryStream());
            public Task RenameAsync(string newName) => Task.CompletedTask;
            public Task<ILocalFolderInfo> GetFolderInfoAsync() => Task.FromResult<ILocalFolderInfo>(null);
            public Task SetReadOnly() => Task.CompletedTask;
        }
    }

    internal sealed class TestDialogService : IDialogService
    {
        public Task Alert(string title, string message, bool persistAcrossAndroidActivities = false) => Task.CompletedTask;
        public Task<bool> Confirm(string title, string message, string confirmButtonText, ConfirmationType confirmationType = ConfirmationType.Normal, bool persistAcrossAndroidActivities = false) => Task.FromResult(true);
        public Task<int> ShowAsync(string title, string content, params string[] buttons) => Task.FromResult(0);
        public Task<int> ShowAsync(string title = null, string content = null, string[] buttons = null, bool cancellable = true) => Task.FromResult(0);
        public Task<CustomButtonsResult> CustomButtons(string title, string message, string positiveButtonText, string negativeButtonText = null, bool cancellable = true) => Task.FromResult(CustomButtonsResult.Positive);
        public Task ShowException(Exception exception, bool logException, string title, string message) => Task.CompletedTask;
        public Task WaitForDialogsToClose(CancellationToken cancelToken) => Task.CompletedTask;
        public LoadingSession ShowLoadingDialog(string message, bool modal = true) => null;
    }
}
