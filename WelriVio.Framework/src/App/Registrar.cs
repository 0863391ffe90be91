/*
 * Registrar passes each of its two registration entry points to the matching On hook. It also
 * holds MetadataManager, a Unity lifetime manager that stores no instance and instead produces the
 * current database metadata whenever the container asks it for a value.
 */
using WelriVio.AppData.Database;
using Unity;
using Unity.Lifetime;

namespace WelriVio.Framework.App
{
    public partial class Registrar : IRegistrar
    {
        private const bool ForceOffline = false;

        public void ApplySessionRegistrations(IUnityContainer container)
        {
            OnApplySessionRegistrations(container);
        }

        public void ApplyInitializedRegistrations(IUnityContainer container)
        {
            OnApplyInitializedRegistrations(container);
        }

        private class MetadataManager : LifetimeManager
        {
            private readonly IResolver _resolver;

            public MetadataManager(IResolver resolver)
            {
                _resolver = resolver;
            }

            /// <summary>
            /// Each call tries to resolve an IDatabaseController and returns its GetMetadata
            /// result, or null when none can be resolved, so the value depends on whichever
            /// controller is registered at resolve time.
            /// </summary>
            public override object GetValue(ILifetimeContainer container = null)
            {
                if (_resolver.TryResolve<IDatabaseController>(out var databaseController))
                {
                    return databaseController.GetMetadata();
                }

                return null;
            }

            public override void SetValue(object newValue, ILifetimeContainer container = null)
            {
            }

            public override void RemoveValue(ILifetimeContainer container = null)
            {
            }

            protected override LifetimeManager OnCreateLifetimeManager()
            {
                return new MetadataManager(_resolver);
            } 
        }
    }
}
