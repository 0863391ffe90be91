/*
 * Backs a form that either shows one existing document of a record or adds a new one, depending on
 * whether the navigation parameter carries a document reference row id. Load fetches the record's
 * documents through the document handler and switches field visibility and read-only state between
 * view mode and add mode. In add mode, saving creates and connects the document rows, inserts a
 * file row queued for upload, copies the picked file into that row's local file, then publishes a
 * data-changed event. In view mode, the open command launches the locally stored file.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.Attachments
{
    /// <summary>
    /// The details of one document of a record: its title, class, file and status, with a command
    /// that opens the file. Without a document it adds one: a title and a picked file become a new
    /// document connected to the record, whose file the document sync uploads.
    /// </summary>
    public sealed class DocumentFormData : FormData
    {
        private readonly IDocumentHandler _documentHandler;
        private readonly IDialogService _dialogService;
        private readonly IFileService _fileService;
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigator _navigator;
        private DocumentNavParam _navParam;
        private DocRevisionInfo _document;
        private string _formTitleText;

        public TextField TitleField { get; } = new TextField { Id = "Title", Name = Properties.Resources.AttachmentTitle };
        public TextField ClassField { get; } = new TextField { Id = "DocClass", Name = Strings.Details, IsReadOnly = true };
        public TextField StatusField { get; } = new TextField { Id = "Status", Name = Strings.Status, IsReadOnly = true };
        public FilePickerField FileField { get; } = new FilePickerField { Id = "File", Name = Properties.Resources.AttachmentFile };
        public Command OpenCommand { get; }
        public bool NavigateBackOnSave { get; set; }
        /// <summary>
        /// Requires a loaded parameter: before Load, or after Load(null), this is false, so the
        /// form is not in add mode.
        /// </summary>
        public bool IsNew => _navParam != null && _navParam.DocumentReferenceRowId == null;

        public string FormTitleText
        {
            get => _formTitleText;
            private set => SetProperty(ref _formTitleText, value);
        }

        public DocumentFormData(ILookupService lookupService, IDocumentHandler documentHandler, IDialogService dialogService, IToastService toastService,
            IMetadata metadata, IFileService fileService, IAppParameters appParams, IEventAggregator eventAggregator, INavigator navigator)
        {
            _documentHandler = documentHandler;
            _dialogService = dialogService;
            _fileService = fileService;
            _eventAggregator = eventAggregator;
            _navigator = navigator;
            FileField.FileService = fileService;
            // The command can run only while the loaded document has a file row; Load raises
            // CanExecuteChanged because it replaces _document.
            OpenCommand = Command.FromAsyncMethod(OpenAsync, () => _document?.EdmFile != null);
            SetupForm();
            // Edits count as changes only in add mode; in view mode the fields are read-only and
            // HasChanges stays false.
            TitleField.ValueChanged += (s, e) => HasChanges = IsNew;
            FileField.ValueChanged += (s, e) => HasChanges = IsNew;
        }

        protected override Form OnSetupForm()
        {
            var form = new Form();
            form.AllFields.Add(TitleField);
            form.AllFields.Add(ClassField);
            form.AllFields.Add(StatusField);
            form.AllFields.Add(FileField);
            return form;
        }

        public async Task Load(DocumentNavParam navParam)
        {
            _navParam = navParam;
            _document = null;
            if (navParam?.DocumentReferenceRowId != null)
            {
                var documents = await _documentHandler.GetDocumentInfosAsync(navParam.EntityName, navParam.KeyRef);
                // If no revision has the requested row id, _document stays null while IsNew stays
                // false, so the form shows an empty read-only view.
                _document = documents.FirstOrDefault(x => x.DocumentRevision?.RowId == navParam.DocumentReferenceRowId.Value);
            }

            TitleField.Value = _document?.DocumentRevision?.Title;
            ClassField.Value = _document?.DocumentClass?.DocClass ?? _document?.DocumentRevision?.DocClass;
            // A document without a file row is shown as NotDownloaded, which maps to the None
            // text.
            StatusField.Value = (_document?.EdmFile?.AttachmentStatus ?? AttachmentStatus.NotDownloaded).ToLocalisedString();
            // Example: a parameter without a row id gives IsNew true, so title and file are
            // editable and required, class and status are hidden, and the title reads Add New.
            TitleField.IsReadOnly = !IsNew;
            TitleField.IsRequired = IsNew;
            FileField.IsReadOnly = !IsNew;
            FileField.IsRequired = IsNew;
            FileField.IsVisible = IsNew;
            ClassField.IsVisible = !IsNew;
            StatusField.IsVisible = !IsNew;
            FormTitleText = IsNew ? Strings.AddNew : _document?.DocumentRevision?.Title;
            // Reset after the field values are assigned, because those assignments fire the
            // ValueChanged handlers that set HasChanges.
            HasChanges = false;
            OpenCommand.RaiseCanExecuteChanged();
        }

        private async Task OpenAsync()
        {
            // _document.EdmFile is non-null here because OpenCommand only executes when it is.
            var localFile = await _documentHandler.GetLocalFileForDocumentAsync(_document.EdmFile);
            // If the local copy is missing, an alert is shown instead of launching the file.
            if (!await localFile.ExistsAsync())
            {
                await _dialogService.Alert(FormTitleText, Strings.NoAttachmentsToPreview);
                return;
            }

            await _fileService.LaunchFileAsync(new PickedFile { Data = localFile, FileName = _document.EdmFile.FileName });
        }

        protected override async Task OnSaveChangesAsync()
        {
            // Existing documents are read-only in this form, so there is nothing to save.
            if (!IsNew)
            {
                return;
            }

            // The file field is required in add mode; reaching save without a picked file throws.
            var picked = FileField.PickedFile ?? throw new InvalidOperationException("No file was picked");
            var provider = Resolver.Resolve<WelriVio.AppData.Model.IDataContextProvider>();
            var ctx = provider.CreateDataContext();
            // The handler outputs the issue and reference rows it created; the reference supplies
            // the keys for the file row below.
            DocumentHandler.CreateAndConnectDoc(ctx, _navParam.EntityName, _navParam.KeyRef, TitleField.Value as string, out var issue, out var reference);
            var edmFile = new EdmFile
            {
                DocClass = reference.DocClass,
                DocNo = reference.DocNo,
                DocSheet = reference.DocSheet,
                DocRev = reference.DocRev,
                DocType = "ORIGINAL",
                FileNo = 1,
                FileName = picked.FileName,
                FileType = System.IO.Path.GetExtension(picked.FileName ?? string.Empty).TrimStart('.').ToUpperInvariant(),
                AttachmentStatus = AttachmentStatus.UploadQueued
            };
            ctx.EdmFiles.InsertOnSubmit(edmFile);
            // The rows are committed before the file is copied, so the local file path is built
            // from a file row that is already stored.
            ctx.SubmitChanges(true);
            // The change set lists the issue, reference and file rows so that listeners of the
            // event can refresh them.
            var changeSet = new DataChangeSet();
            changeSet.AddRow(ctx.Model, issue);
            changeSet.AddRow(ctx.Model, reference);
            changeSet.AddRow(ctx.Model, edmFile);

            var localFile = await _documentHandler.GetLocalFileForDocumentAsync(edmFile);
            using (var source = await picked.ReadAsync())
            using (var target = await localFile.OpenStreamAsync(LocalFileMode.Create, LocalFileAccess.ReadWrite))
            {
                await source.CopyToAsync(target);
            }

            // The event is skipped when no aggregator was supplied; the sender name identifies
            // this form as the source.
            _eventAggregator?.GetEvent<DataChangedEvent>().Publish(new DataChangedEventArgs(changeSet, nameof(DocumentFormData)));
            if (NavigateBackOnSave)
            {
                await _navigator.NavigateBackAsync();
            }
        }
    }
}
