/*
 * Presents a single-field wizard step that collects a measurement note and, on Next, copies it
 * onto the Measurement row once it is non-blank. The constructor first adds the Next and Cancel
 * commands, then builds the one-field form bound to MeasurementNote, sets the title, and finally
 * subscribes to wizard navigation events. When the wizard closes, or when this page is navigated
 * to, any pending changes go through the base CancelChangesAsync, and the OnCancelChanges override
 * tells the update handler to forget them. OnNext writes to Measurement, so that row is expected
 * to be assigned before Next is pressed.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.UI;
using WelriVio.UI.Forms;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Fields;
using Windows.UI.Xaml.Navigation;
using IEventAggregator = Prism.Events.IEventAggregator;
using IFormController = Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces.IFormController;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class MeasurementNoteDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
    {
        /// <summary>
        /// Filled once in the constructor, Next first and then Cancel, and exposed read-only
        /// through Commands.
        /// </summary>
        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();

        /// <summary>
        /// Form name handed to the form builder when the dialog form is created.
        /// </summary>
        private const string MeasurementNoteFormName = "MeasurementNoteDialog";
        private readonly IUpdateHandler _updateHandler;
        private readonly IFormController _formController;
        private string _measurementNote;
        private MobileObjectMeasurementRow _measurement;
        private double _note;
        /// <summary>
        /// Cached by SetupForm so that TrySaveAsync can read the entered value and OnNext can copy
        /// it.
        /// </summary>
        private Field _measurementNoteField;
        /// <summary>
        /// Path of the MeasurementNote field, used both to look up the field and to mark it
        /// invalid.
        /// </summary>
        private string _measurementNotePath;
        private Form _measurementNoteDialogForm;
        private string _formTitleText;

        public string MeasurementNote
        {
            get { return _measurementNote; }
            set
            {
                if (_measurementNote != value)
                {
                    _measurementNote = value;
                    OnPropertyChanged(() => MeasurementNote);
                }
            }
        }

        public MobileObjectMeasurementRow Measurement
        {
            get { return _measurement; }
            set
            {
                if (_measurement != value)
                {
                    _measurement = value;
                    OnPropertyChanged(() => Measurement);
                }
            }
        }

        public IEnumerable<WizardCommand> Commands
        {
            get { return _commands; }
        }

        public MeasurementNoteDialogItemViewModel(IUpdateHandler updateHandler, IEventAggregator eventAggregator,
            IFormController formController, IWorkTaskContext workTaskContext)
            : base(workTaskContext, eventAggregator)
        {
            _updateHandler = updateHandler;
            _formController = formController;

            // SetupForm must run before any Next press, because TrySaveAsync relies on the field
            // and path it stores.
            SetupWizardCommands();
            SetupForm();
            UpdateFormTitleText();
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        /// <summary>
        /// Only the CloseWizard state triggers a cancel; every other navigation state is ignored
        /// here.
        /// </summary>
        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            if (obj == WizardState.CloseWizard)
            {
                if (HasChanges)
                    await CancelChangesAsync();
            }
        }

        /// <summary>
        /// Discards pending edits by delegating to the update handler.
        /// </summary>
        protected override void OnCancelChanges()
        {
            _updateHandler.ForgetChanges();
        }

        public string Title { get { return Resources.MeasurementNote; } }

        public double Note
        {
            get { return _note; }
            set
            {
                if (_note != value)
                {
                    _note = value;
                    OnPropertyChanged(() => Note);
                }
            }
        }

        private void SetupWizardCommands()
        {
            var nextCommand = WizardCommand.FromWizardAction(WizardAction.Next);
            // Only Next gets a handler here; Cancel is added without an action, so its behaviour
            // comes from the wizard itself.
            nextCommand.Action = OnNext;

            _commands.Add(nextCommand);
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Cancel));
        }

        private void SetupForm()
        {
            var formBuilder = _formController.CreateFormBuilder(this, MeasurementNoteFormName);
            formBuilder.AddField(x => x.MeasurementNote);

            // The same property expression gives the path used for the field lookup and for the
            // layout below.
            _measurementNotePath = formBuilder.Path(x => x.MeasurementNote);
            _measurementNoteField = formBuilder.GetField(_measurementNotePath);

            // The layout is one row holding the single note field.
            var fieldLayout = new[]
            {
                // Row 1
                new[]
                {
                    formBuilder.Path(x => x.MeasurementNote)
                },
            };

            formBuilder.SetLayout(fieldLayout);
            formBuilder.Form.IsDesignerAllowed = false;
            MeasurementNoteDialogForm = formBuilder.Form;
        }

        public Form MeasurementNoteDialogForm
        {
            get { return _measurementNoteDialogForm; }
            set
            {
                if (_measurementNoteDialogForm != value)
                {
                    _measurementNoteDialogForm = value;
                    OnPropertyChanged(() => MeasurementNoteDialogForm);
                }
            }
        }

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

        private void UpdateFormTitleText()
        {
            FormTitleText = Resources.MeasurementNote;
        }

        private async Task OnNext(WizardCommandArgs arg)
        {
            // On success the note is read from the form field's value rather than from the
            // MeasurementNote property.
            if (await TrySaveAsync())
            {
                Measurement.MeasurementNote = _measurementNoteField.Value.ToString();
            }
            else
            {
                // Setting the action to None keeps the wizard on this step, so the invalid-field
                // message stays visible.
                arg.WizardAction = WizardAction.None;
            }
        }

        public Task<bool> TrySaveAsync()
        {
            // Convert.ToString turns a null value into an empty string, so null, "" and "   " all
            // fail this check, while "x" passes.
            if (_measurementNoteField == null || string.IsNullOrWhiteSpace(Convert.ToString(_measurementNoteField.Value)))
            {
                // Marks the note field invalid with the missing-reason message instead of throwing
                // an exception.
                MeasurementNoteDialogForm.SetFieldInvalid(_measurementNotePath,
                    new[] { Resources.YouMustEnterReasonForIncorrectReading });
                // The check is synchronous; the result is wrapped in a completed Task to match the
                // async signature.
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            // Any changes left over from an earlier visit are cancelled when the page is entered
            // again.
            if (HasChanges)
                await CancelChangesAsync();
        }

        /// <summary>
        /// Adds nothing beyond the base navigation handling.
        /// </summary>
        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }
    }
}
