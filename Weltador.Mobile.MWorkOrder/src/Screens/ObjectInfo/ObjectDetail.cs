/*
 * Shows the details of one object in a form tab and opens a map for its address. Injection in
 * OnCreate runs Initialize, which creates the form data and sets the activity title to the object
 * code. Initialize then loads the object and only afterwards subscribes ShowMap to the form's
 * AddressActivated event. ShowMap builds one address string from the loaded address parts and
 * hands it, with the object's coordinates, to the map launcher.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;
using Android.OS;
using Android.Views;
using Android.Support.V4.Content;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    class ObjectDetail : FormTab<ObjectDetailFormData>
    {
        public MenuItem BookmarkMenuItem { get; private set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FormTabLayout, container, false);
        }

        [InjectionMethod]
        public async void Initialize(IDataHandler data, IUiController uiController, IAppNavigationService appNavigationService, IAppPermissions permissions, IDialogService dialogService)
        {
            // FormData is created before the load so the form data object exists while the data is
            // fetched.
            FormData = new ObjectDetailFormData(data, uiController, appNavigationService, permissions, dialogService);
            var navParam = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Arguments);
            Activity.Title = navParam.MchCode;

            // The bookmark item is titled with the object code that was just set as the activity
            // title.
            BookmarkMenuItem = new ActionMenuItem(Activity.Title) { Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_bookmark_white_24dp), ShowAsAction = ShowAsAction.Always };
            await FormData.LoadObjectAsync(navParam.MchContract, navParam.MchCode);
            // The handler is attached only after the await, so an AddressActivated raised before
            // the load finishes does not open a map.
            FormData.AddressActivated += ShowMap;
        }

        private void ShowMap(object sender, System.EventArgs e)
        {
            // Every step of the chain is null-conditional, so a missing form, missing object or
            // missing address all end in the early return.
            var address = FormData?.EObject?.EquipmentObjectAddress;
            if (address == null)
            {
                return;
            }
            // Each missing address part is passed as an empty string, so the helper always gets
            // seven non-null values.
            var fullAddressText = WelriVio.Utility.Utils.GetFullAddressText(
                    (null == address.Address1 ) ? string.Empty : address.Address1,
                    (null == address.Address2) ? string.Empty : address.Address2,
                    (null == address.City) ? string.Empty : address.City,
                    (null == address.County) ? string.Empty : address.County,
                    (null == address.State) ? string.Empty : address.State,
                    (null == address.ZipCode) ? string.Empty : address.ZipCode,
                    (null == address.CountryCode) ? string.Empty : address.CountryCode
            );
            // EObject is non-null here because the address was read from it; the coordinates come
            // from the equipment object, not from the address.
            var equipmentObject = FormData.EObject.EquipmentObject;
            AppLauncher.OpenMap(Activity, fullAddressText, equipmentObject.Latitude, equipmentObject.Longitude);
        }
    }
}
