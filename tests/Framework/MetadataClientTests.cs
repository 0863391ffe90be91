using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Model;
using WelriVio.AppData.Online;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.Reporting;
using WelriVio.Framework.UI.Attachments;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;
using Prism.Events;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Framework
{
    [Collection("Framework")]
    public class MetadataClientTests
    {
        [Fact]
        public void RecordCommandIsDisabledWithoutARecord()
        {
            var logger = FrameworkTestHost.Logger;
            // Only the logger and the expression runner are supplied, and every other dependency
            // is null, which is all GetStates needs here.
            var executor = new CommandExecutor(logger, new ExpressionRunner(logger), null, null, null, null, null, null, null);
            var command = new CpiCommand { Name = "Report", Selection = CpiCommandSelection.SingleRecord };
            // DefaultViewData of a fresh PageData holds no record, which is the case a
            // SingleRecord command has to handle.
            var empty = new PageData(logger, null, null).DefaultViewData;

            // When the fourth argument is false, the command stays visible but is disabled.
            executor.GetStates("P", empty, command, false, out var visible, out var enabled);
            Assert.True(visible);
            Assert.False(enabled);

            // On the same empty view data, a true fourth argument enables the command.
            executor.GetStates("P", empty, command, true, out _, out enabled);
            Assert.True(enabled);
        }

        [Fact]
        public async Task ASignedDocumentTheServerFailsToSaveFailsTheCall()
        {
            // The projection declares ValidateAndSaveDocument, and the client metadata names
            // projection "P", so the service can find the action it calls.
            var projection = new CpiProjection { Name = "P", Actions = new Dictionary<string, CpiAction> { ["ValidateAndSaveDocument"] = new CpiAction() } };
            var service = new DocumentSigningService();
            service.Intialize(ClientMetadata.Create(FrameworkTestHost.Logger, new CpiMetadata { Clients = new[] { new CpiClientMetadata { Name = "P", Projection = projection } } }), new FailingOnlineDataHandler());

            // The failed ExecuteResult surfaces as an AggregateException that wraps the handler's
            // exception, so its message can be checked through InnerException.
            var error = await Assert.ThrowsAsync<AggregateException>(() => service.ReturnSignedDocument("Order", "ORDER_NO=1^", "Rita Okafor", new byte[] { 1 }, new byte[] { 2 }));
            Assert.Equal("Document not saved", error.InnerException.Message);
        }

        [Fact]
        public async Task DocumentListLoadsTheRecordsDocuments()
        {
            // Two documents are listed, but only manual.pdf is on the device.
            var handler = new TestDocumentHandler();
            handler.Documents.Add(new DocRevisionInfo { DocumentRevision = new DocReferenceObject { Title = "Manual" }, EdmFile = new EdmFile { FileName = "manual.pdf" } });
            handler.Documents.Add(new DocRevisionInfo { DocumentRevision = new DocReferenceObject { Title = "Drawing" }, EdmFile = new EdmFile { FileName = "drawing.pdf", AttachmentStatus = AttachmentStatus.UploadQueued } });
            handler.LocalFiles.Add("manual.pdf");
            var list = new DocumentsListData(new EventAggregator(), handler, null);

            // The list is loaded for entity "Order" with key "ORDER_NO=1^".
            await list.Load(new AttachmentNavParam(null, "Order", "ORDER_NO=1^", true));

            Assert.True(list.CanAccessDocuments);
            Assert.Equal(new[] { "Manual", "Drawing" }, list.Items.Select(x => x.Description));
            // Manual counts as Downloaded because its file exists locally.
            Assert.Equal(AttachmentStatus.Downloaded, list.Items[0].Status);
            // Drawing has no local file, so its status stays UploadQueued as it was set.
            Assert.Equal(AttachmentStatus.UploadQueued, list.Items[1].Status);
            // The title is the localized count format filled in with the two loaded documents.
            Assert.Equal(string.Format(Strings.DocumentsCount, 2), list.Title);
        }
    }

    /// <summary>
    /// A server that is reachable but refuses every action.
    /// </summary>
    internal sealed class FailingOnlineDataHandler : IOnlineDataHandler
    {
        public string UserName => "TECH1";
        public int DeviceId => 1;
        public string AppName => "MWO";
        public bool IsOnline => true;

        /// <summary>
        /// The failure is returned inside a completed task rather than thrown, so the caller's own
        /// handling of the result turns it into an exception.
        /// </summary>
        public Task<ExecuteResult> CallActionAsync(string projectionName, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken) =>
            Task.FromResult(new ExecuteResult(new InvalidOperationException("Document not saved")));

        /// <summary>
        /// Every other member throws, so a test that reaches one by mistake fails at once.
        /// </summary>
        public Task<EntityQueryResult> GetRecordsAsync(EntityQuery query, CancellationToken cancelToken) => throw new NotSupportedException();
        public Task<ExecuteResult> EntityPrepareAsync(string projectionName, string entityName, CancellationToken cancelToken, string entitySetName = "") => throw new NotSupportedException();
        public Task<ExecuteResult> EntityInsertAsync(string projectionName, RemoteRow row, CancellationToken cancelToken) => throw new NotSupportedException();
        public Task<ExecuteResult> EntityUpdateAsync(string projectionName, RemoteRow row, IEnumerable<string> changedMembers, CancellationToken cancelToken) => throw new NotSupportedException();
        public Task<ExecuteResult> EntityDeleteAsync(string projectionName, RemoteRow row, CancellationToken cancelToken) => throw new NotSupportedException();
        public Task<ExecuteResult> CallBoundActionAsync(string projectionName, RemoteRow row, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken) => throw new NotSupportedException();
        public Task<ExecuteResult> CallFunctionAsync(string projectionName, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken) => throw new NotSupportedException();
        public Task<ExecuteResult> CallBoundFunctionAsync(string projectionName, RemoteRow row, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken) => throw new NotSupportedException();
    }

    /// <summary>
    /// Documents of one record, with the files that are on the device.
    /// </summary>
    internal sealed class TestDocumentHandler : IDocumentHandler
    {
        /// <summary>
        /// Both collections are filled by the test before the handler is used. Documents backs the
        /// count and the list, and LocalFiles decides whether a file exists.
        /// </summary>
        public List<DocRevisionInfo> Documents { get; } = new List<DocRevisionInfo>();
        public HashSet<string> LocalFiles { get; } = new HashSet<string>();

        public Task<bool> IsEnabledFor(string entityName) => Task.FromResult(true);
        public Task<bool> CanCreateNew(string entityName, string keyRef) => Task.FromResult(true);
        /// <summary>
        /// The count always follows Documents, so it matches the list returned below.
        /// </summary>
        public Task<int> GetDocumentCountAsync(string entityName, string keyRef) => Task.FromResult(Documents.Count);
        public Task<IReadOnlyList<DocRevisionInfo>> GetDocumentInfosAsync(string entityName, string keyRef) => Task.FromResult<IReadOnlyList<DocRevisionInfo>>(Documents);
        /// <summary>
        /// Whether the file exists is decided once, by looking up its file name in LocalFiles, when
        /// the handle is made.
        /// </summary>
        public Task<ILocalFileInfo> GetLocalFileForDocumentAsync(EdmFile edmFile) => Task.FromResult<ILocalFileInfo>(new LocalFile(edmFile.FileName, LocalFiles.Contains(edmFile.FileName)));
        public Task CleanupOldDocuments() => Task.CompletedTask;

        /// <summary>
        /// A local file handle that uses the bare file name as both its path and its full path,
        /// with existence fixed when it is built. Its other operations do nothing: it opens an
        /// empty stream and reports no folder.
        /// </summary>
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
}
