/*
 * Backs the contact section of the execution-instance details with a ContactFormData built from
 * the injected services, and turns map requests into map launches. Two commands serve the main
 * address and a customer info address row. FormData's AddressActivated event is routed to the same
 * handlers, but only between OnNavigatedTo, which subscribes after the base navigation logic runs,
 * and OnNavigatedFrom, which unsubscribes. Loading, saving, visibility and edit locking come from
 * the generic base class.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Utility;
using WelriVio.Framework.Data;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
   public class ContactUserControlViewModel : EiDetailsViewModel<ContactFormData>, IExecutionInstanceContactUserControlViewModel, INavigationAware
   {

      #region Commands
      public ICommand LocateAddressOnMapCommand
      {
         get; private set;
      }
      public ICommand LocateCustomerInfoAddressOnMapCommand
      {
         get; private set;
      }
      #endregion
      //---------------------------------------------------------------------------
      //------------------------  Constructors  -----------------------------------
      //---------------------------------------------------------------------------
      #region Constructors

      public ContactUserControlViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator, IDataHandler dataHandler, IUiController uiController,
                                                IUpdateHandler updateHandler, IRoamingProfile roamingProfile, IAppPermissions permissions, IUser userInfo, IDialogService dialogService, IAppLookupService lookupController)
      : base(workTaskContext, eventAggregator, roamingProfile, "EIContact")
      {
         // Assigning through the base's FormData setter hooks the form's PropertyChanged and
         // copies its HasChanges flag onto this view model.
         FormData = new ContactFormData(dataHandler, uiController, updateHandler, permissions, userInfo, dialogService, lookupController);


         LocateAddressOnMapCommand = Command.FromMethod(OnLocateAddressOnMapCommand);
         // The generic overload passes the bound CustomerInfoAddressRow as the command parameter,
         // which selects the one-argument handler below.
         LocateCustomerInfoAddressOnMapCommand = Command.FromMethod<CustomerInfoAddressRow>(OnLocateAddressOnMapCommand);
      }

      #endregion

      //---------------------------------------------------------------------------
      //-----------------------  Callbacks  ---------------------------------------
      //---------------------------------------------------------------------------
      #region Callbacks
      private void FormData_AddressActivated(object sender, LocationEventArgs e)
      {
         // SourceType holds a type name, so the source is matched against nameof values. A task
         // address reuses the main address handler, a task row launches its own query, and any
         // other source is ignored.
         if (e.SourceType == nameof(JtTaskAddressRow))
         {
            OnLocateAddressOnMapCommand();
         }
         else if (e.SourceType == nameof(JtTaskRow))
         {
            FormData.JtTask.LauchMapWithQuery(14);
         }
      }

      private void OnLocateAddressOnMapCommand()
      {
         // With no address loaded, the request does nothing instead of launching a map.
         if (FormData.Address != null)
            FormData.Address.LaunchMapWithQuery(14);
      }

      private void OnLocateAddressOnMapCommand(CustomerInfoAddressRow customerInfoAddress)
      {
         // A null parameter, such as from a command invoked with no bound row, is ignored by the
         // null-conditional call.
         customerInfoAddress?.LaunchMapWithQuery(12);
      }

      

      #endregion
      public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedTo(e, state);
         FormData.AddressActivated += FormData_AddressActivated;
      }

      public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedFrom(e, state);
         // Without this, each later OnNavigatedTo would add another subscription, and one
         // activation would launch the map once per subscription.
         FormData.AddressActivated -= FormData_AddressActivated;
      }

      public async Task<bool> ValidateForm()
      {
         // Returns the form's own validation result unchanged and takes no other action on
         // failure.
         return await FormData.ValidateAsync();
      }
   }
}
