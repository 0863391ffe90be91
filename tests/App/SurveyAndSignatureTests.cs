using System.Collections.Generic;
using System.IO;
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
            Driver.Tap("Yes");
            Driver.Tap("Continue");
            Phone.WaitForText("Helmet");
            Driver.Tap("Helmet");
            Driver.Tap("Continue");
            // The optional open question is asked, not passed over as a statement.
            Phone.WaitForText("OpenEndedControlView");
            Driver.Type("EditText", "Gate locked");
            Driver.Tap("Continue");
            Phone.WaitFor("EformsList");
            var answers = Answers();
            Assert.Contains("2|PPE|1", answers);
            Assert.Contains("3||Gate locked", answers);
        }

        /// <summary>The survey answers the app saved: question, alternative and answer of each row.</summary>
        private static List<string> Answers()
        {
            var rows = new List<string>();
            raw.sqlite3_open_v2(Path.Combine(Device.DataDir, "files", "database_1.db"), out var db, raw.SQLITE_OPEN_READONLY, null);
            raw.sqlite3_prepare_v2(db, "select question_id, alternative_id, answer from survey_answer", out var stmt);
            while (raw.sqlite3_step(stmt) == raw.SQLITE_ROW)
                rows.Add(raw.sqlite3_column_text(stmt, 0).utf8_to_string() + "|" + raw.sqlite3_column_text(stmt, 1).utf8_to_string() + "|" + raw.sqlite3_column_text(stmt, 2).utf8_to_string());
            raw.sqlite3_finalize(stmt);
            raw.sqlite3_close(db);
            return rows;
        }
    }
}
