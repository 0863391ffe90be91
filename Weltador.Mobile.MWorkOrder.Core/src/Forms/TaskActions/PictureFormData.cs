/*
 * Backs a form for adding a picture to a work task, or for viewing and revising an existing one,
 * with an optional link to one of the task's steps. A Load method stores the current work task and
 * step, then builds a new picture row or fetches a stored one, reading any saved image bytes from
 * a local file. It hands the result to InitializePicture, which resets change tracking and
 * recomputes the form's edit state and field visibility. The gallery and camera commands read the
 * chosen image into PictureData, and edits to the row mark the form dirty through a
 * PropertyChanged handler. Saving requires a selected picture, prepares the bytes for upload,
 * submits the row, reloads the form and publishes an event for new pictures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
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
using WelriVio.Utility;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
  public class PictureFormData : FormData
  {
    /// <summary>
    /// Name passed to the form builder when the form is created in OnSetupForm.
    /// </summary>
    private const string PicturesFormName = "TaskPictures";
    /// <summary>
    /// Step the form was opened for, or, when an existing picture is opened without one, the
    /// picture's own step. Reload, cancel and the new-picture-after-save path pass it back into the
    /// Load methods.
    /// </summary>
    private long? _taskStepSeq = null;
    /// <summary>
    /// True when a step was passed in or the task has task steps; a new picture shows the task step
    /// field only when this is set.
    /// </summary>
    private bool _containsTaskSteps;

    private readonly IDataHandler _data;
    private readonly IUpdateHandler _updateHandler;
    private readonly IAppLookupService _lookupController;
    private readonly IUiController _uiController;
    private readonly IPictureHandler _pictureHandler;
    private readonly IDocumentHandler _documentHandler;
    private readonly IDialogService _dialogService;
    private readonly ILogger _logger;
    private readonly IToastService _toastService;
    private readonly IAppNavigationService _navigation;
    private readonly IEventAggregator _eventAggregator;

    private string _formTitleText;
    private EditingControlState _state;
    private MobileWorkOrderPictureRow _picture;
    private TaskTaskStep _taskTaskStep;

    /// <summary>
    /// Image bytes shown and saved for the current picture; null when no file was found, the file
    /// was empty or reading it failed.
    /// </summary>
    private byte[] _pictureData;
    /// <summary>
    /// Read by OnValidate; a save is refused while it is false.
    /// </summary>
    private bool _hasSelectedPicture;
    private bool _isPictureBoxEnabled;

    private Field _taskStepNoField;
    private Field _descField;
    private LookupField _taskStepLookupField;
    private CommandField _pictureFromGalleryField;
    private CommandField _pictureFromCameraField;
    private CommandField _viewPictureField;
    /// <summary>
    /// Current work task. While it is null, UpdateFormState leaves the form read-only and no new
    /// picture row is created.
    /// </summary>
    private WorkTask _wt;

    public string FormTitleText
    {
      get { return _formTitleText; }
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
      set
      {
        if (_state != value)
        {
          _state = value;
          OnPropertyChanged(() => State);
          // The title text depends on the state, so it is recomputed on every state change.
          UpdateFormTitleText();
        }
      }
    }

    public MobileWorkOrderPictureRow Picture
    {
      get { return _picture; }
      private set
      {
        if (_picture != value)
        {
          _picture = value;
          OnPropertyChanged(() => Picture);
        }
      }
    }

    public TaskTaskStep TaskTaskStep
    {
      get { return _taskTaskStep; }
      set
      {
        if (_taskTaskStep != value)
        {
          _taskTaskStep = value;
          // TaskStep and TaskStepSummary are derived from this value, so the summary is rebuilt
          // here and change notifications are raised for all three properties.
          TaskStepSummary = _taskTaskStep == null ? null : new TaskStepSummary(_taskTaskStep.JtTaskStep, _taskTaskStep.EquipmentObject);
          OnPropertyChanged(() => TaskTaskStep);
          OnPropertyChanged(() => TaskStep);
          OnPropertyChanged(() => TaskStepSummary);
        }
      }
    }

    public JtTaskStepRow TaskStep
    {
      get { return TaskTaskStep?.JtTaskStep; }
    }

    public TaskStepSummary TaskStepSummary { get; private set; }

    public byte[] PictureData
    {
      get { return _pictureData; }
      set
      {
        if (_pictureData != value)
        {
          _pictureData = value;
          // The setter writes the backing field directly, so assigning bytes marks a picture as
          // selected without raising a HasSelectedPicture notification. Loading an existing
          // picture whose file has bytes therefore passes the check in OnValidate without a new
          // selection.
          _hasSelectedPicture = _pictureData != null;
          OnPropertyChanged(() => PictureData);
        }
      }
    }

    public bool HasSelectedPicture
    {
      get { return _hasSelectedPicture; }
      private set
      {
        if(_hasSelectedPicture != value)
        {
          _hasSelectedPicture = value;
          OnPropertyChanged(() => HasSelectedPicture);
        }
      }
    }
    public bool IsPictureBoxEnabled
    {
      get { return _isPictureBoxEnabled; }
      set
      {
        if (_isPictureBoxEnabled != value)
        {
          _isPictureBoxEnabled = value;
          OnPropertyChanged(() => IsPictureBoxEnabled);
        }
      }
    }

    public bool IsTaskStepView { get; set; }
    /// <summary>
    /// Uses the same task-state rule as the picture box; with no work task loaded it yields true.
    /// </summary>
    public bool CanRevisePicture => IsPictureViewEnabled(_wt);

    public Command SelectPictureFromGalleryCommand { get; private set; }
    public Command SelectPictureFromCameraCommand { get; private set; }
    public Command DownloadPictureCommand { get; private set; }
    public Command ViewPictureCommand { get; private set; }

    public PictureFormData(
      IDataHandler data, 
      IUpdateHandler updateHandler, 
      IUiController uiController,
      IAppLookupService lookupController, 
      IDocumentHandler documentHandler, 
      IPictureHandler pictureHandler, 
      ILogger logger, 
      IDialogService dialogService, 
      IToastService toast,
      IAppNavigationService navigation,
      IEventAggregator eventAggregator)
    {
      _data = data;
      _updateHandler = updateHandler;
      _uiController = uiController;
      _lookupController = lookupController;
      _pictureHandler = pictureHandler;
      _documentHandler = documentHandler;
      _logger = logger;
      _dialogService = dialogService;
      _toastService = toast;
      _navigation = navigation;
      _eventAggregator = eventAggregator;

      SelectPictureFromGalleryCommand = Command.FromAsyncMethod(OnSelectPictureFromGalleryCommand);
      SelectPictureFromCameraCommand = Command.FromAsyncMethod(OnSelectPictureFromCameraCommand);
      ViewPictureCommand = Command.FromAsyncMethod(OnViewPictureCommand);

      // UpdateFormState and UpdateFieldStates read Form and the field references created in
      // OnSetupForm, so they run after SetupForm. With no task loaded yet, the form starts
      // read-only.
      UpdateFormTitleText();
      SetupForm();
      UpdateFormState();
      UpdateFieldStates();
    }

    protected override Form OnSetupForm()
    {
      var builder = _uiController.CreateFormBuilder<PictureFormData>(this, PicturesFormName);

      // Generates editable fields for the picture row's properties and read-only fields for the
      // linked task step, which the lines below look up by path.
      builder.AddRowFields(x => x.Picture);
      builder.AddRowReadOnlyFields(x => x.TaskStep);

      _descField = builder.GetField(builder.Path(x => x.Picture.Description));
      _taskStepNoField = builder.GetField(builder.Path(x => x.Picture.TaskStepSeq));
      // The lookup field displays the step summary and is tied to the TaskStepSeq field, which the
      // lookup command writes.
      _taskStepLookupField = builder.AddLookupField(Resources.TaskStep, x => x.TaskStepSummary, _uiController, _taskStepNoField);
      _taskStepLookupField.Command = Command.FromAsyncMethod(ShowTaskStepLookup);

      // Fires on every change to the picture's step number, so the displayed step can be reloaded
      // to match.
      builder.AddValueChangeListener(builder.Path(x => x.Picture.TaskStepSeq), TaskStepSeq_ValueChanged);
      _pictureFromGalleryField = builder.AddCommandField("SelectPictureFromGalleryCommand", Resources.SelectFromGallery, SelectPictureFromGalleryCommand);
      _pictureFromCameraField = builder.AddCommandField("SelectPictureFromCameraCommand", Resources.TakePictureWithCamera, SelectPictureFromCameraCommand);
      _viewPictureField = builder.AddCommandField("ViewPictureCommand", Resources.ViewPicture, ViewPictureCommand);

      // With this behaviour on, the gallery and camera buttons are laid out above the step lookup
      // and description; otherwise only those two rows are shown.
      if (Behaviours.ShowDocumentSelectionFields)
      {
        builder.SetLayout(new[] {
          new[] { _pictureFromGalleryField.Id },
          new[] { _pictureFromCameraField.Id },
          new[] { _taskStepLookupField.Id },
          new[]
          {
            builder.Path(x => x.Picture.Description)
          }});
      }
      else
      {
        builder.SetLayout(new[] {
          new[] { _taskStepLookupField.Id },
          new[]
          {
            builder.Path(x => x.Picture.Description)
          }});
      }

      return builder.Form;
    }

    private void UpdateFormState()
    {
      // With no task or no picture, the form is locked in Adding state and CanAddNew is left
      // unchanged.
      if (_wt == null || Picture == null)
      {
        State = EditingControlState.Adding;
        Form.EditState = FieldEditState.ReadOnly;
        return;
      }
      else
      {
        State = Picture.IsNew() ? EditingControlState.Adding : EditingControlState.Viewing;
        var addNewPic = false;

        // Blocks until the asynchronous workflow check finishes, because this method is
        // synchronous and is called from the constructor and from InitializePicture.
        Task.Run(async () => { addNewPic = await CanAddNewPictureInternal(_wt, _data); }).Wait();

        // A new picture needs permission to add; an existing one needs the revise rule in
        // IsPictureViewEnabled. For example, an existing picture on a completed execution instance
        // becomes ReadOnly.
        if (Picture.IsNew() ? addNewPic : CanRevisePicture)
        {
          Form.EditState = Picture.IsNew() ? FieldEditState.Insert : FieldEditState.Update;
        }
        else
        {
          Form.EditState = FieldEditState.ReadOnly;
          CanAddNew = false;
        }
      }

      if (State == EditingControlState.Viewing || State == EditingControlState.Adding)
      {
        // State was just set to Adding or Viewing, so CanAddNew ends up true only in Update mode.
        // Viewing a revisable existing picture gives true; a new picture in Insert mode gives
        // false.
        CanAddNew = Form.EditState == FieldEditState.Update;
      }
      else
      {
        CanAddNew = true;
      }
    }

    private void UpdateFieldStates()
    {
      // The step field is shown when the picture already has a step, or when it is new and the
      // task has steps. A new picture on a task without steps hides it.
      _taskStepNoField.IsVisible = Picture != null && _wt != null && (Picture.TaskStepSeq.HasValue || Picture.IsNew() && _containsTaskSteps);
      _taskStepNoField.IsReadOnly = (Picture != null && !Picture.IsNew());

      // A new picture opened from a task step view stays bound to that step.
      if (Picture != null && Picture.IsNew() && IsTaskStepView)
      {
        _taskStepNoField.IsReadOnly = true;
      }
      _taskStepLookupField.IsVisible = _taskStepNoField.IsVisible;
      _taskStepLookupField.IsReadOnly = _taskStepNoField.IsReadOnly;

      var addNewPic = false;
      Task.Run(async () => { addNewPic = await CanAddNewPictureInternal(_wt, _data); }).Wait();

      // The | binds tighter than &&, so this reads: picture present, form editable, and either an
      // existing picture or permission to add. For example, an existing picture in Update mode
      // enables selection even when adding is not allowed.
      var details = Picture != null && Form.EditState != FieldEditState.ReadOnly && (!Picture.IsNew()) | addNewPic;

      SelectPictureFromGalleryCommand.IsEnabled = details;
      // The camera also needs device support, reported by the document handler.
      SelectPictureFromCameraCommand.IsEnabled = details && _documentHandler.CanSelectDocumentFromCamera();
      _pictureFromGalleryField.IsVisible = SelectPictureFromGalleryCommand.IsEnabled;
      _pictureFromCameraField.IsVisible = SelectPictureFromCameraCommand.IsEnabled;
      ViewPictureCommand.IsEnabled = PictureData != null && !HasSelectedPicture;
      _viewPictureField.IsVisible = ViewPictureCommand.IsEnabled;
    }

    private void UpdateFormTitleText()
    {
      switch (State)
      {
        case EditingControlState.Adding:
          FormTitleText = Resources.AddPicture;
          break;
        case EditingControlState.Viewing:
          FormTitleText = Resources.UpdatePicture;
          break;
        case EditingControlState.Editing:
          // While editing, the title follows whether the row has been saved yet, unlike the other
          // two states.
          FormTitleText = (Picture == null || Picture.IsNew()) ? Resources.AddPicture : Resources.UpdatePicture;
          break;
      }
    }

    private async void TaskStepSeq_ValueChanged(object sender, ValueChangedEventArgs e)
    {
      // Only changes reported with the Observer source reload the step; other sources are ignored
      // here.
      if (e.Source == ValueChangedSource.Observer)
      {
        await LoadTaskStepAsync();
      }
    }

    private async Task LoadTaskStepAsync()
    {
      if (_wt == null || Picture == null)
      {
        TaskTaskStep = null;
        return;
      }

      // The step is refetched only when the loaded one no longer matches the picture's step
      // number. It is cleared first, so a step that cannot be found leaves nothing shown rather
      // than the old step.
      if (TaskStep == null || TaskStep.TaskStepSeq != Picture.TaskStepSeq)
      {
        TaskTaskStep = null;

        if (Picture.TaskStepSeq != null)
        {
          var task = await _data.GetTaskStepAsync(_wt.TaskSeq, (long)Picture.TaskStepSeq);
          if (task != null)
          {
            TaskTaskStep = task;
          }
        }
      }
    }

    private async Task ShowTaskStepLookup()
    {
      if (Picture != null)
      {
        LookupResult<long> result = await _lookupController.LookupTaskStep((long)Picture.TaskSeq, Picture.TaskStepSeq);

        if (!result.Canceled)
        {
          // A lookup result of 0 is treated as no step and clears the step number.
          if (result.Item == 0)
          {
            _taskStepNoField.Value = null;
          }
          else
          {
            _taskStepNoField.Value = result.Item;
          }
        }
      }
    }

    public async Task ReloadAsync(WorkTask wt, long? taskStepSeq)
    {
      // With no picture loaded, a new one is started; otherwise the current picture is reloaded by
      // its sequence number.
      if (Picture == null)
      {
        await LoadNewPicture(wt, taskStepSeq);
      }
      else
      {
        await LoadExistingPictureAsync(wt, Picture.SeqNo, taskStepSeq);
      }
    }

    public async Task LoadNewPicture(long mobileWorkOrderSeq, long? taskStepSeq)
    {
      WorkTask wt = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
      await LoadNewPicture(wt, taskStepSeq);
    }

    public async Task LoadNewPicture(WorkTask wt, long? taskStepSeq)
    {
      _wt = wt;
      _taskStepSeq = taskStepSeq;
      // A step passed in is enough to show the step field, so the query runs only when none was
      // given.
      _containsTaskSteps = taskStepSeq != null || (wt != null && await _data.HasTaskStepsForTaskAsync(wt.TaskSeq));

      var addNewPic = await CanAddNewPictureInternal(_wt, _data);

      // Without a task, or without permission to add, the form gets no picture and stays
      // read-only.
      if (wt == null || !addNewPic)
      {
        InitializePicture(null, null, null);
      }
      else
      {
        // New rows take their task and execution instance from the work task; SeqNo is assigned
        // only when saving.
        var drPicture = new MobileWorkOrderPictureRow
        {
          TaskSeq = wt.TaskSeq,
          TaskStepSeq = taskStepSeq,
          ExecutionInstanceSeq = wt.ExecutionInstanceSeq,
          CreatedDate = DateTime.Now
        };

        if (taskStepSeq != null)
        {
          // Fetches the step so its summary shows at once for a picture opened from a step.
          var db = await _data.GetTaskStepAsync(wt.TaskSeq, (long)taskStepSeq);

          InitializePicture(drPicture, db, null);
        }
        else
        {
          InitializePicture(drPicture, null, null);
        }
      }

      UpdatePictureViewState(wt);
    }

    public async Task LoadExistingPictureAsync(long mobileWorkOrderSeq, long picSeqNo, long? taskStepSeq)
    {
      WorkTask wt = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
      await LoadExistingPictureAsync(wt, picSeqNo, taskStepSeq);
    }

    public async Task LoadExistingPictureAsync(WorkTask wt, long picSeqNo, long? taskStepSeq)
    {
      _wt = wt;
      _taskStepSeq = taskStepSeq;

      if (wt == null)
      {
        InitializePicture(null, null, null);
      }
      else
      {
        var workOrderPic = await _data.GetWorkOrderPictureAsync(wt.TaskSeq, picSeqNo);

        // An existing picture opened without a step takes its own stored step, so reload and
        // cancel keep using it.
        if (picSeqNo != 0 && taskStepSeq == null)
        {
          _taskStepSeq = workOrderPic?.TaskStep?.TaskStepSeq;
        }

        // If no stored picture matches, the form falls back to a new picture for the same task and
        // step.
        if (workOrderPic == null)
        {
          await LoadNewPicture(wt, _taskStepSeq);
        }
        else
        {
          byte[] pictureData = null;

          try
          {
            var file = await _pictureHandler.GetLocalFileForPictureAsync(workOrderPic.Picture);

            if (await file.ExistsAsync())
            {
              using (var fileStream = await file.OpenStreamAsync(LocalFileMode.Open, LocalFileAccess.Read))
              {
                using (var ms = new MemoryStream())
                {
                  fileStream.CopyTo(ms);
                  pictureData = ms.ToArray();
                }
              }
            }

            // An empty file is treated the same as a missing one, so PictureData stays null.
            if (pictureData != null && !pictureData.Any())
            {
              pictureData = null;
            }
          }
          catch (Exception ex)
          {
            // Read failures are logged and the picture still opens, just without image bytes.
            _logger.HandleException(ExceptionType.Critical, ex);
            pictureData = null;
          }

          _containsTaskSteps = _taskStepSeq != null || await _data.HasTaskStepsForTaskAsync(wt.TaskSeq);

          var task = workOrderPic.TaskStep == null
            ? null
            : await _data.GetTaskStepAsync(workOrderPic.TaskStep.TaskSeq, workOrderPic.TaskStep.TaskStepSeq);

          InitializePicture(workOrderPic.Picture, task, pictureData);
        }
      }
      UpdatePictureViewState(wt);
    }

    private void InitializePicture(MobileWorkOrderPictureRow picture, TaskTaskStep taskTaskStep, byte[] pictureData)
    {
      if (Picture != null)
      {
        // Unhooks the old row first, so its later changes no longer mark this form dirty.
        Picture.PropertyChanged -= Picture_PropertyChanged;
      }

      // Pending tracked changes and validation errors from the previous picture are discarded
      // before the new one is shown.
      _updateHandler.ForgetChanges();
      Form.ClearValidation();

      HasSelectedPicture = false;
      HasChanges = false;

      // Values are assigned before the state updates, which read Picture and PictureData.
      TaskTaskStep = taskTaskStep;
      Picture = picture;
      PictureData = pictureData;

      UpdateFormState();
      UpdateFieldStates();

      if (Picture != null)
      {
        // Tracking and the change handler start only after setup, so loading a row does not count
        // as a user edit.
        _updateHandler.Attach(Picture);
        Picture.PropertyChanged += Picture_PropertyChanged;
      }
    }

    private void Picture_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Any row change other than PictureFileStatus is treated as a user edit: the form is marked
      // dirty and adding another picture is blocked until the edit is saved or cancelled.
      if (e.PropertyName != nameof(Picture.PictureFileStatus))
      {
        State = EditingControlState.Editing;
        HasChanges = true;
        CanAddNew = false;
      }
      else
      {
        // Status changes come from UpdatePictureStatusChanged, so they only refresh the fields and
        // leave the form clean.
        UpdateFieldStates();
      }
    }

    protected override bool OnValidate()
    {
      Form.ClearValidation();

      bool result = true;

      if (!Form.ValidateRequiredFields(false))
      {
        result = false;
      }

      // Both checks run so that all errors show at once. The missing-picture error is placed on
      // the description field and that field gets focus.
      if (!_hasSelectedPicture)
      {
        result = false;
        Form.SetFieldInvalid(_descField, Resources.SelectAPicture);
        Form.FocusOnField(_descField);
      }

      return result;
    }

    protected override async Task OnSaveChangesAsync()
    {
      var isNew = Picture.IsNew();

      if (isNew)
      {
        // Only inserts get a new sequence number; updates keep theirs.
        Picture.SeqNo = await _data.GetNextPictureSeqNo();
      }

      // Records the runtime type name of the execution instance state, and resets the created date
      // on every save, updates included.
      Picture.WoState = _wt.ExecutionInstanceState.GetType().Name;
      Picture.CreatedDate = DateTime.Now;

      var nativeDocumentData = new NativeDocumentData
      {
        FileName = Picture.FilePath,
        Data = PictureData
      };

      // The bytes are handed to the picture handler before the row is submitted.
      await _pictureHandler.PrepareForUploadAsync(Picture, nativeDocumentData);
      await _updateHandler.SubmitChangesAsync();

      if (ReloadOnSave)
      {
        if (Behaviours.StartFormAsNewOnSave)
        {
          if (isNew)
          {
            // SeqNo is copied to a local before LoadNewPicture replaces Picture. TaskStep,
            // however, is read when the toast action runs, not when the toast is created.
            var seqNo = Picture.SeqNo;
            _toastService.Show(
              string.Format(Resources.CreatedSuccessfully, Resources.Picture),
              async () => await LoadExistingPictureAsync(_wt, seqNo, TaskStep?.TaskStepSeq));
          }

          await LoadNewPicture(_wt, _taskStepSeq);
        }
        else
        {
          // Clearing Picture makes ReloadAsync take the new-picture path.
          Picture = null;
          await ReloadAsync(_wt, _taskStepSeq);
        }
      }
      if (isNew)
      {
        // Published only for inserts, after the reload.
        _eventAggregator.GetEvent<PictureAddedEvent>().Publish(EventArgs.Empty);
      }
    }

    protected override Task OnCancelChangesAsync()
    {
      // Adding is re-enabled before reload, because Picture_PropertyChanged turns it off on any
      // edit.
      CanAddNew = true;
      return ReloadAsync(_wt, _taskStepSeq);
    }

    private async Task OnViewPictureCommand()
    {
      ILocalFileInfo fileInfo = await _pictureHandler.GetLocalFileForPictureAsync(Picture);
      await OnViewPicture(fileInfo);
    }

    protected async Task OnViewPicture(ILocalFileInfo file)
    {
      if (!await _documentHandler.OpenDocumentAsync(file))
      {
        // Shown when the document handler cannot open the resolved local file.
        await _dialogService.Alert(string.Empty, Resources.FailedToOpenPicture);
      }
    }

    private async Task OnSelectPictureFromGalleryCommand()
    {
      NativeDocumentData selectedPicture = await OnSelectPictureFromGallery();

      // A null result, such as a cancelled picker, leaves the form unchanged.
      if (selectedPicture != null)
      {
        await SelectPicture(selectedPicture);
      }
    }

    protected virtual Task<NativeDocumentData> OnSelectPictureFromGallery()
    {
      // Only these image extensions are offered in the gallery picker; subclasses may override the
      // method to change the list.
      string[] imageformats = { "bmp", "gif", "png", "jpg", "jpeg", "tif" };
      return _documentHandler.SelectDocumentFromGalleryAsync(imageformats);
    }

    private async Task OnSelectPictureFromCameraCommand()
    {
      NativeDocumentData selectedPicture = await OnSelectPictureFromCamera();

      if (selectedPicture != null)
      {
        await SelectPicture(selectedPicture);
      }
    }

    protected virtual Task<NativeDocumentData> OnSelectPictureFromCamera()
    {
      return _documentHandler.SelectDocumentFromCameraAsync();
    }

    public Task SelectPicture(NativeDocumentData data)
    {
      return OnPictureSelected(data);
    }

    protected virtual async Task OnPictureSelected(NativeDocumentData data)
    {
      // Only new pictures take their file path and description from the selection; an existing
      // picture keeps both and only its bytes are replaced.
      if (Picture.IsNew())
      {
        Picture.FilePath = data.FileName;
        Picture.Description = data.DisplayName;
      }

      HasSelectedPicture = true;

      try
      {
        using (Stream stream = await _documentHandler.ExtractDocumentDataAsync(data))
        {
          using (MemoryStream ms = new MemoryStream())
          {
            stream.CopyTo(ms);
            // The PictureData setter also sets the selected flag when the bytes are non-null.
            PictureData = ms.ToArray();
          }
        }
      }
      catch (Exception ex)
      {
        // Extraction failures are logged and leave PictureData null, but the form is still marked
        // as edited below.
        _logger.HandleException(ExceptionType.Critical, ex);
        PictureData = null;
      }

      State = EditingControlState.Editing;
      HasChanges = true;
      // Refreshes the command and field visibility for the new picture data.
      UpdateFieldStates();
    }

    public void UpdatePictureViewState(WorkTask wt)
    {
      if( IsPictureViewEnabled(wt))
      {
        IsPictureBoxEnabled = true;
      }
      else
      {
        // When the task's state does not allow viewing, the form is forced back to Adding and the
        // picture box is disabled.
        State = EditingControlState.Adding;
        IsPictureBoxEnabled = false;
      }
    }

    public static async Task<bool> CanAddNewPictureInternal(WorkTask wt, IDataHandler dataHandler)
    {
      var addNewPic = false;

      if (wt != null)
      {
        // The workflow is asked about the PICTURES action before the state test, so the query runs
        // for any non-null task.
        var isPictureActionAllowed = await dataHandler.IsActionAllowedByWorkflow(wt, "PICTURES");
        // Adding needs the task to be Working or marked IsToPlan, plus workflow permission. A null
        // task returns false.
        addNewPic = (wt.WorkState == ExecutionInstanceWorkState.Working || wt.IsToPlan) && isPictureActionAllowed;
      }

      return addNewPic;
    }

    /// <summary>
    /// A null task returns true. A pool task never allows it. Otherwise the execution instance must
    /// not be Completed or Cancelled, and an Assigned one needs IsToPlan. A missing execution
    /// instance passes both state checks.
    /// </summary>
    private static bool IsPictureViewEnabled(WorkTask wt)
    {
      if (wt != null)
        {
          if (!wt.IsPool)
          {
            if (wt.JtExecutionInstance?.Objstate != JtExecutionInstanceStates.Assigned || wt.IsToPlan)
            {
              if (wt.JtExecutionInstance?.Objstate != JtExecutionInstanceStates.Completed &&
                  wt.JtExecutionInstance?.Objstate != JtExecutionInstanceStates.Cancelled)
              {
                return true;
              }
            }
          }
          return false;
        }
      return true;
    }

    public void UpdatePictureStatusChanged(PictureStatusChangedEventArgs args)
    {
      var pic = Picture;

      // Only the status of the loaded picture is updated, matched by RowId. The write raises
      // PictureFileStatus, which Picture_PropertyChanged handles by refreshing the fields without
      // marking the form dirty.
      if (pic?.RowId == args.RowId)
      {
        pic.PictureFileStatus = args.Status.ToString();

      }
    }
  }
}
