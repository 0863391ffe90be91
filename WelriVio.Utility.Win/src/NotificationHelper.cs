namespace WelriVio.Utility;

using System;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

/// <summary>
/// Provides UAP notification helper logic.
/// </summary>
public static class NotificationHelper
{
    /// <summary>
    /// Raise a UAP notification.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="activateAction">The tap action.</param>
    public static void ShowNotification(string message, Action activateAction)
    {
        // ToastText01 has exactly one "text" element, so index 0 is the only slot for the message.
        var doc = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText01);
        var text = doc.GetElementsByTagName("text")[0];
        text.AppendChild(doc.CreateTextNode(message));
        var notification = new ToastNotification(doc);
        if (activateAction != null)
        {
            // The handler runs on the toast's activation thread, not necessarily the UI thread.
            notification.Activated += (s, a) => activateAction();
        }
        var toaster = ToastNotificationManager.CreateToastNotifier();
        toaster.Show(notification);

    }

    /// <summary>
    /// Raise a UAP notification.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="imageSource">The image to show.</param>
    /// <param name="activateAction">The tap action.</param>
    public static void ShowNotification(string message, string imageSource, Action activateAction)
    {
        // ToastImageAndText01 supplies one "image" element whose "src" attribute must be set
        // before the toast is built, or no image shows.
        var doc = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText01);
        var text = doc.GetElementsByTagName("text")[0];
        text.AppendChild(doc.CreateTextNode(message));
        var imageElement = doc.GetElementsByTagName("image")[0];
        var srcAttribute = imageElement.Attributes.GetNamedItem("src");
        // imageSource is written as given; it must be a URI form the toast template accepts.
        srcAttribute.InnerText = imageSource;
        var notification = new ToastNotification(doc);
        if (activateAction != null)
        {
            notification.Activated += (s, a) => activateAction();
        }
        var toaster = ToastNotificationManager.CreateToastNotifier();
        toaster.Show(notification);
    }
}
