/*
 * Drives the object detail panel by building an ObjectDetailFormData that loads and holds one
 * object and by reacting to its notifications. When navigation carries an ObjectNavParam, the
 * object is loaded by its contract and code. Changes to the form's HasChanges are mirrored onto
 * this view model, and an address activation opens the map for the object.
 */
using System.Text;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using WelriVio.Framework.UI.Observables;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Utility;
using WelriVio.Framework.UI;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using Prism.Events;
using System.Collections.Generic;
using Windows.System;
using System;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    public class ObjectDetailViewModel : EditingViewModel, IObjectDetailViewModel, INavigationAware
    {
        public ObjectDetailFormData FormData
        {
            get { return _formData; }
        }
        private readonly ObjectDetailFormData _formData;

        public ObjectDetailViewModel(IEventAggregator eventAggregator, IDataHandler dataHandler, IUiController uiController, IAppNavigationService appNavigationService, IAppPermissions permissions, IDialogService dialogService)
            : base(eventAggregator)
        {
            // The form data gets every injected service except the event aggregator, which goes to
            // the base class. Its handlers are attached right after it is built, before any object
            // is loaded.
            _formData = new ObjectDetailFormData(dataHandler, uiController, appNavigationService, permissions, dialogService);
            _formData.AddressActivated += FormData_AddressActivated;
            _formData.PropertyChanged += FormData_PropertyChanged;
        }


        private void FormData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only HasChanges is passed on; other form properties leave this view model's state
            // untouched.
            if(e.PropertyName == "HasChanges")
            {
                HasChanges = FormData.HasChanges;
            }
        }

        /// <summary>
        /// Being async void, the call returns to the navigation code once loading starts, and the
        /// load finishes later. A parameter that does not parse leaves the form as it was.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            var viewParam = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);
            if (viewParam != null)
            {
                await FormData.LoadObjectAsync(viewParam.MchContract, viewParam.MchCode);
            }
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }

        private async void FormData_EmailActivated(object sender, EventArgs e)
        {
            if (FormData.EObject.EquipmentObjectAddress?.Email != null)
            {
                StringBuilder mailURL = new StringBuilder();
                mailURL.Append("mailto:");
                mailURL.Append(FormData.EObject.EquipmentObjectAddress.Email);
                mailURL.Append("?subject=Subject Here");

                await Windows.System.Launcher.LaunchUriAsync(new Uri(mailURL.ToString()));
            }
        }

        private void FormData_AddressActivated(object sender, EventArgs e)
        {
            // Coordinates take priority. The equipment object is sent to the map only when it has
            // both latitude and longitude, with the form's Address as the query, and the method
            // then returns. Otherwise the address record is used, and if that is null too, no map
            // opens.
            if(FormData.EObject.EquipmentObject != null)
            {
                if(FormData.EObject.EquipmentObject.Latitude != null)
                {
                    if(FormData.EObject.EquipmentObject.Longitude != null)
                    {
                        MapHelperExtentions.LauchMapWithQuery(FormData.EObject.EquipmentObject, 14, FormData?.Address);
                        return;
                    }
                }
            }
            if(FormData.EObject.EquipmentObjectAddress != null)
            {
                MapHelperExtentions.LauchMapWithQuery(FormData.EObject.EquipmentObjectAddress, 14);
            }
        }
    }
}
