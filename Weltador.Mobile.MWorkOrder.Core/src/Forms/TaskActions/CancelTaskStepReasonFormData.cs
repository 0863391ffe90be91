/*
 * Collects a cancel cause and an optional note for a task step and copies them into a
 * CancelTaskStepOptions object on save. The constructor sets up the form, and LoadDataAsync must
 * then be called to bind the options and fill the cause list from the data handler. Validation
 * only requires a cause. Saving copies both values into the options and then reloads, which
 * empties the fields again. Cancelling reloads the same way.
 */
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
   public class CancelTaskStepReasonFormData : FormData
   {
      private const string FormName = "CancelTaskStepReason";
      /// <summary>
      /// Applied as the note field's MaxLength when the form is built.
      /// </summary>
      private const int MaxReasonNoteLength = 4000;

      private readonly IDataHandler _data;
      private readonly IUiController _uiController;

      private string _reasonCode = string.Empty;
      private string _reasonNote = string.Empty;
      /// <summary>
      /// Holds the causes from the last load and is replaced on each UpdateReasonCodesAsync call.
      /// </summary>
      private IList<Reason> _opts = new List<Reason>();

      public CancelTaskStepReasonFormData(IDataHandler data, IUiController uiController)
      {
         _data = data;
         _uiController = uiController;
         SetupForm();
      }

      public string ReasonCode
      {
         get { return _reasonCode; }
         set
         {
            // Notifies only on a real change, so setting the same value again raises no
            // PropertyChanged.
            if (_reasonCode != value)
            {
               _reasonCode = value;
               OnPropertyChanged(() => ReasonCode);
            }
         }
      }

      public string ReasonNote
      {
         get { return _reasonNote; }
         set
         {
            if (_reasonNote != value)
            {
               _reasonNote = value;
               OnPropertyChanged(() => ReasonNote);
            }
         }
      }

      private CancelTaskStepOptions Options { get; set; }

      public string Title
      {
         get { return Resources.CancelStep; }
      }

      protected override Form OnSetupForm()
      {
         FormBuilder<CancelTaskStepReasonFormData> builder = _uiController.CreateFormBuilder(this, FormName);

         builder.Form.IsDesignerAllowed = false;
         // The overrides come before AddField so the fields added below get these types, which the
         // casts to ComboField and LargeTextEdit rely on.
         builder.OverrideFieldType(builder.Path(x => x.ReasonCode), typeof(ComboField));
         builder.OverrideFieldType(builder.Path(x => x.ReasonNote), typeof(LargeTextEdit));

         _reasonCodeField = (ComboField)builder.AddField(x => x.ReasonCode);
         _reasonCodeField.IsRequired = true;
         _reasonCodeField.Name = Resources.CancelCause;
         _reasonNoteField = (LargeTextEdit)builder.AddField(x => x.ReasonNote);
         _reasonNoteField.MaxLength = MaxReasonNoteLength;
         _reasonNoteField.Name = Resources.CancelNote;

         // Any edit to either field marks the form as changed.
         builder.AddValueChangeListener(builder.Path(x => x.ReasonCode), Form_ValueChanged);
         builder.AddValueChangeListener(builder.Path(x => x.ReasonNote), Form_ValueChanged);

         builder.SetLayout(new[]
                           {
                              new[] {_reasonCodeField.Id},
                              new[] {_reasonNoteField.Id}
                           });

         return builder.Form;
      }

      private void Form_ValueChanged(object sender, ValueChangedEventArgs e)
      {
         HasChanges = true;
      }

      /// <summary>
      /// Assigned only in OnSetupForm, so UpdateReasonCodesAsync needs the form set up before data
      /// is loaded.
      /// </summary>
      private ComboField _reasonCodeField;
      private LargeTextEdit _reasonNoteField;

      public async Task LoadDataAsync(CancelTaskStepOptions options)
      {
         Options = options;
         // Null counts as "no cause" in OnValidate, because it tests with IsNullOrEmpty.
         ReasonCode = null;
         ReasonNote = null;
         // HasChanges is cleared after the fields are reset, so a freshly loaded form starts
         // unchanged.
         HasChanges = false;
         await UpdateReasonCodesAsync();
      }

      private async Task UpdateReasonCodesAsync()
      {
         _opts = (await _data.GetCancelTaskCausesAsync(CancelCauseFilter.TaskStep)).ToList();

         ObservableCollection<SelectableItem<string>> reasonList = new ObservableCollection<SelectableItem<string>>();

         // The list is sorted by Description, then by Content. The text shown falls back to
         // Content when Description is null, and the value stored in ReasonCode is always Content.
         foreach (Reason reason in _opts.OrderBy(x => x.Description).ThenBy(x => x.Content))
            reasonList.Add(new SelectableItem<string>(reason.Description??reason.Content, reason.Content)); 
         

         _reasonCodeField.ItemsSource = reasonList;
      }

      protected override bool OnValidate()
      {
         Form.ClearValidation();

         // On failure the cause field is marked invalid and given focus, and the method returns
         // false.
         if (string.IsNullOrEmpty(ReasonCode))
         {
            Form.SetFieldInvalid(ObservableBase.Path(() => ReasonCode), Resources.AReasonMustBeSpecified);
            Form.FocusOnField(Form.FindField(ObservableBase.Path(() => ReasonCode)));
         }

         return !string.IsNullOrEmpty(ReasonCode);
      }

      protected override async Task OnSaveChangesAsync()
      {
         await base.OnSaveChangesAsync();

         // The values are copied before the reload because LoadDataAsync sets both properties back
         // to null, so afterwards they survive only in Options.
         Options.ReasonCode = ReasonCode;
         Options.ReasonNote = ReasonNote;
         await LoadDataAsync(Options);
      }

      protected override async Task OnCancelChangesAsync()
      {
         // Discards edits by reloading. LoadDataAsync does not read Options.ReasonCode back, so
         // the fields return to empty.
         await LoadDataAsync(Options);
      }
   }
}
