/*
 * Provides the shared behaviour of the execution-instance detail sections, each wrapping an
 * EiFormData subtype. The view model mirrors the form's HasChanges flag, and each change of that
 * flag publishes a disable or enable event for its EditingGroup through Prism's event aggregator.
 * Other screens in the group lock while this one holds unsaved edits, and incoming disable events
 * tagged with this screen's id are ignored. Section visibility is read from and written back to a
 * roaming profile subgroup named after the form. Data reloads from the work task context on a new
 * or refresh navigation and whenever the execution instance changes, and save and cancel are
 * forwarded to the form.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;
using EnableEditingGroupEvent = WelriVio.Framework.UI.Observables.EnableEditingGroupEvent;
using DisableEditingGroupEvent = WelriVio.Framework.UI.Observables.DisableEditingGroupEvent;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.UI;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Prism.Events;
using Windows.UI.Xaml.Navigation;
using System.ComponentModel;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
   public abstract class EiDetailsViewModel<T> : ExecutionInstanceViewModel
      where T : EiFormData
   {
      private readonly ISettings _roamingProfileSettings;
      private IEventAggregator _eventAggregator;
      private T _formData;
      private bool _isVisible;
      private string _actions;
      /// <summary>
      /// Identifies this screen instance so its own lock event is not applied back to itself: the
      /// same id the base publishes with when HasChanges turns true.
      /// </summary>
      private Guid _screenId => ScreenId;

      public T FormData
      {
         get { return _formData; }
         set
         {
            // Only a different instance is rewired, and the old form's handler is removed so a
            // replaced form can no longer update HasChanges.
            if (_formData != value)
            {
               if (_formData != null)
                  _formData.PropertyChanged -= FormData_PropertyChanged;

               _formData = value;

               if (_formData != null)
                  _formData.PropertyChanged += FormData_PropertyChanged;

               OnPropertyChanged(() => FormData);
               
               // Resyncing HasChanges runs OnHasChangesChanged, so assigning a form that already
               // has changes publishes the group lock, or throws if the screen is locked. A null
               // form counts as unchanged.
               HasChanges = _formData != null && _formData.HasChanges;
            }
         }
      }

      public bool IsVisible
      {
         get
         {
            return _isVisible;
         }
         private set
         {
            if (_isVisible != value)
            {
               _isVisible = value;
               OnPropertyChanged(() => IsVisible);
            }  
         }
      }

      public string Actions
      {
         get { return _actions; }
         set
         {
            if (_actions != value)
            {
               _actions = value;
               OnPropertyChanged(nameof(Actions));
            }
         }
      }
      public ICommand ToggleVisibilityCommand { get; private set; }

      public EiDetailsViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator, IRoamingProfile roamingProfile, string formName)
      : base(workTaskContext, eventAggregator)
      {
         _eventAggregator = eventAggregator;
         // Without a roaming profile, the section is always visible and ToggleVisibilityCommand
         // stays null, so OnToggleVisibilityCommand never runs without settings to write to.
         if (roamingProfile != null)
         {  
            var subgroupPath = RoamingProfileNames.GetViewPath(formName);
            
            _roamingProfileSettings = roamingProfile.Settings.GetSubGroup(subgroupPath);
            // A missing setting defaults to visible.
            IsVisible = _roamingProfileSettings.GetBoolean(nameof(IsVisible), true);
            ToggleVisibilityCommand = Command.FromMethod(OnToggleVisibilityCommand);
         }
         else
         {
            IsVisible = true;
         }
      }

      private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Only HasChanges is forwarded; other form property changes leave the view model's state
         // alone.
         if (e.PropertyName == nameof(EiFormData.HasChanges))
         {
            this.HasChanges = FormData.HasChanges;
         }
      }

      protected override void OnHasChangesChanged()
      {
         base.OnHasChangesChanged();
         if (HasChanges)
         {
            // Starting an edit while another screen of the group holds the lock is refused by
            // throwing, before any disable event goes out.
            if (!IsEditingAllowed)
            {
               throw new InvalidOperationException("Screen is locked and cannot be edited");
            }
            // The screen id travels with the event so that OnDisableEditingGroupEvent on this same
            // instance skips it and this screen stays editable.
            var disableEditingGroupEvent = new DisableEditingGroupEvent() { Group = EditingGroup, ScreenId = _screenId };
            _eventAggregator.GetEvent<DisableEditingGroupEvent>().Publish(disableEditingGroupEvent);
         }
         else
         {
            // The enable event carries no screen id, so every screen in the group, this one
            // included, becomes editable again.
            var enableEditingGroupEvent = new EnableEditingGroupEvent() { Group = EditingGroup };
            _eventAggregator.GetEvent<EnableEditingGroupEvent>().Publish(enableEditingGroupEvent);
         }
      }

      private void OnToggleVisibilityCommand()
      {
         IsVisible = !IsVisible;
         // The value is stored after the flip, so the roaming profile keeps the state now shown.
         _roamingProfileSettings.Set(nameof(IsVisible), IsVisible);
      }

      protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
      {
         base.OnExecutionInstanceChanged(e);
         // The override is async void, so whoever raised the change does not wait for the load to
         // finish.
         await LoadExecutionInstance();
      }

      public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedTo(e, state);
         // Back and forward navigation keep the already loaded form, and only a new or refresh
         // navigation reloads. A null argument skips loading.
         if (e != null && (e.NavigationMode == NavigationMode.New || e.NavigationMode == NavigationMode.Refresh))
            await LoadExecutionInstance();
      }

      protected async Task LoadExecutionInstance()
      {
         // There are three cases. No task clears the form. A pool task with no execution instance
         // yet loads task data by work order and task sequence. Anything else loads the execution
         // instance, editable only if the context allows editing the work assignment.
         if (WorkTaskContext.WorkTask == null)
         {
            FormData.Clear();
         }
         else if (WorkTaskContext.WorkTask != null && WorkTaskContext.WorkTask.IsPool && !WorkTaskContext.WorkTask.HasExecutionInstance)
         {
            await FormData.LoadTaskAsync(WorkTaskContext.WorkTask.MobileWorkOrderSeq, WorkTaskContext.WorkTask.TaskSeq);
         }
         else
         {
            await FormData.LoadExecutionInstanceAsync(WorkTaskContext.WorkTask.MobileWorkOrderSeq, WorkTaskContext.IsWorkAssignmentEditable);
         }
      }

      protected override async Task OnSaveChangesAsync()
      {
         var hasSaved = await FormData.SaveChangesAsync();
         // Wizard steps skip the context notification, and a save that reports false notifies no
         // one.
         if (hasSaved && !(this is IWizardStep))
         {
            await WorkTaskContext.NotifyExecutionInstanceDetailsChanged();
         }
      }

      protected override async Task OnCancelChangesAsync()
      {
         await FormData.CancelChangesAsync();
      }

      protected override void OnDisableEditingGroupEvent(DisableEditingGroupEvent obj)
      {
         // Events published by this instance itself are skipped, so the screen that is editing
         // keeps its own edit rights.
         if (obj.Group == EditingGroup && obj.ScreenId != _screenId)
            IsEditingAllowed = false;
      }

      protected override void OnEnableEditingGroupEvent(EnableEditingGroupEvent obj)
      {
         // Any enable event for the group unlocks this screen, with no check of which screen sent
         // it.
         if (obj.Group == EditingGroup)
            IsEditingAllowed = true;
      }

      public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedFrom(e, state);
      }
   }
}
