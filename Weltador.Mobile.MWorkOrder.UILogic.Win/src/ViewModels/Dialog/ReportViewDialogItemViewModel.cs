/*
 * View model for a report step of a wizard that exposes a report control view model and a fixed
 * set of wizard commands. The constructor builds the Previous, Next and Cancel commands and
 * subscribes to wizard navigation events. That subscription lasts until the page is navigated away
 * from. While it lasts, closing the wizard with pending changes calls the inherited cancel logic.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Data;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class ReportViewDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
    {
        #region Private Fields

        private readonly IDataHandler _data;
        private readonly IAppPermissions _permissions;

        private ActiveWorkOrderRow _separateWorkOrder;
        private IReportControlViewModel _reportControlViewModel;
        private readonly ObservableCollection<WizardCommand> _commands;

        #endregion

        #region Public Properties
        public string Title =>  Resources.Report;


        public ActiveWorkOrderRow SeparateWorkOrder
        {
            get
            {
                return _separateWorkOrder;
            }

            private set
            {
                if (_separateWorkOrder != value)
                {
                    _separateWorkOrder = value;
                    OnPropertyChanged(() => this.SeparateWorkOrder);
                }
            }
        }

        public IReportControlViewModel ReportControlViewModel => _reportControlViewModel;

        #endregion

        #region Constructor
        public ReportViewDialogItemViewModel(IDataHandler data, IUpdateHandler updateHandler, IEventAggregator eventAggregator, IReportControlViewModel reportControlViewModel, IAppPermissions permissions, IWorkTaskContext workTaskContext) : base(workTaskContext, eventAggregator)
        {
            // The collection must exist before SetupWizardCommands runs, since that method adds
            // into it.
            _commands = new ObservableCollection<WizardCommand>();
            _data = data;
            _permissions = permissions;
            _reportControlViewModel = reportControlViewModel;
            // Each instance gets its own freshly generated GUID string as its editing group.
            EditingGroup = System.Guid.NewGuid().ToString();
            SetupWizardCommands();
            // The handler stays subscribed until OnNavigatedFrom removes it.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }

        private async void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            // Only the wizard closing with pending edits triggers a discard; other wizard states and a
            // null argument are ignored.
            if (obj != null && obj.CurrentWizardState == WizardState.CloseWizard && HasChanges)
                await CancelChangesAsync();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Unsubscribing here stops a page that has been left from reacting to later wizard
            // close events.
            EventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);
        }
        #endregion

        #region Private Methods

        private void SetupWizardCommands()
        {
            // Previous gets no Action of its own here, unlike Next and Cancel.
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Previous));

            var nextCommand = WizardCommand.FromWizardAction(WizardAction.Next);
            nextCommand.Action = OnNext;
            _commands.Add(nextCommand);

            var cancelCommand = WizardCommand.FromWizardAction(WizardAction.Cancel);
            cancelCommand.Action = OnWizardCancel;
            _commands.Add(cancelCommand);
        }

        async Task OnNext(WizardCommandArgs arg)
        {
            // The step adds no checks of its own before moving forward; it only marks the
            // requested action as Next.
            arg.WizardAction = WizardAction.Next;
            // There is nothing to await, so yielding once lets the method satisfy the
            // Task-returning Action signature.
            await Task.Yield();
        }
        async Task OnWizardCancel(WizardCommandArgs args)
        {
            // The cancel text is skipped only when there are no pending changes; with changes the
            // flag is left as the caller set it.
            if (!HasChanges)
            {
                args.SkipCancelText = true;
            }

            await Task.Yield();
        }
        #endregion

        #region Public Commands
        /// <summary>
        /// Callers see the commands in the order they were added: Previous, Next, Cancel.
        /// </summary>
        public IEnumerable<WizardCommand> Commands => _commands;
        #endregion
    }
}
