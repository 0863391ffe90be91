using WelriVio.Services;

namespace Unity
{
    /// <summary>
    /// These services are defined to be replaceable by the platform specific assembly.
    /// In order for replacement to work we need to make them singletons; either lazy or explicit.
    /// </summary>
    public static partial class UnityContainerExtensions
    {
        /// <summary>
        /// Registers T as both the service key and the implementation, so a later registration for
        /// T replaces this one.
        /// </summary>
        public static void RegisterService<T>(this IUnityContainer container) where T : IService
        {
            container.RegisterService<T, T>();
        }

        public static void RegisterService<TFrom, TTo>(this IUnityContainer container) where TTo : TFrom, IService
        {
            container.RegisterType<TFrom, TTo>(new Lifetime.ContainerControlledLifetimeManager());
        }
    }
}
