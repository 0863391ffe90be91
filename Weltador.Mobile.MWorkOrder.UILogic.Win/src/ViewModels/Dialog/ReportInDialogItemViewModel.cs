using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
public class ReportInDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep, IWizardNavigationAware
{
    private readonly ReportInFormData _formData;
    private readonly ObservableCollection<WizardCommand> _commands;

    public ReportInFormData FormData => _formData;

    public string Title => FormData.Title;

    public IEnumerable<WizardCommand> Commands => _commands;
    
    public ReportInDialogItemViewModel(
        IDataHandler data,
        IUpdateHandler updateHandler,
        IEventAggregator eventAggregator,
        IUiController uiController,
        IWorkTaskContext workTaskContext,
        IAppLookupService appLookupService
        ) : base(workTaskContext, eventAggregator)
    {
        _commands = new ObservableCollection<WizardCommand>();
        _formData = new ReportInFormData(data, updateHandler, uiController, appLookupService);
        _formData.IsCompletingWorkOrder = true;
        // A fresh group per instance, so this step's edits are tracked apart from other view
        // models.
        EditingGroup = Guid.NewGuid().ToString();
        SetupWizardCommands();
        EventAggregator.GetEvent<WizardNavigationEvent>()
            .Subscribe(OnWizardNavigationCancelEvent);

        // The WizardStepPage will be listening for changes to FormData.HasChanges, but our ExecutionInstanceViewModel.Save handling
        // needs to know about changes in FormData (which is a completely different ExecutionInstanceViewModel and therefore a HasChanges property change
        // here does not result in its HasChanges getting set and saved). So we'll hook an event and propagate.
        FormData.PropertyChanged += FormData_PropertyChanged;
    }

    /// <summary>
    /// Mirrors FormData.HasChanges onto this view model so the base save and cancel handling sees
    /// edits made inside FormData.
    /// </summary>
    private void FormData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FormData.HasChanges))
        {
            HasChanges = FormData.HasChanges;
        }
    }

    protected override void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
    {
        base.OnExecutionInstanceChanged(e);
        // Reload whenever the current work task changes, so the form never shows another job's
        // report.
        LoadWorkOrder();
    }

    public void OnNavigatedTo_W(NavigationEventArgs e, NavigationMode navigationMode,
        IDictionary<string, object> state)
    {
        base.OnNavigatedTo(e, state);
        EventAggregator.GetEvent<WizardNavigationEvent>()
            .Unsubscribe(OnWizardNavigationCancelEvent);
        EventAggregator.GetEvent<WizardNavigationEvent>()
            .Subscribe(OnWizardNavigationCancelEvent);
        FormData.PropertyChanged -= FormData_PropertyChanged;
        FormData.PropertyChanged += FormData_PropertyChanged;
        if (navigationMode == NavigationMode.New || navigationMode == NavigationMode.Refresh)
        {
            LoadWorkOrder();
        }
    }

    public void OnNavigatedFrom_W(NavigationEventArgs e, object suspending, Dictionary<string, object> state)
    {
        // Unhooks the wizard event and the FormData handler on leaving, so a stale step does not
        // react to later wizard events or keep tracking changes.
        base.OnNavigatedFrom(e, state);
        EventAggregator.GetEvent<WizardNavigationEvent>()
            .Unsubscribe(OnWizardNavigationCancelEvent);
        FormData.PropertyChanged -= FormData_PropertyChanged;
    }

    /// <summary>
    /// async void: callers cannot await it, so the form may still be loading after navigation
    /// returns.
    /// </summary>
    async void LoadWorkOrder()
    {
        if (WorkTaskContext.WorkTask != null)
        {
            await FormData.LoadExecutionInstanceAsync(WorkTaskContext.WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
        }
        else
        {
            FormData.Clear();
        }
    }

    protected override Task OnSaveChangesAsync()
    {
        return FormData.SaveChangesAsync();
    }

    protected override Task<bool> OnValidateAsync()
    {
        return FormData.ValidateAsync();
    }

    protected override async Task OnCancelChangesAsync()
    {
        await FormData.CancelChangesAsync();
    }

    private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
    {
        OnWizardNavigationCancelEvent(obj.CurrentWizardState);
    }

    private void SetupWizardCommands()
    {
        // Order matters: the wizard shows Previous, Next and Cancel in the order added; Previous
        // keeps its default action.
        _commands.Add(WizardCommand.FromWizardAction(WizardAction.Previous));
        WizardCommand next = WizardCommand.FromWizardAction(WizardAction.Next);
        next.Action = OnNext;
        _commands.Add(next);
        WizardCommand cancel = WizardCommand.FromWizardAction(WizardAction.Cancel);
        cancel.Action = OnWizardCancel;
        _commands.Add(cancel);
    }

    private async Task OnWizardCancel(WizardCommandArgs args)
    {
        // Only skips the discard prompt when there is nothing to lose; with unsaved changes the
        // prompt is kept.
        if (!HasChanges)
        {
            //No prompt to user about canceling
            args.SkipCancelText = true;
        }
        // Keeps the method asynchronous to fit the command's Task-returning action signature.
        await Task.Yield();
    }

    private async Task OnNext(WizardCommandArgs arg)
    {
        if (!await TrySaveAsync())
        {
            // A failed validation or save sets the action to None, which keeps the wizard on this
            // step.
            arg.WizardAction = WizardAction.None;
        }
    }

    private async void OnWizardNavigationCancelEvent(WizardState obj)
    {
        // Closing here means the wizard closed without this step saving, so pending edits are
        // rolled back.
        if (obj == WizardState.CloseWizard)
        {
            if (HasChanges)
            {
                //Changes were discarded
                await CancelChangesAsync();
            }
        }
    }

    public async Task<bool> TrySaveAsync()
    {
        // The only changes that were trackable by the shell were those made to tab 1. 
        //This will mark tab 2 as changed and so will trigger saving tab 2 data as well (tabs 1 changes are explicitly saved in FormData.SaveChangesAsync()).
        FormData.HasChanges = true;
        // Returns false when saving does not succeed, which OnNext uses to stop the wizard
        // advancing.
        return await SaveChangesAsync();
    }
}
}
