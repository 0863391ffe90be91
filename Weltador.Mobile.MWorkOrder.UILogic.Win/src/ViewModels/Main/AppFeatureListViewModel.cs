/*
 * Shows the equipment check app features, each with a count, and opens a feature when it is
 * selected. The constructor subscribes to DataChangedEvent, so any change set that touches
 * AppFeature reruns UpdateCounts. UpdateCounts loads the feature list once, then asks the data
 * handler for counts by feature type and writes them onto the features. The panel stays collapsed
 * until at least one feature gets a count.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.Data;
using WelriVio.UI;
using WelriVio.UI.Observables;
using Prism.Events;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main
{
    public class AppFeatureListViewModel : ViewModelBase, IAppFeatureListViewModel
    {
        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _dataHandler;
        private readonly IAppFeatureController _appFeatureController;
        private readonly IEventAggregator _eventAggregator;

        private string _titleText;
        private ObservableCollection<AppFeature> _appFeatures;

        public string TitleText
        {
            get { return _titleText; }
            set { SetProperty(ref _titleText, value); }
        }
        
        public Visibility ControlVisibility
        {
            get { return _controlVisibility; }
            set { SetProperty(ref _controlVisibility, value); }
        }
        /// <summary>
        /// Starts collapsed and is only switched to Visible, by UpdateCounts, the first time a
        /// count is found; nothing in this class collapses it again.
        /// </summary>
        private Visibility _controlVisibility = Visibility.Collapsed;

        public Command AppFeatureSelectionChangedCommand { get; private set; }

        public ObservableCollection<AppFeature> AppFeatures
        {
            get { return _appFeatures; }
            set { SetProperty(ref _appFeatures, value); }
        }

        public AppFeatureListViewModel(IAppNavigationService navigationService, IDataHandler dataHandler, IAppFeatureController appFeatureController, IEventAggregator eventAggregator)
        {
            _navigationService      = navigationService;
            _dataHandler            = dataHandler;
            _appFeatureController   = appFeatureController;
            _eventAggregator        = eventAggregator;


            AppFeatureSelectionChangedCommand = Command.FromMethod<AppFeature>(NavigateToAppFeature);
            _eventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged);

            TitleText = Resources.Go_To;
        }

        /// <summary>
        /// This is an event subscription, so it is async void. Change sets without AppFeature
        /// changes are ignored, so unrelated data edits never trigger a count query.
        /// </summary>
        private async void OnDataChanged(DataChangedEventArgs args)
        {
            if (!args.ChangeSet.HasChanges<AppFeature>())
                return;

            await UpdateCounts();
        }

        /// <summary>
        /// Update counts on App Features
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        public async Task UpdateCounts()
        {
            // The features are fetched only on the first call. Later calls keep the same
            // collection and items and refresh only their counts.
            if (AppFeatures == null)
            {
                var appFeatures = await _appFeatureController.GetAppFeaturesAsync(AppFeatureType.EquipmentCheck);
                AppFeatures = new ObservableCollection<AppFeature>(appFeatures);
            }
            
            // One query covers every feature type, and the result is looked up by type below.
            var counts = await _dataHandler.GetAppFeatureCounts(AppFeatures.Select(x => x.Type).ToArray());

            for (var i = 0; i < AppFeatures.Count; i++)
            {
                // Example: if counts holds 3 for the first feature's type and nothing for the
                // second, the first gets Count 3 and the panel becomes visible, while the second
                // gets HasCount false.
                if (counts.TryGetValue(AppFeatures[i].Type, out int count))
                {
                    AppFeatures[i].Count = count;
                    if (ControlVisibility == Visibility.Collapsed)
                        ControlVisibility = Visibility.Visible;
                }
                else AppFeatures[i].HasCount = false;
            }
        }

        /// <summary>
        /// Runs the selected feature's own NavigateCommand, passing the feature as the parameter.
        /// Nothing happens when that command is null.
        /// </summary>
        private void NavigateToAppFeature(AppFeature appFeature)
        {
            //Go to app feature
            if (appFeature.NavigateCommand != null)
                appFeature.NavigateCommand.Execute(appFeature);
        }
    }
}
