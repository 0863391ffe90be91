/*
 * Backs the app shell's navigation menu. It loads feature tiles from the feature controller, fills
 * in their counts from the data handler, and adds four fixed system entries. Arriving on the shell
 * page builds the menu, opens Home and subscribes to sync and editing-group events; leaving the
 * page unsubscribes them. Sync changes refresh the tile counts, and editing-group events turn the
 * whole menu on or off. It can also export the database to a local file and report the file's path
 * in an alert.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Weltador.Mobile.MWorkOrder.Core.Interfaces;
    using Weltador.Mobile.MWorkOrder.Data.Enumerations;
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
    using Weltador.Mobile.MWorkOrder.Localisation.Properties;
    using WelriVio.UI.Navigation;
    using WelriVio.UI.Observables;
    using WelriVio.UI.Services;
    using WelriVio.Utility;
    using Prism.Events;
    using Windows.Storage;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Navigation;
    using Weltador.Mobile.MWorkOrder.Events.Events;
    using EnableEditingGroupEvent = WelriVio.Framework.UI.Observables.EnableEditingGroupEvent;
    using DisableEditingGroupEvent = WelriVio.Framework.UI.Observables.DisableEditingGroupEvent;
    using Weltador.Mobile.MWorkOrder.Data.Models;

    /// <summary>
    /// View model for the shell page. INavigationAware supplies the OnNavigatedTo and
    /// OnNavigatedFrom hooks, which set up and tear down the menu's event subscriptions.
    /// </summary>
    public class AppShellViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _data;
        private readonly IAppFeatureController _appFeatureController;
        private readonly IUser _userInfo;
        private readonly IAppPermissions _permissions;
        private readonly IAppDatabaseController _db;
        private readonly IDialogService _dialogService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The shell binds this to turn the menu on or off. The setter raises a change notification
        /// only when the value actually changes.
        /// </summary>
        public bool IsMenuEnabled
        {
            get
            {
                return _isMenuEnabled;
            }
            private set
            {
                if (_isMenuEnabled != value)
                {
                    _isMenuEnabled = value;
                    OnPropertyChanged(() => IsMenuEnabled);
                }
            }
        }

        /// <summary>
        /// Starts true, so the menu can be used before any editing-group event arrives.
        /// </summary>
        bool _isMenuEnabled = true;

        /// <summary>
        /// Feature tiles shown in the menu. CreateMenu rebuilds this list, and UpdateCountAsync
        /// writes each tile's count.
        /// </summary>
        public ViewableCollection<AppFeature> AppFeatures { get; private set; } = new ViewableCollection<AppFeature>();

        public ViewableCollection<MenuItem> SystemMenuItems { get; } = new ViewableCollection<MenuItem>();

        /// <summary>
        /// Only stores the dependencies. Nothing is loaded until OnNavigatedTo calls CreateMenu.
        /// </summary>
        public AppShellViewModel(
            IAppNavigationService navigationService,
            IMWOApplication app,
            IAppPermissions permissions,
            IDataHandler dataHandler,
            IUser userInfo,
            IAppFeatureController appFeatureController,
            IAppDatabaseController db,
            IDialogService dialogService,
            IEventAggregator eventAggregator)
        {
            _appFeatureController = appFeatureController;
            _navigationService = navigationService;
            _permissions = permissions;
            _userInfo = userInfo;
            _data = dataHandler;
            _db = db;
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Fetches counts for all current tile types in one call, then matches each tile by type.
        /// For example, with tiles [Home, Integration] and counts {Home: 3}, Home.Count becomes 3
        /// and Integration.HasCount becomes false. With no tiles, an empty array is sent and the
        /// loop does nothing.
        /// </summary>
        private async Task UpdateCountAsync()
        {
            // ConfigureAwait(true) resumes on the captured context, so the bound tile properties
            // are written there.
            var counts = await _data.GetAppFeatureCounts(AppFeatures.Select(x => x.Type).ToArray())
                .ConfigureAwait(true);

            for (int i = 0; i < AppFeatures.Count; i++)
            {
                if (counts.TryGetValue(AppFeatures[i].Type, out int count))
                {
                    AppFeatures[i].Count = count;
                }
                else
                {
                    AppFeatures[i].HasCount = false;
                }
            }
        }

        public async Task CreateMenu()
        {
            // Be careful when adding new features to this code
            // The VM is often the constructor resolved when a page state is restored after a app crash
            // so app constants are not available at the time.  Just hardcode your menu items here
            var features = await _appFeatureController.GetAppFeaturesAsync(
                excludeFeatureType: new[]
                {
                    AppFeatureType.DevSupportSettings
                }).ConfigureAwait(true);

            // The menu is rebuilt from empty, so calling this twice on the same instance does not
            // add the features and the four system entries a second time.
            AppFeatures.Clear();
            SystemMenuItems.Clear();
            foreach (var item in features.ToList())
            {
                // Every tile is forced to white before it is shown, whatever colour the controller
                // gave it.
                item.Color = Windows.UI.Colors.White;
                AppFeatures.Add(item);
            }

            // This must run after the tiles are added, because UpdateCountAsync takes its type
            // list from AppFeatures.
            await UpdateCountAsync();

            // Fixed system entries in display order: Sync, Device logs, About, Logout. They are
            // selected through the MenuItem overload of AppFeatureSelected.
            SystemMenuItems.Add(new MenuItem { Symbol = Symbol.Sync, Label = Resources.Sync, AppFeature = AppFeatureType.SyncMonitor });
            SystemMenuItems.Add(new MenuItem { Symbol = Symbol.ReportHacked, Label = Resources.DeviceLogs, AppFeature = AppFeatureType.BugReport });
            SystemMenuItems.Add(new MenuItem { Symbol = Symbol.ContactInfo, Label = Resources.About, AppFeature = AppFeatureType.About });
            SystemMenuItems.Add(new MenuItem { Symbol = Symbol.Contact, Label = Resources.Logout, AppFeature = AppFeatureType.Logout });
        }

        /// <summary>
        /// Assumes CreateMenu has already finished, which is what OnNavigatedTo does.
        /// </summary>
        public void NavigateToInitialPage()
        {
            // Single throws unless exactly one loaded feature has type Home, so the feature
            // list requested in CreateMenu must include that type once.
            _navigationService.NavigateToFeature(AppFeatureType.Home);

            // Set the appfeature.IsSelected to update the menu propertly.
            this.AppFeatures.Single(x => x.Type == AppFeatureType.Home).IsSelected = true;
        }

        /// <summary>
        /// Clears the current selection in both lists first, so the new tile becomes the only one
        /// marked. A null item just clears the selection.
        /// </summary>
        public void AppFeatureSelected(AppFeature item)
        {
            var selectedSystemItem = this.SystemMenuItems.FirstOrDefault(x => x.IsSelected);
            if (selectedSystemItem != null)
            {
                selectedSystemItem.IsSelected = false;
            }

            var selectedFeature = this.AppFeatures.FirstOrDefault(x => x.IsSelected);
            if (selectedFeature != null)
            {
                selectedFeature.IsSelected = false;
            }

            if (item != null)
            {
                // An integration tile has no page: it opens its own row through the command the
                // feature controller gave it.
                if (item.Type == AppFeatureType.Integration)
                    item.NavigateCommand.Execute(item);
                else
                    _navigationService.NavigateToFeature(item.Type);
                // The tile is marked selected on both paths, including integration tiles that open
                // no page.
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Same selection order as the tile overload, but it always navigates, using the entry's
        /// AppFeature value.
        /// </summary>
        public void AppFeatureSelected(MenuItem item)
        {
            var selectedFeature = this.AppFeatures.FirstOrDefault(x => x.IsSelected);
            if (selectedFeature != null)
            {
                selectedFeature.IsSelected = false;
            }

            var selectedSystemItem = this.SystemMenuItems.FirstOrDefault(x => x.IsSelected);
            if (selectedSystemItem != null)
            {
                selectedSystemItem.IsSelected = false;
            }

            if (item != null)
            {
                _navigationService.NavigateToFeature(item.AppFeature);
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// The subscriptions are made only after the menu is built and Home is opened, so a sync
        /// event cannot refresh counts for a half-built list. Because this method is async void,
        /// the caller does not wait for it to finish.
        /// </summary>
        public async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            await CreateMenu();
            NavigateToInitialPage();
            // Sync changes are delivered on the UI thread, because the handler updates bound tile
            // counts.
            _eventAggregator.GetEvent<DataSyncChangesEvent>().Subscribe(OnSyncDataChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<EnableEditingGroupEvent>().Subscribe(OnEnableEditingGroupEvent);
            _eventAggregator.GetEvent<DisableEditingGroupEvent>().Subscribe(OnDisableEditingGroupEvent);
        }

        /// <summary>
        /// Removes the same three handlers added in OnNavigatedTo, so repeated visits to the shell
        /// page do not stack duplicate subscriptions.
        /// </summary>
        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            _eventAggregator.GetEvent<DataSyncChangesEvent>().Unsubscribe(OnSyncDataChanged);
            _eventAggregator.GetEvent<EnableEditingGroupEvent>().Unsubscribe(OnEnableEditingGroupEvent);
            _eventAggregator.GetEvent<DisableEditingGroupEvent>().Unsubscribe(OnDisableEditingGroupEvent);
        }

        /// <summary>
        /// The menu stays disabled while an editing group is active, until the enable event
        /// arrives.
        /// </summary>
        private void OnDisableEditingGroupEvent(DisableEditingGroupEvent obj)
        {
            IsMenuEnabled = false;
        }

        private void OnEnableEditingGroupEvent(EnableEditingGroupEvent obj)
        {
            IsMenuEnabled = true;
        }

        /// <summary>
        /// Counts are refreshed only when tasks were added or removed, or pool tasks are flagged;
        /// other sync changes skip the data query.
        /// </summary>
        private async void OnSyncDataChanged(DataSyncChangesEventArgs args)
        {
            if (args.NewWorkTasks.Any() || args.RemovedWorkTasks.Any() || args.HasPoolTasks)
            {
                await UpdateCountAsync();
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper for callers that cannot await ExportDatabase.
        /// </summary>
        private async void ExportDatabaseFile()
        {
            await ExportDatabase();
        }

        /// <summary>
        /// Runs the export off the UI thread, then writes database_export.xml in the app's local
        /// folder, replacing any earlier export, and shows its path.
        /// </summary>
        public async Task ExportDatabase()
        {
            string data = null;
            // The lambda assigns data before the awaited task completes, so data is set by the
            // time the file is written.
            await Task.Run(() => data = _db.ExportData()).ConfigureAwait(true);
            var exportFile = await ApplicationData.Current.LocalFolder
                .CreateFileAsync("database_export.xml", CreationCollisionOption.ReplaceExisting);
            await Windows.Storage.FileIO.WriteTextAsync(exportFile, data);
            var message = $"Exported file: {exportFile?.Path}";
            await _dialogService.Alert("Database Export", message, false).ConfigureAwait(true);
        }   
    }
}
