using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Framework.UI.Attachments;
using WelriVio.Framework.UI.Elements.Groups;
using WelriVio.Framework.UI.Pages;
using WelriVio.Localization;
using WelriVio.Metadata.Cpi;
using Prism.Events;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Framework
{
    [Collection("Framework")]
    public class MetadataClientTests
    {
        private static RemoteRow Order(string description)
        {
            var row = new RemoteRow("order");
            ((RowBase)row)["Description"] = description;
            return row;
        }

        [Fact]
        public async Task ElementPageShowsItsRecordAndSavesWhatIsEdited()
        {
            var host = new MetadataClientTestHost();
            host.Data.Rows.Add(Order("Pump"));
            var page = host.CreateElementPage();

            Assert.True(await page.LoadPageAsync(new MetadataPageNavParam("P", "OrderPage")));
            var field = Assert.IsType<GroupElement>(Assert.Single(page.Elements.Elements)).FindField("Description");
            Assert.Equal("Pump", field.Value);

            field.Value = "Valve";
            Assert.True(page.HasChanges);
            Assert.True(await page.SaveChangesAsync());

            Assert.Equal(new[] { "Description" }, Assert.Single(host.Data.Updates));
            Assert.False(page.HasChanges);
        }

        [Fact]
        public async Task CommandRunsItsCallsOnTheViewsRecord()
        {
            var host = new MetadataClientTestHost();
            host.Data.Rows.Add(Order("Pump"));
            var page = host.CreateElementPage();
            await page.LoadPageAsync(new MetadataPageNavParam("P", "OrderPage"));
            var command = MetadataClientTestHost.ActionCommand("Report", "Report", new Dictionary<string, string> { ["Text"] = "${Note}" });
            command.Vars = new Dictionary<string, CpiTypeInfo> { ["Note"] = new CpiTypeInfo { DataType = CpiDataType.Text } };
            command.Execute = new[]
            {
                new CpiExecute { Call = new CpiExecuteCall { Method = CpiExecuteCallMethod.Set, Args = new CpiSetCallArgs { Value = "${Description} checked" } }, Assign = "Note" },
                command.Execute[0]
            };

            var result = await host.Executor.ExecuteAsync("P", page.Data.DefaultViewData, command);

            Assert.False(result.Failed);
            var action = Assert.Single(host.Data.Actions);
            Assert.Equal("Pump checked", action.Item2["Text"]);
        }

        [Fact]
        public void RecordCommandIsDisabledWithoutARecord()
        {
            var host = new MetadataClientTestHost();
            var command = new CpiCommand { Name = "Report", Selection = CpiCommandSelection.SingleRecord };
            var empty = new PageData(host.Logger, host.Metadata, host.Data).DefaultViewData;

            host.Executor.GetStates("P", empty, command, false, out var visible, out var enabled);
            Assert.True(visible);
            Assert.False(enabled);

            host.Executor.GetStates("P", empty, command, true, out _, out enabled);
            Assert.True(enabled);
        }

        [Fact]
        public async Task AssistantStepsThroughItsStepsAndFinishes()
        {
            var host = new MetadataClientTestHost();
            var assistant = host.CreateAssistantPage();
            var closed = false;
            assistant.Closed += (s, e) => closed = true;

            Assert.True(await assistant.LoadPageAsync(new MetadataPageNavParam("P", "NewOrder")));
            Assert.Equal("Describe", assistant.CurrentStep.Name);
            Assert.False(await assistant.ExecuteAsync(AssistantCommand.Next));

            assistant.Data.DefaultViewData.Record.Assign("Description", "Pump");
            Assert.True(await assistant.ExecuteAsync(AssistantCommand.Next));
            Assert.Equal("Confirm", assistant.CurrentStep.Name);
            Assert.True(await assistant.ExecuteAsync(AssistantCommand.Finish));

            Assert.True(closed);
            Assert.True(assistant.Result.Is(ExecuteResult.Ok));
            var action = Assert.Single(host.Data.Actions);
            Assert.Equal("CreateOrder", action.Item1);
            Assert.Equal("Pump", action.Item2["Description"]);
        }

        [Fact]
        public async Task DocumentListLoadsTheRecordsDocuments()
        {
            var handler = new TestDocumentHandler();
            handler.Documents.Add(new DocRevisionInfo { DocumentRevision = new DocReferenceObject { Title = "Manual" }, EdmFile = new EdmFile { FileName = "manual.pdf" } });
            handler.Documents.Add(new DocRevisionInfo { DocumentRevision = new DocReferenceObject { Title = "Drawing" }, EdmFile = new EdmFile { FileName = "drawing.pdf", AttachmentStatus = AttachmentStatus.UploadQueued } });
            handler.LocalFiles.Add("manual.pdf");
            var list = new DocumentsListData(new EventAggregator(), handler, null);

            await list.Load(new AttachmentNavParam(null, "Order", "ORDER_NO=1^", true));

            Assert.True(list.CanAccessDocuments);
            Assert.Equal(new[] { "Manual", "Drawing" }, list.Items.Select(x => x.Description));
            Assert.Equal(AttachmentStatus.Downloaded, list.Items[0].Status);
            Assert.Equal(AttachmentStatus.UploadQueued, list.Items[1].Status);
            Assert.Equal(string.Format(Strings.DocumentsCount, 2), list.Title);
        }
    }
}
