namespace WelriVio.Framework.Services
{
    using System.Threading.Tasks;
    using WelriVio.AppData;
    using WelriVio.Framework.Data;
    using WelriVio.Framework.Execution.Commands;
    using WelriVio.Metadata;
    using WelriVio.Services;
    using WelriVio.Utility;

    /// <summary>
    /// Push notifications of a platform: while enabled, the device's push handle is registered with
    /// the server for the current account (without a handle, or when disabled, the registration is
    /// dropped). A push that carries a command leaves it in PushNotificationData until
    /// DoPushCommandAsync runs it in the session.
    /// </summary>
    public abstract class PushNotificationServiceBase : Service, IPushNotificationService
    {
        private readonly ITouchApp _app;
        private bool _isEnabled = true;

        protected PushNotificationServiceBase(ITouchApp app, ILogger logger) : base(logger)
        {
            _app = app;
        }

        public static PushNotificationData PushNotificationData { get; } = new PushNotificationData();

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                Update();
            }
        }

        public abstract string GetPushHandle();

        /// <summary>
        /// Registers the current handle with the server (PUT PushRegistry); nothing is sent while
        /// the account's registration already holds it.
        /// </summary>
        public Task Update()
        {
            (_app as TouchApp)?.RegisterForPushNotifications(IsEnabled ? GetPushHandle() : null);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the pending command ("Projection.Command" with its variables) on an empty record of
        /// its projection. Without a session that can run metadata commands it stays pending.
        /// </summary>
        public static async Task DoPushCommandAsync()
        {
            var data = PushNotificationData;
            if (!data.ToBeExecuted
                || !Resolver.TryResolve(out IMetadata metadata)
                || !Resolver.TryResolve(out ICommandExecutor commandExecutor)
                || !Resolver.TryResolve(out IDataHandler dataHandler)
                || !Resolver.TryResolve(out ILogger logger))
                return;

            data.ToBeExecuted = false;
            var command = metadata.FindCommand(data.ProjectionName, data.CommandName);
            if (command == null)
            {
                logger.Warning("Push command " + data.ProjectionName + "." + data.CommandName + " is not in the metadata");
                return;
            }

            var pageData = new PageData(logger, metadata, dataHandler);
            await command.TryRunAsync(data.ProjectionName, pageData.DefaultViewData, commandExecutor, data.PushNotificationCmdVars);
        }
    }
}
