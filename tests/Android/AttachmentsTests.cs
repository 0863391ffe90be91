using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.StandIn;
using Unity;
using Weltador.Mobile.MWorkOrder.Tests.Framework;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Model;
using WelriVio.Framework;
using WelriVio.Framework.UI.Attachments;
using WelriVio.Framework.UI.Navigation;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>Job 21: the attachments screen of a record lists its documents and pictures in tabs.</summary>
    [Collection("Android")]
    public class AttachmentsTests
    {
        [Fact]
        public void TheAttachmentsScreenListsTheRecordsDocuments()
        {
            using var device = AndroidTestHost.Start();
            using var account = new OfflineAccount(device, 7302);
            var documents = new TestDocumentHandler();
            documents.Documents.Add(new DocRevisionInfo { DocumentRevision = new DocReferenceObject { Title = "Pump manual" }, EdmFile = new EdmFile { FileName = "pump.pdf" } });
            device.Container.RegisterInstance<IDocumentHandler>(documents);
            device.Container.RegisterInstance<IMediaHandler>(new NoMedia());
            var navigator = new Navigator((global::Android.App.Application)global::Android.App.Application.Context);
            device.Container.RegisterInstance<INavigator>(navigator);
            account.Login();
            AndroidTestHost.Launch<HostActivity>();

            AndroidTestHost.Await(() => navigator.NavigateToAsync(FrameworkLocations.Attachments, new AttachmentNavParam("Attachments", "WorkOrder", "WO_NO=1^", false).ToNavigationParameter()));

            Assert.IsType<AttachmentsActivity>(Device.CurrentActivity);
            var documentsTab = string.Format(WelriVio.Localization.Strings.DocumentsCount, 1);
            Assert.Contains(documentsTab, Screen.Describe());
            Driver.Tap(documentsTab);
            Assert.True(Driver.Find("Pump manual") != null, Screen.Describe());
            AndroidTestHost.AssertNoCrash();
        }

        private sealed class NoMedia : IMediaHandler
        {
            public Task<bool> IsEnabledFor(string entityName) => Task.FromResult(true);
            public Task<int> GetMediaCountAsync(string entityName, string keyRef) => Task.FromResult(0);
            public Task<IReadOnlyList<MediaInfo>> GetMediaAsync(string entityName, string keyRef) => Task.FromResult<IReadOnlyList<MediaInfo>>(new MediaInfo[0]);
            public Task<ILocalFileInfo> GetLocalFileForMediaAsync(MediaLibraryItem mediaItem) => Task.FromResult<ILocalFileInfo>(null);
            public Task CleanupOldMedia() => Task.CompletedTask;
            public MediaInfo AddBinaryMedia(FwDataContext ctx, string luName, string keyRef, string title, string description, string fileName, Stream data) => throw new System.NotSupportedException();
        }
    }
}
