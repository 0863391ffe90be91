/*
 * Registers a logger manager in a Unity container, and also its logger, performance logger and
 * insights instances when it implements ILoggerManager2. Each instance is added only if its
 * interface is not yet registered, so existing registrations are kept.
 */
namespace WelriVio.Utility
{
	using Unity;

	public static class UnityContainerExtensions
	{
		public static void RegisterLoggerManager(this IUnityContainer container, ILoggerManager loggerManager)
		{
			if (!container.IsRegistered<ILoggerManager>())
				container.RegisterInstance(loggerManager);

			var loggerManager2 = loggerManager as ILoggerManager2;
			if (loggerManager2 != null) 
			{
				if (!container.IsRegistered<ILoggerManager2>())
					container.RegisterInstance(loggerManager2);
				if (!container.IsRegistered<ILogger>())
					container.RegisterInstance(loggerManager2.Logger);
				if (!container.IsRegistered<IPerfLogger>())
					container.RegisterInstance(loggerManager2.PerfLogger);
				if (!container.IsRegistered<IInsightsLogger>())
					container.RegisterInstance(loggerManager2.Insights);
			}
		}
	}
}
