using System;
using Weltador.Mobile.MWorkOrder.Core.Services;
using WelriVio.Utility;
using Windows.ApplicationModel.Core;
using Windows.UI.Core;

namespace Weltador.Mobile.MWorkOrder.Win.Services
{
    /// <summary>
    /// Shows the app's messages as Windows toast notifications.
    /// </summary>
    public class ToastService : IToastService
    {
        public void Show(string message)
        {
            NotificationHelper.ShowNotification(message, null);
        }

        /// <summary>
        /// The toast is tapped on the toast's own thread, so the tap action (a navigation) is sent to
        /// the main view's dispatcher, as MWOApplication does for its new-work toast.
        /// </summary>
        public void Show(string message, Action onClick)
        {
            NotificationHelper.ShowNotification(message, onClick == null ? null : (Action)(() =>
                _ = CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => onClick())));
        }
    }
}
