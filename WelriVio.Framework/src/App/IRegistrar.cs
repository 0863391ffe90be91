/*
 * Applies registrations to a Unity container in two separate stages, session and initialized.
 */
using Unity;

namespace WelriVio.Framework.App
{
    public interface IRegistrar
    {
        void ApplySessionRegistrations(IUnityContainer container);
        void ApplyInitializedRegistrations(IUnityContainer container);
    }
}
