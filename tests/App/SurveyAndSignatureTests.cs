using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using SQLitePCL;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Weltador.Mobile.MWorkOrder.Screens.Surveys;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>An e-form answered from the side menu, and the customer signature and report-in when a work order is completed.</summary>
    [Collection("App")]
    public class SurveyAndSignatureTests
    {
        public SurveyAndSignatureTests(Phone phone)
        {
            phone.Use();
        }

        [Fact]
        public void Eform_AsksEveryQuestion_AndSavesEachAnswer()
        {
            Phone.FromDrawer("E-forms", "EformsList");
            Driver.Pick("List", 0);
            Phone.WaitForText("Is the work area isolated?");
            // The question needs a remark on No: Continue stays off until one is typed.
            Driver.Tap("No");
            Assert.Contains("\"Continue\" (disabled)", Screen.Describe());
            Driver.Tap("Yes");
            Driver.Tap("Continue");
            Phone.WaitForText("Helmet");
            Driver.Tap("Helmet");
            Driver.Tap("Continue");
            // The optional open question is asked, not passed over as a statement.
            Phone.WaitForText("OpenEndedControlView");
            Driver.Type("EditText", "Gate locked");
            Driver.Tap("Continue");
            Phone.WaitForText("Thank you.");
            Driver.Tap("Continue");
            Phone.WaitFor("EformsList");
            var answers = Answers();
            Assert.Contains("2|PPE|1", answers);
            Assert.Contains("3||Gate locked", answers);
        }

        [Fact]
        public void CompletingAWorkOrder_SavesTheCustomerSignature()
        {
            OpenCompletion();
            Driver.Tap("actionBtnNext");
            Phone.WaitForText("\"Customer signature\"");
            Phone.Type("Field_MobileSignedBy", "Rita Okafor");
            Driver.Tap("signatureBtn");
            Phone.WaitForText("SignatureField");
            Driver.Tap("SignatureField");
            Driver.Tap("Confirm");
            Driver.Tap("actionBtnNext");
            Phone.WaitForText("\"My signature\"");
            Assert.Contains("CUSTOMER|Rita Okafor|PNG", Rows("select mob_signature_type, mob_signed_by, substr(mob_signature, 2, 3) from mobile_task_signature"));
            // Back on the customer page, the saved signature is loaded again.
            Driver.Tap("actionBtnBack");
            Phone.WaitForText("\"Rita Okafor\"");
            // Leaving the wizard keeps the work order pending completion.
            Driver.Back();
            Phone.WaitForText("\"Complete\"");
        }

        [Fact]
        public void TheSignaturePad_IsLaidOutOnce_WhenTheUserLeavesTheAppAndReturns()
        {
            OpenCompletion();
            Driver.Tap("actionBtnNext");
            Phone.WaitForText("\"Customer signature\"");
            Driver.Tap("signatureBtn");
            Phone.WaitForText("SignatureField");
            var pad = (ViewGroup)Driver.Find("SignatureField").Parent;
            // Another screen comes over the app and goes: the work order screen and its dialogs stop and start again.
            var screen = Device.CurrentActivity;
            Device.Loop.Send(_ => screen.StartActivity(new Intent(screen, typeof(Android.HostActivity))), null);
            Phone.WaitFor("HostActivity");
            Driver.Back();
            Phone.WaitFor("ExecutionInstanceTabs");
            Assert.Equal(1, pad.ChildCount);
            Driver.Tap("Confirm");
            Driver.Back();
            Phone.WaitForText("\"Complete\"");
        }

        [Fact]
        public void ReportIn_TheCauseChosen_GivesFunctionAndComponent_AndIsSavedOnTheTask()
        {
            OpenCompletion();
            Driver.Tap("Field_JtTask.ErrorClass");
            Phone.WaitForText("Class A");
            Driver.Tap("Class A");
            foreach (var (field, code) in new[] { ("Field_ItemClassSummary", "PUMP"), ("Field_FaultTypeSummary", "MECH"), ("Field_CauseSummary", "WEAR") })
            {
                Driver.Tap(field);
                Phone.WaitForText("\"" + code + " | ");
                Driver.Tap(code);
            }
            // The item class and fault type give the function; the cause, the failing component.
            Phone.WaitForText("\"Shaft sealing\"");
            Driver.Tap("actionBtnNext");
            Phone.WaitForText("\"Customer signature\"");
            Assert.Contains("A|PUMP|SEAL|MECH|WEAR|SEAL", Rows("select error_class, item_class_id, item_class_function, error_type, error_cause, failing_component from jt_task where wo_no = 2003"));
            // The wizard is left: the test ends once the app's handlers it started have.
            Driver.Back();
        }

        [Fact]
        public void Survey_WhoseRunnerCannotBeFetched_ShowsTheError_AndClosesAsCancelled()
        {
            var screen = Device.CurrentActivity;
            var handler = new SurveyViewHandler(null);
            handler.Initialize(new FailingSurveyHandler(), WelriVio.Framework.Resolver.Resolve<IDialogService>(), WelriVio.Framework.Resolver.Resolve<IActivityService>());
            SurveyResult result = null;
            handler.SurveyClosed += (sender, closed) => result = closed;
            Device.Loop.Send(_ => handler.AttachToView(new LinearLayout(screen)), null);
            Phone.WaitForText("Survey store unavailable");
            Driver.DialogButton("positive");
            Device.Pump(300);
            Assert.True(result?.Cancelled, "no cancelled result");
        }

        [Fact]
        public void ReportIn_EditsTyped_AreKeptWhenTheUserLeavesAndReturns_AndSaved()
        {
            var screen = Device.CurrentActivity;
            var intent = new Intent(screen, typeof(ExecutionInstanceReportIn));
            NavigationHelper.SetNavigationParameter(intent, ExecutionInstancesNavParam.FromList(new WorkTaskKey(2003, 3, 3003, 1)));
            Device.Loop.Send(_ => screen.StartActivity(intent), null);
            Phone.WaitFor("ExecutionInstanceReportIn");
            Phone.WaitForText("Field_JtTask.PerformedWork");
            Phone.Type("Field_JtTask.PerformedWork", "Seal replaced, no leak");
            // Another screen comes over the report-in and goes: the report-in stops and starts again.
            var reportIn = Device.CurrentActivity;
            Device.Loop.Send(_ => reportIn.StartActivity(new Intent(reportIn, typeof(Android.HostActivity))), null);
            Phone.WaitFor("HostActivity");
            Device.Loop.Send(_ => Device.CurrentActivity.Finish(), null);
            Phone.WaitFor("ExecutionInstanceReportIn");
            Phone.WaitForText("Seal replaced, no leak");
            Driver.Menu("Save");
            Device.Pump(500);
            Assert.Contains("Seal replaced, no leak", Rows("select performed_work from jt_task where wo_no = 2003"));
            Driver.Back();
        }

        /// <summary>The completion wizard of work order 2003 (the report-in first), which no test outside this class moves.</summary>
        private static void OpenCompletion()
        {
            Phone.OpenAt("2003", "Pending completion", "Pending completion");
            Phone.WaitForText("\"Complete\"");
            Driver.Tap("Complete");
            Phone.WaitForText("actionBtnNext");
        }

        private static List<string> Answers() => Rows("select question_id, alternative_id, answer from survey_answer");

        /// <summary>The rows of a query on the app's database, columns joined by |.</summary>
        private static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            // The app's data folder; a later login (another test's) may open a new database file there.
            var folder = Path.GetDirectoryName(WelriVio.Utility.DataSourceHelper.Instance.GetPath("database_1.db"));
            var file = new DirectoryInfo(folder).GetFiles("database_*.db").OrderByDescending(f => f.LastWriteTimeUtc).First();
            raw.sqlite3_open_v2(file.FullName, out var db, raw.SQLITE_OPEN_READONLY, null);
            raw.sqlite3_prepare_v2(db, sql, out var stmt);
            while (raw.sqlite3_step(stmt) == raw.SQLITE_ROW)
                rows.Add(string.Join("|", Enumerable.Range(0, raw.sqlite3_column_count(stmt)).Select(i => raw.sqlite3_column_text(stmt, i).utf8_to_string())));
            raw.sqlite3_finalize(stmt);
            raw.sqlite3_close(db);
            return rows;
        }

        private sealed class FailingSurveyHandler : ISurveyHandler
        {
            public Task<ISurveyRunner> GetSurveyRunnerAsync(SurveyEntryPoint entryPoint) => GetSurveyRunnerAsync(entryPoint, null);

            public Task<ISurveyRunner> GetSurveyRunnerAsync(SurveyEntryPoint entryPoint, params string[] surveyIds) => Task.FromException<ISurveyRunner>(new System.InvalidOperationException("Survey store unavailable"));
        }
    }
}
