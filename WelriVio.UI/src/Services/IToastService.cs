/*
 * Shows a message as a toast of type Info, Success, Warning or Error.
 */
namespace WelriVio.UI.Services
{
    public interface IToastService
    {
        void Show(ToastType type, string message);
    }

    public enum ToastType
    {
        Info = 0,
        Success,
        Warning,
        Error,
    }
}
