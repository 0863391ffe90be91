/*
 * Collects a cause and an optional note for a work assignment transition, and on save writes them
 * into that transition's options. OnSetupForm builds two fields bound to ReasonCode and
 * ReasonNote: a required combo and a long text box. LoadDataAsync must be given the options before
 * the form is used. It clears both values, resets HasChanges and fills the combo with the causes
 * for that transition. Saving copies the code, the chosen cause's description and the note into
 * the options, then reloads so the form is empty again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.WoDetails
{
   /// <summary>
   /// Form for the cause of an on-hold, incomplete, reject or cancel transition and an optional
   /// note, both written into the transition options when saved.
   /// </summary>
   public class TransitionReasonFormData : FormData
   {
      private const string FormName = "TransitionReason";
      private const int MaxReasonNoteLength = 4000;

      private readonly IDataHandler _data;
      private readonly IUiController _uiController;

      private string _reasonCode = string.Empty;
      private string _reasonNote = string.Empty;
      /// <summary>
      /// Causes fetched for the current transition. They stay here after the combo is filled so
      /// that OnSaveChangesAsync can find the description of the chosen code.
      /// </summary>
      private IList<Reason> _opts = new List<Reason>();
      private ComboField _reasonCodeField;
      private LargeTextEdit _reasonNoteField;

      public TransitionReasonFormData(IDataHandler data, IUiController uiController)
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
            // Assigning the same value again raises no PropertyChanged.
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

      /// <summary>
      /// Null until LoadDataAsync runs. Title and UpdateReasonCodesAsync both use ?. and fall to
      /// their default case while it is null.
      /// </summary>
      private ExecutionInstanceTransitionOptions Options { get; set; }

      public string Title
      {
         get
         {
            // Null options, OnHold and any other transition not listed all show the on-hold title.
            switch (Options?.Transition)
            {
               case ExecutionInstanceTransition.Incomplete:
                  return Resources.InComplete;
               case ExecutionInstanceTransition.Reject:
                  return Resources.Reject;
               case ExecutionInstanceTransition.Cancel:
                  return Resources.CancelCause;
               default:
                  return Resources.OnHoldReason;
            }
         }
      }

      protected override Form OnSetupForm()
      {
         FormBuilder<TransitionReasonFormData> builder = _uiController.CreateFormBuilder(this, FormName);

         builder.Form.IsDesignerAllowed = false;
         // The overrides come before AddField, so the two fields are created as ComboField and
         // LargeTextEdit; the casts below rely on that.
         builder.OverrideFieldType(builder.Path(x => x.ReasonCode), typeof(ComboField));
         builder.OverrideFieldType(builder.Path(x => x.ReasonNote), typeof(LargeTextEdit));

         // The combo is kept because UpdateReasonCodesAsync later replaces its ItemsSource; it is
         // null until this line runs.
         _reasonCodeField = (ComboField)builder.AddField(x => x.ReasonCode);
         _reasonCodeField.IsRequired = true;
         _reasonCodeField.Name = Resources.Cause;
         _reasonNoteField = (LargeTextEdit)builder.AddField(x => x.ReasonNote);
         _reasonNoteField.MaxLength = MaxReasonNoteLength;
         _reasonNoteField.Name = Resources.Note;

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

      public async Task LoadDataAsync(ExecutionInstanceTransitionOptions options)
      {
         Options = options;
         // Both values are reset to null rather than empty; OnValidate treats the two alike.
         ReasonCode = null;
         ReasonNote = null;
         // Cleared after the resets, so the form starts unchanged whatever those assignments set
         // off.
         HasChanges = false;
         await UpdateReasonCodesAsync();
      }

      private async Task UpdateReasonCodesAsync()
      {
         // OnHold takes on-hold causes and Incomplete takes incompletion causes. Every other case,
         // including Reject, Cancel and null options, takes cancel causes filtered to work
         // assignments.
         switch (Options?.Transition)
         {
            case ExecutionInstanceTransition.OnHold:
               _opts = (await _data.GetOnHoldTaskCausesAsync()).ToList();
               break;
            case ExecutionInstanceTransition.Incomplete:
               _opts = (await _data.GetIncompletionTaskCausesAsync()).ToList();
               break;
            default:
               _opts = (await _data.GetCancelTaskCausesAsync(CancelCauseFilter.WorkAssignment)).ToList();
               break;
         }

         var reasonList = new ObservableCollection<SelectableItem<string>>();
         // Sorted by Description, then by Content. Each item shows the description and stores
         // Content as its value; a cause with Content "C1" and no description shows "C1".
         foreach (Reason reason in _opts.OrderBy(x => x.Description).ThenBy(x => x.Content))
            reasonList.Add(new SelectableItem<string>(reason.Description ?? reason.Content, reason.Content));

         // The whole list is replaced, so causes from an earlier transition do not remain.
         _reasonCodeField.ItemsSource = reasonList;
      }

      protected override bool OnValidate()
      {
         Form.ClearValidation();

         // Null and empty both fail. The field is marked invalid and focused, after the earlier
         // marks were cleared above.
         if (string.IsNullOrEmpty(ReasonCode))
         {
            Form.SetFieldInvalid(ObservableBase.Path(() => ReasonCode), Resources.AReasonMustBeSpecified);
            Form.FocusOnField(Form.FindField(ObservableBase.Path(() => ReasonCode)));
         }

         // True only when a cause code is chosen.
         return !string.IsNullOrEmpty(ReasonCode);
      }

      protected override async Task OnSaveChangesAsync()
      {
         await base.OnSaveChangesAsync();

         Options.ReasonCode = ReasonCode;
         // Looks up the description by Content in the loaded causes; it is null when no cause
         // matches the code.
         Options.ReasonDescription = _opts.FirstOrDefault(x => x.Content == ReasonCode)?.Description;
         Options.ReasonNote = ReasonNote;
         // Reloading after the options are written clears the form and fetches the causes again.
         await LoadDataAsync(Options);
      }

      protected override async Task OnCancelChangesAsync()
      {
         // Cancel discards edits by reloading the same options, which resets both values and
         // HasChanges.
         await LoadDataAsync(Options);
      }
   }
}
