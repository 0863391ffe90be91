using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Forms;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;
using System;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.HistoricalTasks
{
    public class HistoricalTaskDetailPageViewModel :EditingViewModel
    {
        private IHistoricalTasksViewModel _historicalTasksViewModel;
        public IHistoricalTasksViewModel HistoricalTasksViewModel
        {
            get
            {
                return _historicalTasksViewModel;
            }
            set
            {
                if (_historicalTasksViewModel != value)
                {
                    _historicalTasksViewModel = value;
                    OnPropertyChanged(() => HistoricalTasksViewModel);
                }
            }
        }
        private List<INavigationAware> _navigationListeners = new List<INavigationAware>();
        private readonly IAppNavigationService _navigationService;

        /// <summary>
        /// Stored in OnNavigatedTo so that OnNavigatedFrom can pass the arrival arguments, not the
        /// departure ones, to the hosted list view model.
        /// </summary>
        private NavigationEventArgs _navigationEventArgs;

        private string _title = Resources.HistoricalWorkOrdersTitle;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(() => Title);
                }
            }
        }

        public HistoricalTaskDetailPageViewModel(IAppNavigationService navigationService, IEventAggregator eventAggregator
            , IHistoricalTasksViewModel historicalTasksViewModel)
            : base(eventAggregator)
        {
            _navigationService = navigationService;
            _historicalTasksViewModel = historicalTasksViewModel;
        }


        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {

            base.OnNavigatedTo(e, state);
            _navigationEventArgs = e;
            // Subscribing on each arrival is paired with the unsubscribe in OnNavigatedFrom.
            EventAggregator.GetEvent<HistoricalTaskSelectionChangedEvent>().Subscribe(OnHistoricalTaskSelectionChanged);
            var selectedHistoricLabor = NavigationParameter<HistoricalExecutionInstancesNavParam>.FromNavigationParameter(e.Parameter);
            // The title changes only when a parameter was passed and it carries a non-empty
            // machine code; otherwise the default localised title stays.
            if (e.Parameter != null && !String.IsNullOrEmpty(selectedHistoricLabor.MchCode))
            {
                Title = selectedHistoricLabor.MchCode;
            }
            // The child gets the same arguments, so it loads from the same parameter, but with a
            // fresh empty state dictionary.
            HistoricalTasksViewModel.OnNavigatedTo(_navigationEventArgs,new Dictionary<string, object>());

        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            HistoricalTasksViewModel.OnNavigatedFrom(_navigationEventArgs, new Dictionary<string, object>());
            if(e.Uri?.ToString() != "app://external") 
            { 
                EventAggregator.GetEvent<HistoricalTaskSelectionChangedEvent>().Unsubscribe(OnHistoricalTaskSelectionChanged);
            }
        }


        private void GoToBackPage()
        {
            if (_navigationService.CanGoBack())
            {
                _navigationService.GoBack();
            }
        }

        /// <summary>
        /// Convert.ToString gives the key's string form, or an empty string for null, and that
        /// becomes the title.
        /// </summary>
        private void OnHistoricalTaskSelectionChanged(EIKey eiKey)
        {
            var strEiKey = Convert.ToString(eiKey);
            Title = strEiKey;
            var param = Data.NavParams.HistoricalExecutionInstancesNavParam.Create(eiKey);
        }
    }
}
