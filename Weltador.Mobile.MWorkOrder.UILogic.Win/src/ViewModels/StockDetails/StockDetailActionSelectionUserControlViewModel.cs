/*
 * Manages the action panel of the stock detail view. It loads the stock actions offered by the
 * feature controller, turns the selected action into a control from the stock view controller, and
 * binds that control to the matching injected view model for locations, orders or reservations.
 * While the page is on screen, switching actions sends navigation events to the outgoing and
 * incoming panel view models. Each of them gets a state dictionary kept per view model type in
 * _state. OnNavigatedTo must run first: it stores the navigation arguments later handed to panels,
 * loads the actions, picks a default and runs StockActionChangedCommand. OnNavigatedFrom marks the
 * page off screen and lets the current panel save its state.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.StockDetails
{
    public class StockDetailActionSelectionUserControlViewModel : ViewModelBase, IStockDetailActionSelectionUserControlViewModel, INavigationAware
    {
        public StockDetailActionSelectionUserControlViewModel(
            IAppFeatureController appFeatureController,
            IStockOrdersUserControlViewModel stockOrdersUserControlViewModel,
            IStockLocationsUserControlViewModel stockLocationsUserControlViewModel,
            StockReservationsUserControlViewModel stockReservations,
            IMeasurementViewModel measurementViewModel,
            IStockViewController stockViewController)
        {
            // Starts with an empty action list so bindings have a collection before OnNavigatedTo
            // fills it. The three panel view models are fixed instances that every switch rebinds,
            // so each keeps its data across switches.
            StockActions = new List<StockActionFeature>();

            // The command is enabled through CanSwitchStockAction, which always allows a null
            // argument, so the internal Execute(null) from OnNavigatedTo is not blocked.
            StockActionChangedCommand = Command.FromMethod<SelectionChangedEventArgs>(OnStockActionChangedCommand, CanSwitchStockAction);

            _appFeatureController = appFeatureController;
            _stockOrdersUserControlViewModel = stockOrdersUserControlViewModel;
            _navigationListeners.Add(StockOrdersUserControlViewModel);
            _stockLocationsUserControlViewModel = stockLocationsUserControlViewModel;
            
            _navigationListeners.Add(StockLocationUserControlViewModel);
            StockReservationsUserControlViewModel = stockReservations;
            _navigationListeners.Add(StockReservationsUserControlViewModel);

            _stockViewController = stockViewController;
        }

        /// <summary>
        /// Raised after the new panel is put in place and before that panel gets OnNavigatedTo,
        /// including for the automatic selection made during OnNavigatedTo.
        /// </summary>
        public event EventHandler ActionSelected;
        public IStockOrdersUserControlViewModel StockOrdersUserControlViewModel
        {
            get { return _stockOrdersUserControlViewModel; }
            set
            {
                if (_stockOrdersUserControlViewModel != value)
                {
                    _stockOrdersUserControlViewModel = value;
                    SetProperty(ref _stockOrdersUserControlViewModel, value);
                }
            }
        }

        public IStockLocationsUserControlViewModel StockLocationUserControlViewModel
        {
            get { return _stockLocationsUserControlViewModel; }
            set
            {
                if (_stockLocationsUserControlViewModel != value)
                {
                    _stockLocationsUserControlViewModel = value;
                    SetProperty(ref _stockLocationsUserControlViewModel, value);
                }
            }
        }
        public StockReservationsUserControlViewModel StockReservationsUserControlViewModel { get; }

        public UserControl SelectedStockActionControl
        {
            get { return _selectedStockActionControl; }
            set { SetProperty(ref _selectedStockActionControl, value); }
        }

        public IList<StockActionFeature> StockActions
        {
            get { return _stockActions; }
            set { SetProperty(ref _stockActions, value); }
        }

        public StockActionFeature SelectedStockAction
        {
            get { return _selectedStockAction; }
            set { SetProperty(ref _selectedStockAction, value); }
        }

        public Command StockActionChangedCommand { get; private set; }

        /// <summary>
        /// The previous panel's view model is captured first because SelectedStockActionControl is
        /// overwritten before any navigation event is sent.
        /// </summary>
        private void OnStockActionChangedCommand(SelectionChangedEventArgs e)
        {
            // If we are currently on screen, then we should send the old control a NavigatedFrom event if we remove it
            INavigationAware prevControlVm = null;
            if (_onScreen)
            {
                var prevControl = SelectedStockActionControl;
                if (prevControl != null)
                {
                    var prevControlFe = prevControl.DataContext as INavigationAware;
                    // Comparing against this keeps the page's own view model from being treated as
                    // a panel and sent its own navigation events.
                    if (prevControlFe != null && prevControlFe != this)
                    {
                        prevControlVm = prevControlFe;
                    }
                }
            }

            var newAction = SelectedStockAction;
            if (newAction != null)
            {
                // When the controller supplies no control, a blank UserControl is used, so the
                // selection still replaces the old panel.
                var newControl = _stockViewController.GetStockControl(newAction.Action) ?? new UserControl();
                if (newControl != null)
                {
                    // Other action types keep whatever DataContext the returned control already
                    // has. Because the instances are shared, going from Orders to Locations and
                    // back to Orders rebinds the same orders view model.
                    switch (newAction.Action)
                    {
                        case StockActionType.Locations:
                            newControl.DataContext = StockLocationUserControlViewModel;
                            break;
                        case StockActionType.Orders:
                            newControl.DataContext = StockOrdersUserControlViewModel;
                            break;
                        case StockActionType.Reservations:
                            newControl.DataContext = StockReservationsUserControlViewModel;
                            break;
                    }
                }


                SelectedStockActionControl = newControl;

                // Listeners are notified only when suppression is off and at least one handler is
                // subscribed.
                if (!_supressActionSelectedEvent && ActionSelected != null)
                {
                    ActionSelected(this, EventArgs.Empty);
                }

                // If we are currently on screen, then we should send the new control a NavigatedTo event if we add it
                if (_onScreen)
                {
                    // With the prevControlVm != navControl test, reselecting an action bound to
                    // the same view model sends neither event. OnNavigatedTo relies on this: it
                    // forwards to the current panel and then reruns the command for the unchanged
                    // selection, so that panel is not navigated to twice.
                    if (SelectedStockActionControl.DataContext is INavigationAware navControl && navControl != this && prevControlVm != navControl)
                    {
                        if (prevControlVm != null)
                        {
                            // The outgoing panel gets the arguments saved in OnNavigatedTo and its
                            // own bucket, so state it writes there comes back when its action is
                            // selected again.
                            prevControlVm.OnNavigatedFrom(_navigationEventArgs, GetState(prevControlVm));
                        }

                        // The incoming panel gets its stored dictionary, the same one it saved
                        // into when last left.
                        navControl.OnNavigatedTo(_navigationEventArgs, GetState(navControl));
                    }
                }
            }
            else
            {
                // A cleared selection, or an empty action list on the first visit, shows an empty
                // control.
                SelectedStockActionControl = new UserControl();
            }
        }

        /// <summary>
        /// Buckets are keyed by the panel view model's full type name and live as long as this view
        /// model. A panel's saved state therefore survives both action switches and leaving and
        /// re-entering the page.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _state = new Dictionary<string, Dictionary<string, object>>();

        private Dictionary<string, object> GetState(object viewModel)
        {
            // Example: the first call for the orders view model's type creates and stores an empty
            // dictionary, and every later call returns that same instance. Two panels of the same
            // type would share one bucket.
            var key = viewModel?.GetType().FullName ?? string.Empty;
            Dictionary<string, object> state;
            if (!_state.TryGetValue(key, out state))
            {
                state = new Dictionary<string, object>();
                _state[key] = state;
            }

            return state;
        }

        /// <summary>
        /// True between OnNavigatedTo and OnNavigatedFrom. While false, action switches change the
        /// control without sending panel navigation events.
        /// </summary>
        private bool _onScreen = false;
        private bool _supressActionSelectedEvent = false;
        private StockNavParam _navParam;

        private IStockOrdersUserControlViewModel _stockOrdersUserControlViewModel;
        private IStockLocationsUserControlViewModel _stockLocationsUserControlViewModel;
        private UserControl _selectedStockActionControl;
        private IList<StockActionFeature> _stockActions;
        private StockActionFeature _selectedStockAction;

        private List<INavigationAware> _navigationListeners = new List<INavigationAware>();
        private bool _navigationEnabled = true;
        private readonly IAppFeatureController _appFeatureController;
        private readonly IStockViewController _stockViewController;
        /// <summary>
        /// Arguments from the latest OnNavigatedTo, reused for events raised by later action
        /// switches so each panel sees the page's parameter.
        /// </summary>
        private NavigationEventArgs _navigationEventArgs;

        /// <summary>
        /// The argument is the command parameter, not an action. The null passed by OnNavigatedTo
        /// is always allowed; any other value depends on _navigationEnabled.
        /// </summary>
        private bool CanSwitchStockAction(object action)
        {
            if (action == null) return true;
            return _navigationEnabled;
        }

        public void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            _navParam = NavigationParameter<StockNavParam>.FromNavigationParameter(e.Parameter);

            _navigationEventArgs = e;
            // The actions are fetched again on every arrival and copied into a new list that
            // replaces StockActions.
            var appParams = _appFeatureController.GetStockActions().ToList();
            List< StockActionFeature> newList = new List<StockActionFeature>(appParams);
            StockActions = newList;

            // Set before forwarding so the command run below sends panel events.
            _onScreen = true;

            // On a return visit the panel from the earlier visit is still current and gets
            // OnNavigatedTo with its saved bucket here. On the first visit the control is null and
            // nothing is forwarded.
            var currentControlFe = SelectedStockActionControl;

            if (currentControlFe != null)
            {
                var controlFe = currentControlFe.DataContext as INavigationAware;
                if (controlFe != null && controlFe != this)
                {
                    controlFe.OnNavigatedTo(_navigationEventArgs, GetState(controlFe));
                }
            }

            // Without a parameter no default action is chosen and no panel is built.
            if (e.Parameter != null)
            {

                _navParam = NavigationParameter<StockNavParam>.FromNavigationParameter(e.Parameter);

                // An earlier selection is kept across visits; otherwise the first action is
                // picked, or null when the controller returns none.
                if (SelectedStockAction == null)
                {
                    SelectedStockAction = StockActions.FirstOrDefault();
                }
                   
                // Runs the switch directly so the panel for the selection is built and, on a first
                // visit, navigated to.
                StockActionChangedCommand.Execute(null);
            }
        }

        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Cleared first so that action switches made after leaving send no panel events.
            _onScreen = false;
            var currentControlFe = SelectedStockActionControl;

            if (currentControlFe != null)
            {
                var controlFe = currentControlFe.DataContext as INavigationAware;
                if (controlFe != null && controlFe != this)
                {
                    // The panel's state goes into its per-type bucket from GetState, the one
                    // OnNavigatedTo later hands back.
                    controlFe.OnNavigatedFrom(e, GetState(controlFe));
                }
            }
        }
    }
}
