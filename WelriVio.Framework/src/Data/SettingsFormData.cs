/*
 * Builds the settings form (a read-only account line, a sync interval picker and a logging level
 * picker) and fills it from the app's current account, the sync service and the logger manager. On
 * save, the chosen interval and level are written back to those services. Cancelling loads the
 * values again, which discards edits. Either service may be absent; its field then becomes
 * read-only and saving leaves that setting alone.
 */
using System;
using WelriVio.Services.Sync;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Unity;
using UiResources = WelriVio.UI.Properties.Resources;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// The settings screen: the account in use, how often the session syncs and how much the app
    /// logs. Saving applies the chosen interval to the session's sync service and the level to the
    /// logger manager.
    /// </summary>
    public class SettingsFormData : FormData
    {
        private readonly ITouchApp _app;
        private readonly SyncService _syncService;
        private readonly ILoggerManager _loggerManager;
        private TextField _accountField;
        private ComboField _syncIntervalField;
        private ComboField _loggingLevelField;

        /// <summary>
        /// Both services are optional dependencies and may be null. Load writes to fields that are
        /// assigned only in OnSetupForm, so the form has to be set up before Load runs.
        /// </summary>
        public SettingsFormData(ITouchApp app, [OptionalDependency] SyncService syncService, [OptionalDependency] ILoggerManager loggerManager)
        {
            _app = app;
            _syncService = syncService;
            _loggerManager = loggerManager;
            SetupForm();
            Load();
        }

        protected override Form OnSetupForm()
        {
            var form = new Form();
            _accountField = new TextField { Name = UiResources.Account, IsReadOnly = true };
            // Each choice pairs a display text with the TimeSpan that saving hands to the sync
            // service, from five seconds up to one hour.
            _syncIntervalField = new ComboField
            {
                Name = UiResources.SyncInterval,
                IsRequired = true,
                ItemsSource = new[]
                {
                    new SelectableItem<object>(UiResources.FiveSeconds, TimeSpan.FromSeconds(5)),
                    new SelectableItem<object>(UiResources.FifteenSeconds, TimeSpan.FromSeconds(15)),
                    new SelectableItem<object>(UiResources.ThirtySeconds, TimeSpan.FromSeconds(30)),
                    new SelectableItem<object>(UiResources.OneMinute, TimeSpan.FromMinutes(1)),
                    new SelectableItem<object>(UiResources.TwoMinutes, TimeSpan.FromMinutes(2)),
                    new SelectableItem<object>(UiResources.FiveMinutes, TimeSpan.FromMinutes(5)),
                    new SelectableItem<object>(UiResources.TenMinutes, TimeSpan.FromMinutes(10)),
                    new SelectableItem<object>(UiResources.ThirtyMinutes, TimeSpan.FromMinutes(30)),
                    new SelectableItem<object>(UiResources.OneHour, TimeSpan.FromHours(1)),
                },
            };
            // The Standard choice maps to MessageType.Information; there is no separate standard
            // level.
            _loggingLevelField = new ComboField
            {
                Name = UiResources.LoggingLevel,
                IsRequired = true,
                ItemsSource = new[]
                {
                    new SelectableItem<object>(UiResources.Debug, MessageType.Debug),
                    new SelectableItem<object>(UiResources.Standard, MessageType.Information),
                    new SelectableItem<object>(UiResources.Error, MessageType.Error),
                },
            };
            // A field whose service is missing stays on the form but cannot be edited, which
            // matches the null checks in OnSaveChanges.
            _syncIntervalField.IsReadOnly = _syncService == null;
            _loggingLevelField.IsReadOnly = _loggerManager == null;
            // Only the two pickers mark the form as changed; the read-only account field has no
            // handler.
            _syncIntervalField.ValueChanged += (s, e) => HasChanges = true;
            _loggingLevelField.ValueChanged += (s, e) => HasChanges = true;

            form.AllFields.Add(_accountField);
            form.AllFields.Add(_syncIntervalField);
            form.AllFields.Add(_loggingLevelField);
            // The Compact layout puts one field per row, in the order account, interval, level.
            form.GetLayout("Compact").SetDefaultLayout(new[]
            {
                new[] { _accountField.Id },
                new[] { _syncIntervalField.Id },
                new[] { _loggingLevelField.Id },
            });
            return form;
        }

        private void Load()
        {
            var account = _app.CurrentAccount;
            // Shows the user name followed by the service URL in parentheses, or nothing when
            // there is no current account.
            _accountField.Value = account == null ? null : account.UserName + " (" + account.ServiceUrl + ")";
            _syncIntervalField.Value = _syncService?.SyncInterval;
            _loggingLevelField.Value = _loggerManager?.LoggingLevel;
            // Writing the values above may fire the ValueChanged handlers, which set HasChanges,
            // so the flag is cleared last and a fresh load counts as unchanged.
            HasChanges = false;
        }

        protected override void OnSaveChanges()
        {
            // The interval is written only when the service exists and the field's value is a
            // selectable item carrying a TimeSpan; any other value, null included, keeps the
            // current interval. The level below follows the same rule with MessageType.
            if (_syncService != null && (_syncIntervalField.Value as ISelectableItem)?.Value is TimeSpan interval)
                _syncService.SyncInterval = interval;
            if (_loggerManager != null && (_loggingLevelField.Value as ISelectableItem)?.Value is MessageType level)
                _loggerManager.LoggingLevel = level;
        }

        protected override void OnCancelChanges()
        {
            // Reloading from the services overwrites whatever the user picked and clears
            // HasChanges.
            Load();
        }
    }
}
