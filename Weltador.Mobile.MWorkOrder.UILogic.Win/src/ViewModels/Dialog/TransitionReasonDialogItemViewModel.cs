/*
 * Acts as one step of a wizard that edits a transition reason, backed by a
 * TransitionReasonFormData instance. Assigning Options loads the form data, and each change to the
 * form data's HasChanges is copied into the base HasChanges. Next validates the step when nothing
 * was edited and saves it otherwise, and stays on the page if that fails. A wizard navigation
 * event that closes the wizard discards unsaved edits. Leaving the page detaches both
 * subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoDetails;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Windows.UI.Xaml.Navigation;
using Prism.Events;
using System.Threading.Tasks;
using WelriVio.Framework.UI;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class TransitionReasonDialogItemViewModel: ExecutionInstanceViewModel, IWizardStep
    {
        private readonly TransitionReasonFormData _formData;
        /// <summary>
        /// Written only through Options, and each assignment starts a new load of the form data.
        /// </summary>
        private ExecutionInstanceTransitionOptions _options;

        public TransitionReasonFormData FormData
        {
            get { return _formData; }
        }

        public string Title { get => FormData.Title; }

        public ExecutionInstanceTransitionOptions Options
        {
            get => _options;
            set
            {
                _options = value;
                // LoadReason is async void, so the setter returns before loading ends and Title is
                // refreshed only once it does.
                LoadReason();
            }
        }

        public IEnumerable<WizardCommand> Commands { get { return _commands; } }

        private readonly System.Collections.ObjectModel.ObservableCollection<WizardCommand> _commands = new System.Collections.ObjectModel.ObservableCollection<WizardCommand>();

        public TransitionReasonDialogItemViewModel(
            IDataHandler data, 
            IEventAggregator eventAggregator,
            IUiController uiController,
            IWorkTaskContext workTaskContext
        ) : base(workTaskContext, eventAggregator)
        {
            _formData = new TransitionReasonFormData(data, uiController);
            _formData.PropertyChanged += FormData_PropertyChanged;
            SetupWizardCommands();

            // Matched by the Unsubscribe in OnNavigatedFrom, which also removes the
            // PropertyChanged handler added above.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }

        private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormData.HasChanges))
            {
                // The base HasChanges is what TryAcceptAsync, OnWizardCancel and the close handler
                // read, so it must follow the form data.
                HasChanges = FormData.HasChanges;
            }
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            EventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);

            _formData.PropertyChanged -= FormData_PropertyChanged;
        }

        private void SetupWizardCommands()
        {
            // Previous gets no Action here, unlike Next and Cancel.
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Previous));

            var next = WizardCommand.FromWizardAction(WizardAction.Next);
            next.Action = OnNext;
            _commands.Add(next);

            var cancel = WizardCommand.FromWizardAction(WizardAction.Cancel);
            cancel.Action = OnWizardCancel;
            _commands.Add(cancel);
        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            // Unwraps the event arguments to the state-based overload, which decides whether edits
            // are discarded.
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        /// <summary>
        /// async void because it is an event handler. Changes are discarded only when the wizard
        /// closes and this step holds unsaved edits.
        /// </summary>
        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            if (obj == WizardState.CloseWizard && HasChanges)
            {
                await CancelChangesAsync();
            }
        }

        private async Task OnNext(WizardCommandArgs arg)
        {
            // validate
            bool succeed = await TryAcceptAsync();
            if (!succeed)
            {
                // it means the validation fails, but keep the step/page same
                arg.WizardAction = WizardAction.None;
            }
        }

        public async Task<bool> TryAcceptAsync()
        {
            // An unchanged form is only validated, while edits go through the save path. For
            // example, with no edits and failing validation this returns false, and OnNext then
            // keeps the step.
            if (!HasChanges)
            {
                return await ValidateAsync();
            }
            else
            {
                return await SaveChangesAsync();
            }
        }

        private async Task OnWizardCancel(WizardCommandArgs args)
        {
            if (!HasChanges)
            {
                // we do not have any changes, hide cancel
                args.SkipCancelText = true;
            }

            // The only await in this method, so it still returns a Task that completes after
            // yielding.
            await Task.Yield();
        }

        private async void LoadReason()
        {
            // Loads with the Options current at the time of the call. The Title notification must
            // follow the load so that the bound title reads the loaded form data.
            await _formData.LoadDataAsync(Options);

            //refresh the Title string which is binded
            OnPropertyChanged(() => this.Title);
        }

        protected override Task<bool> OnValidateAsync()
        {
            // These overrides pass validation, saving and cancelling straight to the form data.
            return _formData.ValidateAsync();
        }

        protected override Task OnSaveChangesAsync()
        {
            return _formData.SaveChangesAsync();
        }

        protected override async Task OnCancelChangesAsync()
        {
            await _formData.CancelChangesAsync();
        }
    }
}
