/*
 * Hosts the object detail page, a parent view model that owns four child panel view models and
 * passes page navigation on to them. On arrival it parses an ObjectNavParam from the navigation
 * parameter and publishes ObjectChangedEvent with its contract and code. It then sets the title
 * and forwards OnNavigatedTo to the children. On leaving it forwards OnNavigatedFrom and publishes
 * an empty change. While the page is shown it listens for ObjectDetailSelectionChangedEvent, and
 * when a different object is picked it opens a new detail page for that object.
 */
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    public class ObjectDetailPageViewModel : EditingViewModel, INavigationAware
    {
        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _dataHandler;
        private readonly IEventAggregator _eventAggregator;

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public IObjectDetailViewModel ObjectDetailUserControlViewModel
        {
            get => _objectDetailUserControlViewModel;
            set => SetProperty(ref _objectDetailUserControlViewModel, value);
        }

        public IObjectDetailActionSelectionViewModel ObjectDetailActionSelectionUserControlViewModel
        {
            get => _objectDetailActionSelectionUserControlViewModel;
            set => SetProperty(ref _objectDetailActionSelectionUserControlViewModel, value);
        }

        public IObjectListViewModel ObjectListViewModel
        {
            get => _objectListViewModel;
            set => SetProperty(ref _objectListViewModel, value);
        }

        public IObjectStructureDetailViewModel ObjectStructureDetailUserControlViewModel
        {
            get => _objectStructureDetailUserControlViewModel;
            set => SetProperty(ref _objectStructureDetailUserControlViewModel, value);
        }

        private IObjectDetailViewModel _objectDetailUserControlViewModel;
        private IObjectDetailActionSelectionViewModel _objectDetailActionSelectionUserControlViewModel;
        private IObjectListViewModel _objectListViewModel;
        private IObjectStructureDetailViewModel _objectStructureDetailUserControlViewModel;
        /// <summary>
        /// The object currently shown, parsed from the navigation parameter or replaced by a
        /// selection. It is null when the parameter did not yield an ObjectNavParam, and then the
        /// title is not set and the children are not told of the arrival.
        /// </summary>
        private ObjectNavParam _view;
        private NavigationEventArgs _navigationEventArgs;
        /// <summary>
        /// The child panels in the order they receive OnNavigatedTo and OnNavigatedFrom: detail,
        /// action selection, structure detail, then object list, as the constructor fills it.
        /// </summary>
        private readonly List<INavigationAware> _navigationListeners =
            new List<INavigationAware>();

        private bool _canNavigate = true;

        public ObjectDetailPageViewModel(
            IAppNavigationService navigationService,
            IDataHandler dataHandler,
            IEventAggregator eventAggregator,
            IObjectDetailViewModel objectDetailUserControlViewModel,
            IObjectDetailActionSelectionViewModel objectDetailActionSelectionUserControlViewModel,
            IObjectListViewModel objectListViewModel,
            IObjectStructureDetailViewModel objectStructureDetailUserControlViewModel)
            : base(eventAggregator)
        {
            EditingGroup = "WorkTask";
            _navigationService = navigationService;
            _objectDetailUserControlViewModel = objectDetailUserControlViewModel;
            // Each child is added through its property only after its backing field is set, so the
            // list holds the injected instance; adding before the assignment would put null in the
            // list, and passing navigation on would then fail.
            _navigationListeners.Add(ObjectDetailUserControlViewModel);
            _objectDetailActionSelectionUserControlViewModel = objectDetailActionSelectionUserControlViewModel;
            _navigationListeners.Add(ObjectDetailActionSelectionUserControlViewModel);
            _objectStructureDetailUserControlViewModel = objectStructureDetailUserControlViewModel;
            _navigationListeners.Add(ObjectStructureDetailUserControlViewModel);
            _objectListViewModel = objectListViewModel;
            _navigationListeners.Add(ObjectListViewModel);
            _dataHandler = dataHandler;
            _eventAggregator = eventAggregator;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            _navigationEventArgs = e;
            // Subscribed here and removed in OnNavigatedFrom, so selections are handled only while
            // this page is the current one.
            _eventAggregator.GetEvent<ObjectDetailSelectionChangedEvent>().Subscribe(OnObjectDetailSelectionChanged);
            _view = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);
            // Published even when the parameter does not parse; contract and code are then both
            // null, the same empty change that is sent on leaving.
            EventAggregator.GetEvent<ObjectChangedEvent>().Publish(new ObjectDetailChangedEventArgs(_view?.MchContract, _view?.MchCode));
            if (_view != null)
            {
                Title = _view.MchCode;
                // The children are notified only when an object was parsed.
                foreach (var navigationListener in _navigationListeners)
                {
                    navigationListener.OnNavigatedTo(e, state);
                }
            }
        }


        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            _eventAggregator.GetEvent<ObjectDetailSelectionChangedEvent>().Unsubscribe(OnObjectDetailSelectionChanged);
            // Unlike OnNavigatedTo, the children are notified here whether or not an object was
            // parsed on arrival.
            foreach (var navigationListener in _navigationListeners)
            {
                navigationListener.OnNavigatedFrom(e, state);
            }

            //reset edited object - so if the page is navigated again the value-selections would come null so that the values will been updated once the object is set to NavigatedTo()
            EventAggregator.GetEvent<ObjectChangedEvent>().Publish(new ObjectDetailChangedEventArgs(null, null));
        }

        /// <summary>
        /// Reports whether going back is allowed by reading _canNavigate, which starts as true.
        /// </summary>
        private bool CanGoToBackPage()
        {
            return _canNavigate;
        }

        private void OnObjectDetailSelectionChanged(ObjectDetailChangedEventArgs e)
        {
            // A selection for the object already shown is ignored. With _view holding contract C
            // and code M, an event carrying C and M returns here, while C and N falls through and
            // opens N. Both parts must match, so the same code under another contract counts as a
            // new object.
            if (_view != null && _view.MchContract == e.Contract && _view.MchCode == e.MchCode)
            {
                return;
            }
            // _view and Title are updated before navigating, so this instance also reflects the
            // picked object.
            _view = ObjectNavParam.FromObject(e.Contract, e.MchCode);
            Title = _view.MchCode;
            // The panels read their object from the navigation arguments, so the picked object is
            // opened on a page of its own (as on the phone), whose panels all load it.
            _navigationService.NavigateToObjectDetail(_view);
        }

    }
}
