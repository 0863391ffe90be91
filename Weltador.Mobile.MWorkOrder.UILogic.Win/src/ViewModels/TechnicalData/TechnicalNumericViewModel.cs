/*
 * Drives the edit panel for numeric technical data. The panel is shown and its form loaded only
 * when a selection event names ObjectTechnicalNumericSummary; other selections hide the panel and
 * clear the form. Approval events switch editing off for approved data. Loading, saving and
 * cancelling are delegated to the owned form data, whose HasChanges is mirrored onto the view
 * model. Subscriptions made in the constructor are removed when the view is navigated away from.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Observables;
using Prism.Events;
using System.ComponentModel;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TechnicalData
{
   public class TechnicalNumericViewModel : EditingViewModel, ITechnicalDataNumeric
   {
      private readonly TechnicalNumericFormData _formData;

      public TechnicalNumericFormData FormData
      {
         get { return _formData; }
      }

      /// <summary>
      /// Collapsed until a numeric selection arrives. While it is collapsed, the public Cancel and
      /// SaveChanges calls do nothing.
      /// </summary>
      public Visibility IsVisible
      {
         get { return _isVisible; }
         private set
         {
            if (_isVisible != value)
            {
               SetProperty(ref _isVisible, value);
            }
         }
      }

      /// <summary>
      /// Bound to the inverse of the latest Approved flag. For example, an approval event with
      /// Approved true sets it to false and locks the form.
      /// </summary>
      public bool IsUIEditingAllowed
      {
         get { return _isUIEditingAllowed; }
         set
         {
            if (_isUIEditingAllowed != value)
            {
               SetProperty(ref _isUIEditingAllowed, value);
            }
         }
      }

      private Visibility _isVisible = Visibility.Collapsed;
      private bool _isUIEditingAllowed = true;

      public TechnicalNumericViewModel(IEventAggregator eventAggregator, IDataHandler dataHandler, IUpdateHandler updateHandler, IUiController uiController)
         : base(eventAggregator)
      {
         EditingGroup = "WorkTask";
         // The form data shares this view model's aggregator and services, and it exists for as
         // long as the view model does.
         _formData = new TechnicalNumericFormData(eventAggregator, dataHandler, updateHandler, uiController);
         EventAggregator.GetEvent<TechnicalDataSelectionChangedEvent>().Subscribe(OnTechnicalDataSelectionChangedEvent);
         EventAggregator.GetEvent<TechnicalDataApprovalChangedEvent>().Subscribe(OnTechnicalDataApprovalChangedEvent);
         FormData.PropertyChanged += FormData_PropertyChanged;
      }

      public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedFrom(e, state);
         // No matching subscribe appears outside the constructor, so a navigated-away instance
         // ignores later technical data events.
         EventAggregator.GetEvent<TechnicalDataSelectionChangedEvent>().Unsubscribe(OnTechnicalDataSelectionChangedEvent);
         EventAggregator.GetEvent<TechnicalDataApprovalChangedEvent>().Unsubscribe(OnTechnicalDataApprovalChangedEvent);
         FormData.PropertyChanged -= FormData_PropertyChanged;
      }

      private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Copies the form's change flag so that the base editing logic sees unsaved numeric
         // edits.
         if (e.PropertyName == nameof(FormData.HasChanges))
         {
            HasChanges = FormData.HasChanges;
         }
      }

      private void OnTechnicalDataApprovalChangedEvent(TechnicalDataApprovalChangedEventArgs obj)
      {
         IsUIEditingAllowed = !obj.Approved;
      }

      private async void OnTechnicalDataSelectionChangedEvent(TechnicalDataSelectionChangedEventArgs obj)
      {
         // Matches only this exact summary type. A selection of any other type, including the
         // alpha summary, hides this panel.
         if (obj.SelectionType == typeof(ObjectTechnicalNumericSummary))
         {
            // The description and editing flag are set before the load starts, and the load runs
            // with the spec number, attribute and false taken from the event.
            IsVisible = Visibility.Visible;
            FormData.Description = obj.Description;
            IsUIEditingAllowed = !obj.Approved;
            await FormData.LoadDataAsync(obj.TechnicalSpecNumber, obj.Attribute, false);
         }
         else
         {
            IsVisible = Visibility.Collapsed;
            FormData.Clear();
         }
      }

      protected override Task OnSaveChangesAsync()
      {
         return FormData.SaveChangesAsync();
      }

      protected override async Task OnCancelChangesAsync()
      {
         await FormData.CancelChangesAsync();
      }

      public async Task Cancel()
      {
         if (IsVisible == Visibility.Visible)
         {
            await CancelChangesAsync();
         }
      }

      /// <summary>
      /// Saving is skipped while the panel is hidden, so only the currently shown data type is
      /// saved.
      /// </summary>
      public async Task SaveChanges()
      {
         if (IsVisible == Visibility.Visible)
         {
            await SaveChangesAsync();
         }
      }
   }
}
