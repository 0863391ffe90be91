/*
 * Watches the touch-app comms for changes in their broken state and reacts on the synchronization
 * context captured at construction. A deactivated account or device gets an alert followed by a
 * logout. An invalid schema gets a choice between reinitializing and logging out. The handler is
 * subscribed in OnStart and removed in OnStop. Each reaction waits for open dialogs to close and
 * rechecks IsRunning, so nothing is shown once the service has stopped.
 */
using WelriVio.Comm.TouchApps;
using WelriVio.Data.Sync;
using WelriVio.Framework.App;
using WelriVio.Localization;
using WelriVio.Services;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Services.Transactions;
using WelriVio.UI.Services;
using WelriVio.Utility;
using System;
using System.Threading;
using BrokenReason = WelriVio.Services.Comm.TouchApps.BrokenReason;

namespace WelriVio.Framework.Services
{
    /// <summary>
    /// Service to handle broken comms and display a message to the user in such a situation
    /// </summary>
    sealed class CommsBrokenWatcher : Service
    {
        private readonly IWeltadorConnection _connection;
        private readonly ITouchApp _touchApp;
        private readonly SynchronizationContext _uiContext;
        private readonly IDialogService _dialogService;
        private readonly ITransactionSyncDataHandler _syncDataHandler;
        private readonly ITransactionSyncService _transactionSyncService;

        public CommsBrokenWatcher(
            ILogger logger, 
            ITouchApp touchApp, 
            IWeltadorConnection connection,
            IDialogService dialogService,
            ITransactionSyncDataHandler syncDataHandler,
            ITransactionSyncService transactionSyncService) : base(logger)
        {
            _connection = connection;
            _touchApp = touchApp;
            // Captured at construction so later handlers can post to it; events raised on other
            // threads are marshalled to whatever context was current here.
            _uiContext = SynchronizationContext.Current;
            _dialogService = dialogService;
            _syncDataHandler = syncDataHandler;
            _transactionSyncService = transactionSyncService;
        }

        protected override void OnStart()
        {
            _connection.TouchAppsComms.IsBrokenChanged += TouchAppsComms_IsBrokenChanged;
            base.OnStart();
        }

        protected override void OnStop()
        {
            _connection.TouchAppsComms.IsBrokenChanged -= TouchAppsComms_IsBrokenChanged;
            base.OnStop();
        }

        private void TouchAppsComms_IsBrokenChanged(object sender, EventArgs e)
        {
            var comms = _connection.TouchAppsComms;
            // The cause is read once and handed to the posted callback, so the reaction uses the
            // cause seen when the event fired, even if the comms state changes before the post
            // runs.
            var cause = comms.BrokenCause;
            // Transitions back to a working state, and a broken state without a cause, are
            // ignored.
            if (comms.IsBroken && cause != null)
            {
                _uiContext.Post(_ => OnCommsBroken(cause), null);
            }
        }

        private async void OnCommsBroken(BrokenCause cause)
        {
            try
            {
                // A null account makes the comparison false rather than true, so only an account
                // that exists and is not activated takes this path. Otherwise the
                // DeviceDeactivated reason is needed.
                if (_touchApp.CurrentAccount?.IsActivated == false || cause.Reason == BrokenReason.DeviceDeactivated)
                {
                    // Waiting keeps the alert from stacking on another dialog; if the wait throws,
                    // the catch below logs it.
                    await _dialogService.WaitForDialogsToClose(ServiceCancelToken);
                    if (IsRunning)
                    {
                        // For an account that is not activated, the exception's message is shown.
                        // A DeviceDeactivated reason replaces it with the reactivation prompt.
                        string message = cause.Exception.Message;
                        if (cause.Reason == BrokenReason.DeviceDeactivated)
                            message = Strings.PleaseReactivate;

                        await _dialogService.Alert(Strings.DeviceDeactivated, message);
                        await _touchApp.LogoutAsync();
                    }
                }
                else if (cause.Reason == BrokenReason.SchemaInvalid)
                {
                    await _dialogService.WaitForDialogsToClose(ServiceCancelToken);
                    // Skips the prompt while an initialization is already under way, so it is not
                    // offered twice.
                    if (IsRunning && !_transactionSyncService.IsInitializing)
                    {
                        var result = await _dialogService.ShowAsync(Strings.DeviceMustBeReinitialized, null, Strings.Logout,
                                                                    Strings.Reinitialize);
                        // Button2 is Reinitialize, the last button passed to ShowAsync; any other
                        // result, including Logout, falls through to the logout path.
                        if (result == (Int32) DialogResult.Button2)
                        {
                            // The connection is repaired before initialization is requested; the
                            // null-conditionals make this a no-op if either object is missing.
                            _connection?.TouchAppsComms?.FixConnection();
                            _transactionSyncService.RequestInitialization(false);
                        }
                        else
                        {
                            // On the logout path, sync is stopped and the status recorded as
                            // InitFailed before the logout runs.
                            await _transactionSyncService.StopAsync();
                            _syncDataHandler.UpdateInitializeStatus(InitializeStatus.InitFailed);
                            await _touchApp.LogoutAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An async void method has no caller to observe failures, so any exception from
                // dialogs, sync or logout ends here and is only logged.
                LogException(ex);
            }
        }
    }
}
