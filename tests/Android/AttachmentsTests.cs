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
    /// <summary>The attachments screen of a record lists its documents and pictures in tabs.</summary>
    [Collection("Android")]
    public class AttachmentsTests
    {
        [Fact]
        public void TheAttachmentsScreenListsTheRecordsDocuments()
        {
            using var device = AndroidTestHost.Start();
            // Each test here uses its own account id (7301, 7302, 7307, 7321), so each has its own
            // database, created here and deleted on dispose.
            using var account = new OfflineAccount(device, 7302);
            device.Container.RegisterInstance<ILocalStorage>(new Weltador.Mobile.MWorkOrder.Utils.LocalStorage());
            var navigator = new Navigator((global::Android.App.Application)global::Android.App.Application.Context);
            device.Container.RegisterInstance<INavigator>(navigator);
            account.Login();
            var ctx = account.Db.CreateDataContext();
            // These rows are submitted before CreateAndConnectDoc runs: the document class MANUAL
            // and a DocReferenceObject connection for the WorkOrder entity.
            ctx.MobileDocClasses.InsertOnSubmit(new MobileDocClass { DocClass = "MANUAL" });
            ctx.ObjectConnectionConfigs.InsertOnSubmit(new ObjectConnectionConfig { Entity = "WorkOrder", ProviderName = "DocReferenceObject" });
            ctx.SubmitChanges(false);
            DocumentHandler.CreateAndConnectDoc(ctx, "WorkOrder", "WO_NO=1^", "Pump manual", out var issue, out _);
            // The file row takes its class, number, sheet and revision from the issue just
            // created, so it belongs to that document; it is file number 1 of type ORIGINAL.
            ctx.EdmFiles.InsertOnSubmit(new EdmFile { DocClass = issue.DocClass, DocNo = issue.DocNo, DocSheet = issue.DocSheet, DocRev = issue.DocRev, DocType = "ORIGINAL", FileNo = 1, FileName = "pump.pdf" });
            ctx.SubmitChanges(false);
            // Navigation starts from a shown screen, the plain host activity.
            AndroidTestHost.Launch<HostActivity>();

            // Await pumps the UI loop until the navigation task finishes, failing after 20 s.
            AndroidTestHost.Await(() => navigator.NavigateToAsync(FrameworkLocations.Attachments, new AttachmentNavParam("Attachments", "WorkOrder", "WO_NO=1^", false).ToNavigationParameter()));

            Assert.IsType<AttachmentsActivity>(Device.CurrentActivity);
            // The tab label is the localized count text with 1, the single document seeded above.
            var documentsTab = string.Format(WelriVio.Localization.Strings.DocumentsCount, 1);
            // This waits until the screen's description shows that label, and only then taps it.
            RemoteAssistanceTests.WaitFor(() => Screen.Describe().Contains(documentsTab));
            Driver.Tap(documentsTab);
            // The screen description is the failure message, showing what was on screen instead.
            Assert.True(Driver.Find("Pump manual") != null, Screen.Describe());
            AndroidTestHost.AssertNoCrash();
        }
    }
}
