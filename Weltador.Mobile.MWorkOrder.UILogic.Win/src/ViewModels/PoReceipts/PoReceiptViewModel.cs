/*
 * Backs the purchase order receipt editing page by wrapping a PoReceiptFormData, which is built
 * from the injected services, and passing loading, receiving, receive-and-issue and cancelling on
 * to it. HasChanges is copied from the form data through its PropertyChanged event. Whenever
 * IsSaving or HasChanges changes, both commands are re-queried, so they are enabled only while
 * edits exist and no save is running. Arriving on the page loads one receipt line, or an empty
 * form if none is given.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Forms.PoReceipts;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;
using System.Collections.Generic;
using WelriVio.UI.Services;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.PoReceipts
{
   public class PoReceiptViewModel : EditingViewModel, IPoReceiptViewModel, INavigationAware
   {
      #region Properties

      private readonly PoReceiptFormData _formData;

      public PoReceiptFormData FormData => _formData;

      public ICommand ReceiveCommand { get; private set; }

      public ICommand ReceiveAndIssueCommand { get; private set; }

      #endregion

      #region Constructors

      public PoReceiptViewModel(IDataHandler data, IPoReceiptUpdateHandler updateHandler, IEventAggregator eventAggregator,
                                IAppLookupService lookupController, IUiController uiController, IAppPermissions permissions, IDialogService dialogService)
         : base(eventAggregator)
      {
         _formData = new PoReceiptFormData(data, updateHandler, uiController, lookupController, permissions, eventAggregator, dialogService);
         // Both commands share one guard, which is read again only when RaiseCanExecuteChanged is
         // called from OnIsSavingChanged or OnHasChangesChanged.
         ReceiveCommand = Command.FromAsyncMethod(ReceiveAsync, () => !IsSaving && HasChanges);
         ReceiveAndIssueCommand = Command.FromAsyncMethod(ReceiveAndIssueAsync, () => !IsSaving && HasChanges);

         EditingGroup = "WorkTask";

         FormData.PropertyChanged += FormData_PropertyChanged;
      }

      private void FormData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         // Only the HasChanges notification is mirrored; every other form-data property change is
         // ignored here.
         if (e.PropertyName == "HasChanges")
         {
            HasChanges = FormData.HasChanges;
         }
      }

      #endregion

      #region INavigationAware Implementation

      /// <summary>
      /// Being async void, the caller cannot await this, so navigation completes before
      /// LoadPoReceiptAsync has filled the form.
      /// </summary>
      public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedTo(e, state);

         // A line picked in the work order's receipts list comes in the state, ahead of the page's
         // own arguments.
         PoReceiptNavParam param = NavigationParameter<PoReceiptNavParam>.FromNavigationParameter(state != null && state.TryGetValue(nameof(PoReceiptNavParam), out var line) ? line : e.Parameter);

         // When neither the state entry nor the page argument yields a parameter, the form is
         // reset instead of looked up.
         if (param == null)
         {
            FormData.LoadEmpty();
            return;
         }

         // A line is identified by order number, line number and release number together.
         await FormData.LoadPoReceiptAsync(param.OrderNo, param.LineNo, param.ReleaseNo);
      }

      public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedFrom(e, state);

         if (e.Uri?.ToString() != "app://external")
         {
            FormData.LoadEmpty();
         }
      }

      #endregion

      #region Command Methods

      public async Task<bool> ReceiveAsync()
      {
         return await FormData.ReceiveAsync();
      }

      public async Task<bool> ReceiveAndIssueAsync()
      {
         return await FormData.ReceiveAndIssueAsync();
      }

      protected override void OnIsSavingChanged()
      {
         base.OnIsSavingChanged();

         ((Command) ReceiveCommand).RaiseCanExecuteChanged();
         ((Command) ReceiveAndIssueCommand).RaiseCanExecuteChanged();
      }

      protected override void OnHasChangesChanged()
      {
         base.OnHasChangesChanged();

         ((Command) ReceiveCommand).RaiseCanExecuteChanged();
         ((Command) ReceiveAndIssueCommand).RaiseCanExecuteChanged();
      }

      /// <summary>
      /// Discarding edits is done by the form data, which then raises its own HasChanges
      /// notification back into this view model.
      /// </summary>
      protected override async Task OnCancelChangesAsync()
      {
         await FormData.CancelChangesAsync();
      }

      #endregion
   }
}
