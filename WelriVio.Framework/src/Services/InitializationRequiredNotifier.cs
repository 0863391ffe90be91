/*
 * Reacts on the UI thread to the sync service reporting ReinitializationRequired by waiting for
 * open dialogs and then offering to initialize now or later. Both the filter and the handler check
 * the status and that no initialization is running. The second check catches changes made while
 * other dialogs were open. Only the Initialize choice requests an initialization; any other result
 * does nothing here.
 */
using WelriVio.Data.Sync;
using WelriVio.Localization;
using WelriVio.Services.Transactions;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;
using System;

namespace WelriVio.Framework.Services
{
    /// <summary>
    /// Service to handle cases where the UMA service detects that a re-initialization is required
    /// </summary>
    sealed class InitializationRequiredNotifier : InitializeStatusWatcher
    {
        private readonly IDialogService _dialogService;

        public InitializationRequiredNotifier(
            ILogger logger,
            ITransactionSyncService transactionSyncService,
            IDialogService dialogService) : base(logger, transactionSyncService, ThreadOption.UIThread)
        {
            _dialogService = dialogService;
        }

        protected override Boolean OnMatchEventFilter(InitializeStatus status)
        {
            // Events for other statuses, or events that arrive while an initialization is running,
            // never reach OnEvent.
            return status == (InitializeStatus.ReinitializationRequired) && !Service.IsInitializing;
        }

        protected override async void OnEvent(InitializeStatus status)
        {
            try
            {
                await _dialogService.WaitForDialogsToClose(ServiceCancelToken);
                // Rechecked after the wait because the status may have changed, or an
                // initialization may have started, while dialogs were open.
                if (IsRunning && !Service.IsInitializing && Service.InitializeStatus == InitializeStatus.ReinitializationRequired)
                {
                    var result = await _dialogService.CustomButtons(Strings.Reinitialize, Strings.SchemaChangedMessage,
                        Strings.Initialize, Strings.Later, false);
                    switch (result)
                    {
                        case CustomButtonsResult.Positive:
                            Service.RequestInitialization(true);
                            break;
                        // else wait until user attempts to use app
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in this async void handler are logged, not rethrown.
                LogException(ex);
            }
        }
    }
}
