/*
 * Shows messages as a long-duration Snackbar on the current activity's main frame layout, with
 * enlarged text and an optional action. The activity service arrives through a Unity injection
 * method, so Initialize must have run before Show is called.
 */
using System;
using Android.App;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Unity;
using WelriVio.UI.Services;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;

namespace Weltador.Mobile.MWorkOrder.Services
{
    public class ToastService : IToastService
    {
        private IActivityService _activityService;

        [InjectionMethod]        
        public void Initialize(IActivityService activityService)
        {
            _activityService = activityService; 
        }        

        /// <summary>
        /// Same as the two-argument form, without an action button.
        /// </summary>
        public void Show(string message)
        {
            Show(message, null);
        }

        public void Show(string message, Action onClick)
        {
            // Needs a current activity whose layout contains frameLayoutMain, since the Snackbar
            // attaches to that view.
            var toast = Snackbar.Make(_activityService.CurrentActivity.FindViewById(Resource.Id.frameLayoutMain), message, Snackbar.LengthLong);
            // Message text is enlarged to 20 sp.
            toast.View.FindViewById<TextView>(Resource.Id.snackbar_text).SetTextSize(ComplexUnitType.Sp, 20);  
            // The action button, labelled with the localized Show text, is added only when a
            // callback is given.
            if (onClick != null)
                toast.SetAction(Resources.Show, (view) => onClick());
            toast.Show();
        }        
    }
}
