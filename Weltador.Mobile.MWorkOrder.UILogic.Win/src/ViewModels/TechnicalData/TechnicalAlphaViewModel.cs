/*
 * Drives the edit panel for alpha technical data. A selection event whose SelectionType is
 * ObjectTechnicalAlphaSummary shows the panel and loads its form; any other selection collapses
 * the panel and clears the form. Approval events turn editing off for approved data. The owned
 * form data does the loading, saving and cancelling, and its HasChanges value is copied onto the
 * view model. The constructor subscribes to both events and to the form's PropertyChanged, and
 * OnNavigatedFrom removes all three.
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
   public class TechnicalAlphaViewModel : EditingViewModel, ITechnicalDataAlpha
   {
      private readonly TechnicalAlphaFormData _formData;

      public TechnicalAlphaFormData FormData
      {
         get { return _formData; }
      }

      /// <summary>
      /// Starts Collapsed, so the panel stays hidden until a matching selection arrives. Cancel and
      /// SaveChanges read this value to decide whether to act.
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
      /// True by default. Each selection or approval event sets it to the inverse of Approved, so
      /// approved data is shown read-only.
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

      public TechnicalAlphaViewModel(IEventAggregator eventAggregator, IDataHandler dataHandler, IUpdateHandler updateHandler, IUiController uiController)
         :base(eventAggregator)
      {
         EditingGroup = "WorkTask";
         // Built with the same aggregator and services the view model receives, and kept for the
         // view model's whole lifetime.
         _formData = new TechnicalAlphaFormData(eventAggregator, dataHandler, updateHandler, uiController);
         EventAggregator.GetEvent<TechnicalDataSelectionChangedEvent>().Subscribe(OnTechnicalDataSelectionChangedEvent);
         EventAggregator.GetEvent<TechnicalDataApprovalChangedEvent>().Subscribe(OnTechnicalDataApprovalChangedEvent);
         FormData.PropertyChanged += FormData_PropertyChanged;
      }

      public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedFrom(e, state);
         // Nothing in this class subscribes again, so after navigating away the view model stops
         // reacting to selection and approval events.
         EventAggregator.GetEvent<TechnicalDataSelectionChangedEvent>().Unsubscribe(OnTechnicalDataSelectionChangedEvent);
         EventAggregator.GetEvent<TechnicalDataApprovalChangedEvent>().Unsubscribe(OnTechnicalDataApprovalChangedEvent);
         FormData.PropertyChanged -= FormData_PropertyChanged;
      }

      private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Only HasChanges is forwarded; other form property changes leave the view model's state
         // alone.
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
         // An exact type comparison, so a SelectionType that derives from the summary type takes
         // the else branch.
         if (obj.SelectionType == typeof(ObjectTechnicalAlphaSummary))
         {
            // Visibility, description and the editing flag are set before the load is awaited.
            // Because the handler is async void, the publisher does not wait for the load to
            // finish.
            IsVisible = Visibility.Visible;
            FormData.Description = obj.Description;
            IsUIEditingAllowed = !obj.Approved;
            await FormData.LoadDataAsync(obj.TechnicalSpecNumber, obj.Attribute, false);
         }
         else
         {
            IsVisible = Visibility.Collapsed;
            await FormData.Clear();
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

      /// <summary>
      /// Does nothing while the panel is collapsed, so a cancel issued while another data type is
      /// selected leaves this form untouched.
      /// </summary>
      public async Task Cancel()
      {
         if (IsVisible == Visibility.Visible)
         {
            await CancelChangesAsync();
         }
      }

      public async Task SaveChanges()
      {
         if (IsVisible == Visibility.Visible)
         {
            await SaveChangesAsync();
         }
      }
   }
}
