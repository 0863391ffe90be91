using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using SQLitePCL;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>Jobs 14 and 22: an e-form answered from the side menu, and the customer signature when a work order is completed.</summary>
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
            // No other test moves work order 2003 on from work started.
            Driver.Tap("2003");
            Phone.WaitFor("ExecutionInstanceTabs");
            Phone.WaitForText("\"Pending completion\"");
            Driver.Tap("Pending completion");
            Phone.WaitForText("\"Complete\"");
            Driver.Tap("Complete");
            Phone.WaitForText("actionBtnNext");
            Driver.Tap("actionBtnNext");
            Phone.WaitForText("\"Customer signature\"");
            Driver.Tap("signatureBtn");
            Phone.WaitForText("SignatureField");
            Driver.Tap("SignatureField");
            Driver.Tap("Confirm");
            Driver.Tap("actionBtnNext");
            Phone.WaitForText("\"My signature\"");
            Assert.Contains("CUSTOMER|Sam Keeper|PNG", Rows("select mob_signature_type, mob_signed_by, substr(mob_signature, 2, 3) from mobile_task_signature"));
            // Leaving the wizard keeps the work order pending completion.
            Driver.Back();
            Phone.WaitForText("\"Complete\"");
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
    }
}
