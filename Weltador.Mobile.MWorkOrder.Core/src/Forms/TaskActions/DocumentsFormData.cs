/*
 * Drives a form for adding or revising one document attached to a work task. A load method (new,
 * existing or reload) sets the task and revision, then InitialiseDocumentManagement resets tracked
 * changes and recomputes the edit mode, field visibility and file-type choices. Choosing a file
 * from the gallery or camera stores it in DocumentData and puts the form into editing. Saving
 * uploads the file as a new document or a new revision, or submits plain row edits when no file
 * was chosen. Status changes pushed through UpdateDocumentStatusChanged go back through the row's
 * PropertyChanged handler to refresh the download and view commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using System.Collections.ObjectModel;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
	public partial class DocumentsFormData : FormData
	{
		#region Constants

		/// <summary>
		/// Form name passed to the UI controller's form builder in OnSetupForm.
		/// </summary>
		private const string DocumentManagementFormName = "TaskDocuments";

		#endregion

		#region Fields

		private readonly IDataHandler _data;
		private readonly IUpdateHandler _updateHandler;
		private readonly IAppLookupService _lookupController;
		private readonly IUiController _uiController;
		private readonly IAppPermissions _permissions;
		private readonly IDocumentHandler _documentHandler;
		private readonly IDialogService _dialogService;
		private readonly IToastService _toastService;
		private readonly IAppNavigationService _navigation;
		private readonly IEventAggregator _eventAggregator;

		/// <summary>
		/// Current work task, set by the load methods; the permission checks, key references and
		/// navigation all read it.
		/// </summary>
		private WorkTask _wt;
		/// <summary>
		/// Cached result of the last CanAddNewDocument call, which UpdateFormState and
		/// UpdateFieldStates read without awaiting again.
		/// </summary>
		private bool _canAddNewDocument;
		private string _formTitleText;
		private EditingControlState _state;
		private MobileDocClassRow _documentClass;
		private MobileDocClassSummary _documentClassSummary;
		private MobileDocumentRevisionRow _documentRevision;
		private string _newDocRev;
		private NativeDocumentData _documentData;
		/// <summary>
		/// Extensions of every EDM application, in list order and with duplicates kept; filled
		/// together with _edmApplications by LoadExtensionDataAsync.
		/// </summary>
		private List<string> _allowedExtensions;
		private List<EdmApplicationRow> _edmApplications;

		private LookupField _documentClassLookup;
		private ComboField _fFileTypeCombo;
		private Field _fName;
		private Field _fTitle;
		private TextField _fDocRev;
		private TextField _fNewDocRev;
		private Field _fDocRevText;
		private Field _fStatus;
		private CommandField _documentFromGalleryField;
		private CommandField _documentFromCameraField;
		private CommandField _downloadDocumentField;
		private CommandField _viewDocumentField;

		/// <summary>
		/// Set by the download command so that a DOWNLOADED status stays visible after a download
		/// the user asked for; reset on every initialise.
		/// </summary>
		private bool _downloadRequested;
		/// <summary>
		/// Whether the revision's file is already stored locally; decides whether Download or View
		/// is offered.
		/// </summary>
		private bool _fileExists;
		/// <summary>
		/// Optional task step the document belongs to; kept so reloads and saves use the same step.
		/// </summary>
		private long? _taskStepSeq;

		#endregion

		public string FormTitleText
		{
			get { return _formTitleText; }
			// Raises PropertyChanged only when the text actually changes.
			set
			{
				if (_formTitleText != value)
				{
					_formTitleText = value;
					OnPropertyChanged(() => FormTitleText);
				}
			}
		}

		public EditingControlState State
		{
			get { return _state; }
			// Each real change of state also recomputes the title, so setting State is enough to
			// keep FormTitleText in step.
			set
			{
				if (_state != value)
				{
					_state = value;
					OnPropertyChanged(() => State);
					UpdateFormTitleText();
				}
			}
		}

		public MobileDocClassRow DocumentClass
		{
			get { return _documentClass; }
			set
			{
				// Compared by reference, so assigning an equal but different row still rebuilds
				// the summary and raises both notifications.
				if (!ReferenceEquals(_documentClass, value))
				{
					_documentClass = value;
					// The lookup field binds to the summary, so the summary is rebuilt here every
					// time the class row changes and cleared with it.
					_documentClassSummary = value == null ? null : new MobileDocClassSummary(_documentClass);
					OnPropertyChanged(() => DocumentClass);
					OnPropertyChanged(() => DocumentClassSummary);
				}
			}
		}

		public MobileDocClassSummary DocumentClassSummary
		{
			get => _documentClassSummary;
		}

		public MobileDocumentRevisionRow DocumentRevision
		{
			get => _documentRevision;
			set
			{
				if (!ReferenceEquals(_documentRevision, value))
				{
					_documentRevision = value;
					OnPropertyChanged(() => DocumentRevision);
				}
			}
		}

		public string NewDocRev
		{
			// The stored text keeps what was typed; readers get it upper-cased, e.g. "b2" is read
			// as "B2", so validation and the upload both see the upper-case form.
			get => _newDocRev?.ToUpper();
			set
			{
				if (_newDocRev != value)
				{
					_newDocRev = value;
					OnPropertyChanged(() => NewDocRev);
				}
			}
		}


		public NativeDocumentData DocumentData
        {
            get { return _documentData; }
            set
            {
                if (!ReferenceEquals(_documentData, value))
                {
                    _documentData = value;
                    OnPropertyChanged(() => DocumentData);
                }
            }
        }

		public async Task<bool> CanAddNewDocument()
		{
			// Refreshes the cached flag as a side effect, which UpdateFormState depends on after a
			// new revision is loaded.
			_canAddNewDocument = await CanAddNewDocumentInternal(_wt, _data, _permissions);
			return _canAddNewDocument;
		}
		
		public bool CanReviseDocument
        {
            get => CanReviseDocumentInternal();
        }

        public Command SelectDocumentFromGalleryCommand { get; private set;}
        public Command SelectDocumentFromCameraCommand { get; private set;}
        public Command DownloadDocumentCommand { get; private set;}
        public Command ViewDocumentCommand { get; private set;}

        public DocumentsFormData(
        	IEventAggregator eventAggregator,
            IDataHandler data,
            IUpdateHandler updateHandler,
            IAppLookupService lookupController,
            IUiController uiController,
            IAppPermissions permissions,
            IDocumentHandler documentHandler,
        	IDialogService dialogService, 
        	IToastService toast,
        	IAppNavigationService navigation)
        {
            _data = data;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _permissions = permissions;
            _lookupController = lookupController;
            _documentHandler = documentHandler;

            _dialogService = dialogService;
            _toastService = toast;
            _navigation = navigation;
        	_eventAggregator = eventAggregator;

            // Each command wraps an async handler; their IsEnabled flags are set later by
            // UpdateFieldStates.
            SelectDocumentFromGalleryCommand = Command.FromAsyncMethod(OnSelectDocumentFromGalleryCommand);
            SelectDocumentFromCameraCommand = Command.FromAsyncMethod(OnSelectDocumentFromCameraCommand);
            DownloadDocumentCommand = Command.FromAsyncMethod(OnDownloadDocumentCommand);
            ViewDocumentCommand = Command.FromAsyncMethod(OnViewDocumentCommand);

            // SetupForm comes before the two update methods because they read Form and the field
            // members that the form setup assigns.
            UpdateFormTitleText();
            SetupForm();
        	UpdateFormState();
	        UpdateFieldStates();
        }

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<DocumentsFormData>(this, DocumentManagementFormName);

            // The override must come before AddRowFields so the FileType field is built as a
            // ComboField; the cast further down depends on it.
            builder.OverrideFieldType(builder.Path(x => x.DocumentRevision.FileType), typeof(ComboField));
            builder.AddRowFields(x => x.DocumentRevision, true);
            builder.AddRowReadOnlyFields(x => x.DocumentClass, false);

            _fTitle = builder.GetField(builder.Path(x => x.DocumentRevision.Title));
            _fTitle.Editability = FieldEditability.Inserting;
            _fTitle.IsRequired = true;
            
            _fName = builder.GetField(builder.Path(x => x.DocumentRevision.FileName));
            _fName.IsReadOnly = true;

            var fField = builder.GetField(builder.Path(x => x.DocumentRevision.DocClass));
            // The document class is edited through a lookup bound to DocumentClassSummary rather
            // than the raw DocClass field.
            _documentClassLookup = builder.AddLookupField(Resources.DocumentClass, x => x.DocumentClassSummary, _uiController, fField);
            _documentClassLookup.Command = Command.FromAsyncMethod(ShowDocumentClassLookupAsync);
            _documentClassLookup.IsRequired = true;
            _documentClassLookup.IsReadOnly = false;

            _fDocRev = (TextField) builder.GetField(builder.Path(x => x.DocumentRevision.DocRev));
            _fDocRev.Editability = FieldEditability.Never;
            _fDocRev.IsVisible = false;
            _fDocRev.IsReadOnly = true;
            
            // Extra field for the revision code of a new revision; it copies the length limit and
            // text format of DocRev so both accept the same values.
            _fNewDocRev = (TextField) builder.AddField(x => x.NewDocRev);
            _fNewDocRev.Name = Resources.NewDocRev;
            _fNewDocRev.MaxLength = _fDocRev.MaxLength;
            _fNewDocRev.TextFormat = _fDocRev.TextFormat;
            _fNewDocRev.IsVisible = false;
			_fNewDocRev.Editability = FieldEditability.InsertingOrUpdating;
            _fNewDocRev.IsRequired = true;

            _fDocRevText = builder.GetField(builder.Path(x => x.DocumentRevision.DocRevText));
            _fDocRevText.Editability = FieldEditability.Never;
            _fDocRevText.IsVisible = false;
            _fDocRevText.IsReadOnly = false;

            _fStatus = builder.GetField(builder.Path(x => x.DocumentRevision.DocLineState));
			_fStatus.Name = Resources.Status;
	        _fStatus.Converter = new StatusConverter();

	        _fFileTypeCombo = (ComboField) builder.GetField(builder.Path(x => x.DocumentRevision.FileType));
	        _fFileTypeCombo.Editability = FieldEditability.Inserting;
	        _fFileTypeCombo.IsRequired = true;

            _documentFromGalleryField = builder.AddCommandField("SelectDocumentFromGalleryCommand", Resources.SelectFromGallery, SelectDocumentFromGalleryCommand);
            _documentFromCameraField = builder.AddCommandField("SelectDocumentFromCameraCommand", Resources.TakePictureWithCamera, SelectDocumentFromCameraCommand);
            _downloadDocumentField = builder.AddCommandField("DownloadDocumentCommand", Resources.DownloadDocument, DownloadDocumentCommand);
            _viewDocumentField = builder.AddCommandField("ViewDocumentCommand", Resources.ViewDocument, ViewDocumentCommand);

            // The gallery and camera rows are only part of the layout when this behaviour flag is
            // on; Download and View share one row in both layouts.
            if (Behaviours.ShowDocumentSelectionFields)
            {
                builder.SetLayout(new[]
                {
                    new[] { _documentFromGalleryField.Id },
                    new[] { _documentFromCameraField.Id },
                    new[] { builder.Path(x => x.DocumentRevision.Title) },
                    new[] { builder.Path(x => x.DocumentRevision.DocLineState) },
                    new[] { _downloadDocumentField.Id, _viewDocumentField.Id },
                    new[] { _documentClassLookup.Id },
                    new[] { builder.Path(x => x.DocumentRevision.FileType) },
                    new[] { builder.Path(x => x.DocumentRevision.DocRev) },
                    new[] { _fNewDocRev.Id },
                    new[] { builder.Path(x => x.DocumentRevision.DocRevText) }
                });
            }
            else
            {
                builder.SetLayout(new[]
                {
                    new[] { builder.Path(x => x.DocumentRevision.Title) },
                    new[] { builder.Path(x => x.DocumentRevision.DocLineState) },
                    new[] { _downloadDocumentField.Id, _viewDocumentField.Id },
                    new[] { _documentClassLookup.Id },
                    new[] { builder.Path(x => x.DocumentRevision.FileType) },
                    new[] { builder.Path(x => x.DocumentRevision.DocRev) },
                    new[] { _fNewDocRev.Id },
                    new[] { builder.Path(x => x.DocumentRevision.DocRevText) }
                });
            }
            
            return builder.Form;
        }

        private void UpdateFormState()
        {
            // Set the mode of the form to view or edit
            if (_wt == null ||
                DocumentRevision == null)
            {
                // There is no work task or document revision, so we are viewing a blank data set
                State = EditingControlState.Adding;
                Form.EditState = FieldEditState.ReadOnly;
            }
            else
            {
                // There is a work task and a document revision, so we are viewing/editing/adding
                // If the document revision has no rowid then we are adding a new one, otherwise we're viewing it
                State = DocumentRevision.IsNew() ? EditingControlState.Adding : EditingControlState.Viewing;

                // Determine if we're allowed to add / edit the document and that the work task is not on hold
                if (((DocumentRevision.IsNew() && _canAddNewDocument) ||
                     (!DocumentRevision.IsNew() && CanReviseDocument)) &&
                    _wt?.IsOnHold == false)
                {
                    Form.EditState = DocumentRevision.IsNew() ?
                        FieldEditState.Insert :
                        FieldEditState.Update;
                }
                else
                {
                    Form.EditState = FieldEditState.ReadOnly;
                }
            }

            // Determine if we are allowed to add a new document
	        CanAddNew = _canAddNewDocument &&
	                    !DocumentRevision.IsNew();
        }

        private void UpdateFieldStates()
        {
            // Show the document class lookup only while inserting
            if (Form.EditState == FieldEditState.Insert)
            {
				_documentClassLookup.IsVisible = true;
				_documentClassLookup.IsRequired = true;
				_fName.IsVisible = false;
			}
            else
            {
                _documentClassLookup.IsVisible = false;
	            _documentClassLookup.IsRequired = true;
				_fName.IsVisible = true;
			}

            // Sort display
            if (DocumentRevision == null ||
                DocumentRevision.IsNew())
            {
                _fDocRev.IsVisible = false;
                _fNewDocRev.IsVisible = false;
                _fDocRevText.IsVisible = false;
                _fDocRevText.IsReadOnly = false;
                _fDocRevText.IsRequired = false;
                _fFileTypeCombo.IsVisible = true;
                _fFileTypeCombo.IsReadOnly = false;
                _fStatus.IsVisible = false;
            }
            else
            {
                _fDocRev.IsVisible = true;
                _fNewDocRev.IsVisible = true;
                _fDocRevText.IsVisible = true;
                _fDocRevText.IsReadOnly = false;
                _fDocRevText.IsRequired = true;
                _fFileTypeCombo.IsVisible = true;
                _fFileTypeCombo.IsReadOnly = true;

                // Determine if the document has finished downloading
                if (Enum.TryParse(DocumentRevision.DocLineState, out DocumentStatus dowloadStatus))
                {
                    switch (dowloadStatus)
                    {
                        case DocumentStatus.DOWNLOADED:
                            // Show the status only when we're downloading the doc
                            _fStatus.IsVisible = _downloadRequested;
                            break;
                        case DocumentStatus.REQUIRES_DOWNLOAD:
                        case DocumentStatus.DOWNLOAD_FAILED:
                        case DocumentStatus.UPLOADING:
                        case DocumentStatus.UPLOAD_FAILED:
                        case DocumentStatus.UPLOADED:
                        case DocumentStatus.DOWNLOADING:
                            _fStatus.IsVisible = true;
                            break;
                        default:
                            _fStatus.IsVisible = false;
                            break;
                    }
                }
                else
                {
                    _fStatus.IsVisible = false;
                }
            }

	        // Allow taking photos or selecting from gallery
	        var canStartDocumentExchange = DocumentRevision != null &&
	                                       !Form.EditState.Equals(FieldEditState.ReadOnly) &&
	                                       ((DocumentRevision.IsNew() && _canAddNewDocument) ||
	                                        (!DocumentRevision.IsNew() && CanReviseDocument));

	        SelectDocumentFromGalleryCommand.IsEnabled = canStartDocumentExchange;
	        // The camera also needs device support reported by the document handler.
	        SelectDocumentFromCameraCommand.IsEnabled = canStartDocumentExchange && _documentHandler.CanSelectDocumentFromCamera();

			// Pool tasks never show the pick buttons, even when the commands are enabled.
			_documentFromGalleryField.IsVisible = SelectDocumentFromGalleryCommand.IsEnabled && !_wt.IsPool;
			_documentFromCameraField.IsVisible = SelectDocumentFromCameraCommand.IsEnabled && !_wt.IsPool;

	        // Document exchange commands
	        DownloadDocumentCommand.IsEnabled = DocumentData == null && !_fileExists && DocumentRevision != null && !DocumentRevision.IsNew();
	        ViewDocumentCommand.IsEnabled = DocumentData == null && _fileExists;

			_downloadDocumentField.IsVisible = DownloadDocumentCommand.IsEnabled;
	        _viewDocumentField.IsVisible = ViewDocumentCommand.IsEnabled;
        }

        private void UpdateFormTitleText()
        {
            // Find out what title text to use
            switch (State)
            {
                case EditingControlState.Adding:
                    FormTitleText = Resources.AddDocument;
                    break;

                case EditingControlState.Viewing:
                    FormTitleText = Resources.DocumentDetails;
                    break;

                case EditingControlState.Editing:
                    // Editing a row that is unsaved or absent still reads as adding; only a stored
                    // row reads as a revision.
                    FormTitleText = DocumentRevision == null || DocumentRevision.IsNew() ?
                        Resources.AddDocument : Resources.ReviseDocument;
                    break;
            }
        }

        public static async Task<bool> CanAddNewDocumentInternal(WorkTask wt, IDataHandler dataHandler, IAppPermissions permission)
		{
			bool allowsAction;
			if (wt == null)
            {
				allowsAction = false;
			}
	        else
	        {
		        // Because && binds tighter than ||, an assigned, to-plan task qualifies even when
		        // on hold; otherwise the task must be off hold and either working or to plan. The
		        // workflow query for DOCUMENT_ATTACHMENTS is only awaited when that holds, and the
		        // user permission is checked last. Example: working and on hold, not to plan gives
		        // false without calling the workflow.
		        allowsAction =  !wt.IsPool &&
		                        ((wt.JtExecutionInstance?.Objstate == JtExecutionInstanceStates.Assigned && wt.IsToPlan ||
		                          !wt.IsOnHold && (wt.WorkState == ExecutionInstanceWorkState.Working ||
		                                           wt.IsToPlan)) && await dataHandler.IsActionAllowedByWorkflow(wt,
			                                           "DOCUMENT_ATTACHMENTS")) &&
		                        permission.CanAddNewDocument();
	        }

	        return allowsAction;
		}

        private bool CanReviseDocumentInternal()
        {
            // Pool tasks never allow documents; the hold state is checked by the callers.
            return _wt != null && !_wt.IsPool && _permissions.CanAddDocumentRevision();
        }

        private async Task ShowDocumentClassLookupAsync()
        {
            // With no row the lookup starts from "*"; otherwise it starts from the current class
            // code.
            var initialSearch = DocumentRevision == null ? "*" : DocumentRevision.DocClass;
            var result = await _lookupController.LookupMobileDocClass(initialSearch);

            // A cancelled lookup leaves everything as it was.
            if (!result.Canceled)
            {
                if (DocumentRevision?.DocClass != result.Item)
                {
                    // If the row raises PropertyChanged for DocClass, the row handler also puts
                    // the form into editing.
                    DocumentRevision.DocClass = result.Item;
                    await LoadDocClassAsync();
                }
            }
        }

        private async Task LoadDocClassAsync()
        {
            if (DocumentRevision == null)
            {
                DocumentClass = null;
            }
            else if (DocumentClass == null || DocumentClass.DocClass != DocumentRevision.DocClass)
            {
                DocumentClass = await _data.GetDocumentClassAsync(DocumentRevision.DocClass);
            }
        }

        public async Task ReloadAsync(WorkTask wt)
        {
            // Reloads the same stored revision by RowId and task step, or starts a fresh one when
            // none is shown; used by cancel and by save.
            if (DocumentRevision == null)
            {
                await LoadNewDocumentRevisionAsync(wt);
            }
            else
            {
                await LoadExistingDocumentRevisionAsync(wt, DocumentRevision.RowId, _taskStepSeq);
            }
        }

        public async Task LoadNewDocumentRevisionAsync(WorkTask wt, long? taskStepSeq = null)
        {
            _wt = wt;
	        _taskStepSeq = taskStepSeq;

            // Besides the null check, this refreshes _canAddNewDocument; without permission the
            // form is cleared to a read-only blank.
            if (_wt == null ||
                !await CanAddNewDocument())
            {
                InitialiseDocumentManagement(null, null, false);
                return;
            }

            var documentRevision = new MobileDocumentRevisionRow();
            // Get default
            var defaultDocumentClass = await _data.GetDefaultDocumentClassAsync();
            if (defaultDocumentClass != null)
            {
                documentRevision.DocClass = defaultDocumentClass.DocClass;
            }

            // Extension data must be loaded before initialising, because the file-type combo and
            // gallery filter read it.
            await LoadExtensionDataAsync();
            InitialiseDocumentManagement(documentRevision, defaultDocumentClass, false);
        }

        public async Task LoadExistingDocumentRevisionAsync(WorkTask wt, long docRowId, long? taskStepSeq)
        {
            _wt = wt;
	        _taskStepSeq = taskStepSeq;

            if (_wt == null)
            {
                InitialiseDocumentManagement(null, null, false);
                return;
            }

            // _canAddNewDocument is not refreshed on this path; it keeps the value from the last
            // CanAddNewDocument call.
            var doc = await _data.GetTaskDocumentAsync(wt.JtTask.TaskSeq, docRowId);
            if (doc == null)
            {
                // Document was not found, either it has been removed or the docRowId is bad
                await LoadNewDocumentRevisionAsync(wt);
                return;
            }

            await LoadExtensionDataAsync();

            // Whether the file is already on the device decides, through
            // InitialiseDocumentManagement, whether Download or View is offered.
            var file = await _documentHandler.GetLocalFileForDocumentAsync(doc.DocumentRevision);
            var fileExists = await file.ExistsAsync();

            InitialiseDocumentManagement(doc.DocumentRevision, doc.MobileDocumentClass, fileExists);
        }

        private async Task LoadExtensionDataAsync()
        {
            // Loaded once per form instance; later loads reuse the cached lists.
            if (_edmApplications == null)
            {
                _edmApplications = (await _data.GetEDMApplicationsAsync()).ToList();
                _allowedExtensions = _edmApplications.Select(x => x.FileExtention).ToList();
            }
        }

        private void InitialiseDocumentManagement(MobileDocumentRevisionRow documentRevision, MobileDocClassRow docClass, bool fileExists)
        {
            if (DocumentRevision != null)
            {
                // Unsubscribing the outgoing row stops its later changes from marking this form as
                // edited.
                DocumentRevision.PropertyChanged -= DocumentRevision_PropertyChanged;
            }

            // Pending tracked changes and validation messages of the previous row are dropped
            // before the new one is shown.
            _updateHandler.ForgetChanges();
            Form.ClearValidation();

            HasChanges = false;
            DocumentData = null;

            DocumentRevision = documentRevision;
            DocumentClass = docClass;
            _fileExists = fileExists;
            _downloadRequested = false;
            // An empty revision code is read back as empty by the upper-casing getter.
            NewDocRev = string.Empty;

            // The state updates run after all fields above are reset, since they read
            // DocumentRevision, _fileExists and _downloadRequested.
            UpdateFormState();
            UpdateFieldStates();
            UpdateSelectableFileTypes();
            
            if (DocumentRevision != null)
            {
                // The update handler tracks the new row for SubmitChangesAsync, and the
                // subscription lets user edits switch the form into editing.
                _updateHandler.Attach(DocumentRevision);
                DocumentRevision.PropertyChanged += DocumentRevision_PropertyChanged;
            }
        }

        private async void DocumentRevision_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change other than the status counts as a user edit and blocks offering another
            // new document until saved or cancelled.
            if (e.PropertyName != nameof(DocumentRevision.DocLineState))
            {
	            State = EditingControlState.Editing;
                CanAddNew = false;
                HasChanges = true;
            }
            else
            {
                // It's possible that the file exists now and we need to trigger a refresh of the field states
                var fileExists = false;
                // A status change may mean a download finished, so the local file is checked again
                // for stored rows.
                if (DocumentRevision != null && !DocumentRevision.IsNew())
                {
                    var file = await _documentHandler.GetLocalFileForDocumentAsync(DocumentRevision);
                    fileExists = await file.ExistsAsync();
                }

                // Field states are recomputed only when file presence actually changes, e.g. false
                // to true after a download completes, which swaps Download for View.
                if (fileExists != _fileExists)
                {
                    _fileExists = fileExists;
                    UpdateFieldStates();
                }
            }
        }

        protected override async Task OnSaveChangesAsync()
        {
            var isNew = DocumentRevision.IsNew();

            // A new row with a picked file gets its key reference from the task, execution
            // instance and optional step, then is saved and uploaded together with the file.
            if (DocumentData != null && isNew)
            {
                if (_taskStepSeq.HasValue)
                {
                    DocumentRevision.SetKeyRefFromTaskSeq(_wt.TaskSeq, _wt.ExecutionInstanceSeq, _taskStepSeq);
                }
                else
                {
                    DocumentRevision.SetKeyRefFromTaskSeq(_wt.TaskSeq, _wt.ExecutionInstanceSeq, _taskStepSeq);
                }

                await _documentHandler.SaveAndUploadAsync(DocumentRevision, DocumentData);
            }
            else if (DocumentData != null && !isNew)
            {
                // A stored row with a picked file becomes a new revision; the returned row
                // replaces DocumentRevision.
                DocumentRevision = await _documentHandler.SaveAndUploadRevisionAsync(DocumentRevision, NewDocRev,  DocumentData);
            }
            else
            {
                // Without a picked file only the tracked row edits are submitted.
                await _updateHandler.SubmitChangesAsync();
            }

            if (ReloadOnSave)
            {
                if (Behaviours.StartFormAsNewOnSave)
                {
                    // If this is a new record, show a toast briefly before going to the newly created record.
                    if (isNew)
                    {
                        // The revision and step are copied to locals because
                        // LoadNewDocumentRevisionAsync below replaces both before the toast
                        // callback can run.
                        var revision = DocumentRevision;
                        var taskStepSeq = _taskStepSeq;
                        // The toast's callback opens the document just created.
                        _toastService.Show(string.Format(Resources.CreatedSuccessfully, Resources.Document),
                            () => _navigation.NavigateToDocument(DocumentNavParam.FromDocumentRevision(_wt.MobileWorkOrderSeq, taskStepSeq, revision)));
                    }
                    await LoadNewDocumentRevisionAsync(_wt, _taskStepSeq);
                }
                else
                {
                    await ReloadAsync(_wt);
                }
            }

            // Notify interested parties
			if (isNew)
			{
				// Published only for new documents, after any reload, so listeners learn that a
				// document was added.
				_eventAggregator.GetEvent<DocumentAddedEvent>().Publish(EventArgs.Empty);
			}
        }

        protected override bool OnValidate()
        {
            Form.ClearValidation();
            var valid = true;

            // Checks are not stopped at the first failure; every failing field is marked, and the
            // last failing check takes the focus.
            if (!Form.ValidateRequiredFields(false))
            {
                valid = false;
            }

            var new_record = DocumentRevision.IsNew();
            if (new_record)
            {
                // A new row needs a loaded class whose code equals the code stored on the
                // revision.
                if (DocumentClass == null ||
                    DocumentClass.DocClass == null ||
                    string.IsNullOrEmpty(DocumentRevision?.DocClass) || 
                    DocumentClass.DocClass != DocumentRevision.DocClass)
                {
                    valid = false;
	                Form.SetFieldInvalid(_documentClassLookup, Resources.SelectDocumentClass);
                    Form.FocusOnField(_documentClassLookup);
                }
            }

            // Validation fails whenever no file has been picked, for new and stored rows alike.
            if (DocumentData == null)
            {
                valid = false;
                Form.SetFieldInvalid(_fTitle, Resources.SelectADocument);
                Form.FocusOnField(_fTitle);
            }
            else if (DocumentClass != null)
            {
                if (DocumentClass.MaxDocSize != null &&
                    DocumentData.Data != null)
                {
                    // MaxDocSize is scaled by 1000000 and truncated before the comparison: 2.5
                    // gives 2500000, so a ContentSize of 2600000 fails and 2400000 passes.
                    if (DocumentData.ContentSize != null &&
                        (long) (DocumentClass.MaxDocSize*1000000) < DocumentData.ContentSize)
                    {
                        valid = false;
                        Form.SetFieldInvalid(_fTitle, Resources.DocumentExceedsMaximumDocSize);
                        Form.FocusOnField(_fTitle);
                    }
                }
            }

            if (!new_record && !string.IsNullOrEmpty(NewDocRev))
            {
                // Both sides are trimmed and the new code is read upper-cased, so DocRev "A1 "
                // against a typed "a1" counts as the same revision.
                if (DocumentRevision.DocRev.Trim() == NewDocRev.Trim())
                {
                    valid = false;
                    Form.SetFieldInvalid(_fNewDocRev, Resources.SameDocumentRevision); 
                    Form.FocusOnField(_fNewDocRev);
                }
                if (!NewDocRev.IsAllLetterOrDigit()) 
                {
                    valid = false;
                    Form.SetFieldInvalid(_fNewDocRev, Resources.AlphaNumericCharactersOnly); 
                    Form.FocusOnField(_fNewDocRev);
                }
            }

			return valid;
        }

        protected override async Task OnCancelChangesAsync()
        {
            // Cancelling discards edits by loading the revision again, or a blank new one.
            await ReloadAsync(_wt);
        }

        private async Task OnDownloadDocumentCommand()
        {
            // Setting this first keeps the status visible once the status later reaches
            // DOWNLOADED.
            _downloadRequested = true;
            var file = await _documentHandler.GetLocalFileForDocumentAsync(DocumentRevision);
            // A download is only requested when the file is not already stored locally.
            if (!await file.ExistsAsync())
            {
                await _documentHandler.RequestDownloadAsync(DocumentRevision);
            }

            UpdateFieldStates();
        }

        private async Task OnViewDocumentCommand()
        {
            var file = await _documentHandler.GetLocalFileForDocumentAsync(DocumentRevision);
            await OnViewDocument(file);
        }

        protected async Task OnViewDocument(ILocalFileInfo file)
        {
            // A failed open shows an alert with an empty title.
            if (!await _documentHandler.OpenDocumentAsync(file))
            {
                // Failed to open document
                await _dialogService.Alert(string.Empty, Resources.FailedToOpenDocument);
            }
        }

        private async Task OnSelectDocumentFromGalleryCommand()
        {
            var docData = await OnSelectDocumentFromGallery();

            if (docData != null)
            {
                SelectDocument(docData);
                // For a new row, DocNo, DocSheet, KeyRef and LuName are reset to empty strings;
                // saving a new row with a file sets the key reference from the task.
                if (DocumentRevision.IsNew())
                {
                    DocumentRevision.DocNo = DocumentRevision.DocSheet = DocumentRevision.KeyRef = DocumentRevision.LuName = string.Empty;
	            }
            }
        }

        protected virtual async Task<NativeDocumentData> OnSelectDocumentFromGallery()
        {
            string[] excludeList = null;
            // For a stored revision the list is narrowed to the one extension of its file type.
            if (DocumentRevision != null && !DocumentRevision.IsNew())
            {
                // When we have a document revision already, we can restrict what can be selected
	            var edmApplication = _edmApplications.FirstOrDefault(x => x.FileType == DocumentRevision.FileType);
                if (edmApplication != null)
                {
                    excludeList = new[] { edmApplication.FileExtention };
                }
            }

            // With no stored revision, or no application for its file type, every known extension
            // is passed.
            if (excludeList == null)
            {
                excludeList = _allowedExtensions.ToArray();
            }

            return await _documentHandler.SelectDocumentFromGalleryAsync(excludeList.ToArray());
        }

        private async Task OnSelectDocumentFromCameraCommand()
        {
            var docData = await OnSelectDocumentFromCamera();
            if (docData != null)
            {
                SelectDocument(docData);

                if (DocumentRevision.IsNew())
                {
                    DocumentRevision.DocNo = DocumentRevision.DocSheet = DocumentRevision.KeyRef = DocumentRevision.LuName = string.Empty;
                }
	        }
        }

        protected virtual async Task<NativeDocumentData> OnSelectDocumentFromCamera()
        {
            return await _documentHandler.SelectDocumentFromCameraAsync();
        }

        /// <summary>
        /// Public entry point for a file obtained elsewhere; it runs the same checks as the pick
        /// commands.
        /// </summary>
        public void SelectDocument(NativeDocumentData data)
        {
            // Only allow the same document type, although UI components will restrict choice
            OnDocumentSelected(data);
        }

        protected virtual void OnDocumentSelected(NativeDocumentData data)
        {
            // Check that the document type matches the document file type
            if (!MatchesCurrentFileType(data.FileExtension))
            {
                _dialogService.Alert(string.Empty, Resources.MismatchedDocumentType);
                return;
            }

            DocumentData = data;
            // For a new row the file name and title come from the picked file, and the combo is
            // refilled for its extension; e.g. "report.pdf" with two applications for "pdf" lists
            // two types, and the first is chosen.
            if (DocumentRevision.IsNew())
            {
                DocumentRevision.FileName = data.FileName;
                DocumentRevision.Title = data.DisplayName;
                UpdateSelectableFileTypes(data.FileExtension);
                
                var items = _fFileTypeCombo.ItemsSource as IEnumerable<SelectableItem<string>>;
                if (items != null)
                {
                    var selectedItem = items.FirstOrDefault();
                    DocumentRevision.FileType = selectedItem?.Value;
                }
            }
	        // Picking a file always counts as a change, even for a stored row whose fields stay
	        // the same.
	        State = EditingControlState.Editing;
            CanAddNew = false;
            HasChanges = true;
            UpdateFieldStates();
        }

        public void UpdateDocumentStatusChanged(DocManOperationEventArgs args)
        {
            var revision = DocumentRevision;
            // Only updates the revision being shown; the status write goes through the row's
            // PropertyChanged handler, which rechecks the local file.
            if (revision != null && 
                revision.RowId == args.RowId)
            {
                revision.DocLineState = args.Status.ToString();
            }
        }

        private bool MatchesCurrentFileType(string fileExtension)
        {
            // New or absent rows accept any file, because no file type is fixed yet.
            if (DocumentRevision == null ||
                DocumentRevision.IsNew())
            {
                // We can select anything when we don't have a document type
                return true;
            }

            if (string.IsNullOrWhiteSpace(fileExtension))
            {
                // No file extension, so nothing can match
                return false;
            }

            // Find out what documents have the same extension and then select the doc revision's file type
        	var edmApplication = _edmApplications.FirstOrDefault(x => x.FileType == DocumentRevision.FileType);
            return edmApplication != null &&
				   fileExtension.Equals(edmApplication.FileExtention, StringComparison.OrdinalIgnoreCase);
        }

        protected void UpdateSelectableFileTypes()
        {
            _fFileTypeCombo.IsReadOnly = false;
            
            // A stored revision offers only its own file type: the first application whose
            // FileType matches, ignoring case.
            if (DocumentRevision != null &&
                !DocumentRevision.IsNew())
            {
                var items = new List<SelectableItem<string>>();
                foreach (var type in _edmApplications)
                {
                    if (DocumentRevision.FileType.Equals(type.FileType, StringComparison.OrdinalIgnoreCase))
                    {
                        items.Add(new SelectableItem<string>(type.Description, type.FileType));
                        break;
                    }
                }

                var match = false;
                if (_fFileTypeCombo.ItemsSource != null &&
                    items != null)
                {
                    // ObservableCollection derives from Collection, so the lists set by this class
                    // pass this cast.
                    var collection = _fFileTypeCombo.ItemsSource as Collection<SelectableItem<string>>;
                    if (collection != null)
                    {
                        var currentValues = collection.Select(i => i.Value);
                        var newValues = items.Select(i => i.Value);
                        match = currentValues.SequenceEqual(newValues);
                    }
                }

                // The items are replaced only when their values differ, so an unchanged list does
                // not disturb the combo's binding.
                if (!match)
                {
                    _fFileTypeCombo.ItemsSource = new ObservableCollection<SelectableItem<string>>(items);
                }
            }
            else
            {
                // Without a stored revision the combo stays empty and read-only until a file is
                // picked.
                _fFileTypeCombo.ItemsSource = new ObservableCollection<SelectableItem<string>>();
                _fFileTypeCombo.IsReadOnly = true;
            }
        }

        protected void UpdateSelectableFileTypes(string fileExtension)
        {
            // The combo is unlocked only when the extension is known; it then lists every
            // application with that extension, in list order.
            _fFileTypeCombo.IsReadOnly = true;
            if (!string.IsNullOrWhiteSpace(fileExtension) && 
                _allowedExtensions.Any(x=>x.Equals(fileExtension, StringComparison.OrdinalIgnoreCase)))
            {
                // Get the file type matches
                var items = new List<SelectableItem<string>>();
                foreach (var type in _edmApplications)
                {
                    if (fileExtension.Equals(type.FileExtention, StringComparison.OrdinalIgnoreCase))
                    {
                        var item = new SelectableItem<string>(type.Description, type.FileType);
                        items.Add(item);
                    }
                }
                _fFileTypeCombo.ItemsSource = new ObservableCollection<SelectableItem<string>>(items);
                _fFileTypeCombo.IsReadOnly = false;
            }
            else
            {
                _fFileTypeCombo.ItemsSource = new ObservableCollection<SelectableItem<string>>();
            }
        }

        private class StatusConverter : IBindValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, string language)
            {
                // Status strings that parse as DocumentStatus are shown localised; anything else
                // is passed through unchanged.
                if (value is string statusString &&
                    Enum.TryParse(statusString, out DocumentStatus statusEnum))
                {
                    return statusEnum.ToLocalisedString();
                }

                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, string language)
            {
                // The status is display-only, so converting back is not supported.
                throw new NotSupportedException();
            }
        }
    }
}
