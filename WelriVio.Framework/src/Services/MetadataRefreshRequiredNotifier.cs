/*
 * Prompts the user to update metadata when the sync service reports that a metadata refresh is
 * required, and requests the update only if the user picks the positive button.
 */
namespace WelriVio.Framework.Services
{
    using System;

    using WelriVio.Data.Sync;
    using WelriVio.Localization;
    using WelriVio.Services.Transactions;
    using WelriVio.UI.Services;
    using WelriVio.Utility;

    using Prism.Events;

    internal sealed class MetadataRefreshRequiredNotifier : InitializeStatusWatcher
    {
        private readonly IDialogService _dialogService;

        public MetadataRefreshRequiredNotifier(ILogger logger, ITransactionSyncService transactionSyncService, IDialogService dialogService)
            : base(logger, transactionSyncService, ThreadOption.UIThread)
        {
            _dialogService = dialogService;
        }

        /// <summary>
        /// Ignores the status while the service is still initializing, so the prompt never appears
        /// in the middle of initialization.
        /// </summary>
        protected override bool OnMatchEventFilter(InitializeStatus status)
        {
            return (status == InitializeStatus.MetadataRefreshRequired) && !Service.IsInitializing;
        }

        protected override async void OnEvent(InitializeStatus status)
        {
            try
            {
                await _dialogService.WaitForDialogsToClose(ServiceCancelToken);

                // The conditions are checked again after the wait, because the watcher may have
                // stopped or the status may have changed while other dialogs were open.
                if (IsRunning && !Service.IsInitializing && Service.InitializeStatus == InitializeStatus.MetadataRefreshRequired)
                {
                    CustomButtonsResult userChoice = await _dialogService.CustomButtons(Strings.UpdateMetadata, Strings.AppConfigurationChangedMessage, Strings.Update, Strings.Later);
                    if (userChoice == CustomButtonsResult.Positive)
                    {
                        Service.RequestMetadataUpdate();
                    }
                }
            }
            catch (Exception ex)
            {
                // Nothing awaits this async void method, so every exception, including one from a
                // cancelled wait, is logged here instead.
                LogException(ex);
            }
        }
    }
}
