/*
 * Contract for popups that receive an Android Context through Initialize.
 */
using Android.Content;

namespace Weltador.Mobile.MWorkOrder.Screens.Dialogs
{
    public interface IAndroidPopup
    {
        void Initialize(Context context);
    }
}
