using System;
using Weltador.Mobile.MWorkOrder.Core.Services;
using WelriVio.Utility;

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

        public void Show(string message, Action onClick)
        {
            NotificationHelper.ShowNotification(message, onClick);
        }
    }
}
