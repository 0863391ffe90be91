/*
 * Shows one stock-move panel at a time and forwards page navigation to whichever panel is on
 * screen. The constructor takes seven panel view models and stores each one. OnNavigatedTo loads
 * the action list from the feature controller, picks the first action if none is chosen, and runs
 * the switch command. That command gets the action's control from the view controller, binds it to
 * the matching panel view model and raises ActionSelected. While the page is on screen it also
 * sends OnNavigatedFrom to the panel being left and OnNavigatedTo to the new one. Each panel's
 * state dictionary is kept in _state by view-model type, so the state survives switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails
{
    /// <summary>
    /// Adds panel hosting and navigation forwarding to the StockMoveInventory editing group set up
    /// by StockMoveViewModel.
    /// </summary>
    public class StockMoveActionSelectionViewModel : StockMoveViewModel, IStockMoveActionSelectionViewModel, INavigationAware
    {
        private readonly IAppFeatureController _appFeatureController;
        private readonly IInventoryViewController _inventoryViewController;
        /// <summary>
        /// True between OnNavigatedTo and OnNavigatedFrom. Panel navigation calls are forwarded
        /// only while it is set, so a switch made off screen only rebinds the control.
        /// </summary>
        private bool _onScreen;
        /// <summary>
        /// When true, a switch skips raising ActionSelected. It is read only in
        /// OnInventoryActionChangedCommand.
        /// </summary>
        private bool _supressActionSelectedEvent;
        private InventoryNavParam _navParam;
        /// <summary>
        /// Raised on each switch that finds a selected action, after the new control has been
        /// assigned.
        /// </summary>
        public event EventHandler ActionSelected;

        private IPlannedIncomingTasksViewModel _plannedIncomingTasksViewModel;
        public IPlannedIncomingTasksViewModel PlannedIncomingTasksViewModel
        {
            get { return _plannedIncomingTasksViewModel; }
            set
            {
                if (_plannedIncomingTasksViewModel != value)
                {
                    _plannedIncomingTasksViewModel = value;
                    SetProperty(ref _plannedIncomingTasksViewModel, value);
                }
            }
        }

        private IIncomingStockViewModel _incomingStockViewModel;
        public IIncomingStockViewModel IncomingStockViewModel
        {
            get { return _incomingStockViewModel; }
            set
            {
                if (_incomingStockViewModel != value)
                {
                    _incomingStockViewModel = value;
                    SetProperty(ref _incomingStockViewModel, value);
                }
            }
        }
        private IIncomingTransportTasksViewModel _incomingTransportTasksViewModel;
        public IIncomingTransportTasksViewModel IncomingTransportTasksViewModel
        {
            get { return _incomingTransportTasksViewModel; }
            set
            {
                if (_incomingTransportTasksViewModel != value)
                {
                    _incomingTransportTasksViewModel = value;
                    SetProperty(ref _incomingTransportTasksViewModel, value);
                }
            }
        }
        private IOutgoingStockViewModel _outgoingStockViewModel;
        public IOutgoingStockViewModel OutgoingStockViewModel
        {
            get { return _outgoingStockViewModel; }
            set
            {
                if (_outgoingStockViewModel != value)
                {
                    _outgoingStockViewModel = value;
                    SetProperty(ref _outgoingStockViewModel, value);
                }
            }
        }
        private IAddTransportTaskViewModel _addTransportTaskViewModel;
        public IAddTransportTaskViewModel AddTransportTaskViewModel
        {
            get { return _addTransportTaskViewModel; }
            set
            {
                if (_addTransportTaskViewModel != value)
                {
                    _addTransportTaskViewModel = value;
                    SetProperty(ref _addTransportTaskViewModel, value);
                }
            }
        }

        private IUnplannedOutgoingStockViewModel _unplannedOutgoingStockViewModel;
        public IUnplannedOutgoingStockViewModel UnplannedOutgoingStockViewModel
        {
            get { return _unplannedOutgoingStockViewModel; }
            set
            {
                if (_unplannedOutgoingStockViewModel != value)
                {
                    _unplannedOutgoingStockViewModel = value;
                    SetProperty(ref _unplannedOutgoingStockViewModel, value);
                }
            }
        }
        private IUnplannedIncomingStockViewModel _unplannedIncomingStockViewModel;
        public IUnplannedIncomingStockViewModel UnplannedIncomingStockViewModel
        {
            get { return _unplannedIncomingStockViewModel; }
            set
            {
                if (_unplannedIncomingStockViewModel != value)
                {
                    _unplannedIncomingStockViewModel = value;
                    SetProperty(ref _unplannedIncomingStockViewModel, value);
                }
            }
        }

        /// <summary>
        /// The control now on show. Its DataContext decides which panel receives forwarded
        /// navigation calls.
        /// </summary>
        private UserControl _selectedInventoryActionControl;
        public UserControl SelectedInventoryActionControl
        {
            get { return _selectedInventoryActionControl; }
            set { SetProperty(ref _selectedInventoryActionControl, value); }
        }

        /// <summary>
        /// Replaced with a fresh list from the feature controller on every OnNavigatedTo.
        /// </summary>
        private IList<StockMoveActionFeature> _inventoryActions;
        public IList<StockMoveActionFeature> InventoryActions
        {
            get { return _inventoryActions; }
            set { SetProperty(ref _inventoryActions, value); }
        }

        private StockMoveActionFeature _selectedInventoryAction;
        public StockMoveActionFeature SelectedInventoryAction
        {
            get { return _selectedInventoryAction; }
            set { SetProperty(ref _selectedInventoryAction, value); }
        }

        /// <summary>
        /// Arguments from the latest OnNavigatedTo. The switch command reuses them when it notifies
        /// panels, because the command itself gets no navigation arguments.
        /// </summary>
        private NavigationEventArgs _navigationEventArgs;

        private readonly List<INavigationAware> _navigationListeners = new List<INavigationAware>();
        private readonly bool _navigationEnabled = true;

        /// <summary>
        /// Keyed by the panel view model's full type name. Each panel gets one dictionary that
        /// lasts as long as this instance, so leaving a panel and coming back returns the same
        /// state object.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, object>> _state =
            new Dictionary<string, Dictionary<string, object>>();

        public StockMoveActionSelectionViewModel(IAppFeatureController appFeatureController,
            IIncomingStockViewModel incomingStockViewModel,
            IIncomingTransportTasksViewModel incomingTransportTasksViewModel,
            IOutgoingStockViewModel outgoingStockViewModel,
            IAddTransportTaskViewModel addTransportTaskViewModel,
            IPlannedIncomingTasksViewModel plannedIncomingTasksViewModel,
            IUnplannedOutgoingStockViewModel unplannedOutgoingStockViewModel,
            IUnplannedIncomingStockViewModel unplannedIncomingStockViewModel,
            IInventoryViewController inventoryViewController,
            IEventAggregator eventAggregator) : base(eventAggregator)
        {
            InventoryActions = new List<StockMoveActionFeature>();

            // The handler ignores its argument and reads SelectedInventoryAction instead, which is
            // why OnNavigatedTo can run it with Execute(null).
            InventoryActionChangedCommand = Command.FromMethod<SelectionChangedEventArgs>(OnInventoryActionChangedCommand,
                CanSwitchStockMoveAction);

            _appFeatureController = appFeatureController;

            // The fields are set directly rather than through the property setters, so no change
            // notifications fire during construction.
            _incomingStockViewModel = incomingStockViewModel;
            // The explicit cast requires every injected panel to implement INavigationAware.
            // Otherwise construction throws InvalidCastException.
            _navigationListeners.Add((INavigationAware)IncomingStockViewModel);

            _incomingTransportTasksViewModel = incomingTransportTasksViewModel;
            _navigationListeners.Add((INavigationAware)IncomingTransportTasksViewModel);

            _outgoingStockViewModel = outgoingStockViewModel;
            _navigationListeners.Add((INavigationAware)OutgoingStockViewModel);

            _addTransportTaskViewModel = addTransportTaskViewModel;
            _navigationListeners.Add((INavigationAware)AddTransportTaskViewModel);

            _plannedIncomingTasksViewModel = plannedIncomingTasksViewModel;
            _navigationListeners.Add((INavigationAware)PlannedIncomingTasksViewModel);

            _unplannedOutgoingStockViewModel = unplannedOutgoingStockViewModel;
            _navigationListeners.Add((INavigationAware)UnplannedOutgoingStockViewModel);

            _unplannedIncomingStockViewModel = unplannedIncomingStockViewModel;
            _navigationListeners.Add((INavigationAware)UnplannedIncomingStockViewModel);

            _inventoryViewController = inventoryViewController;
        }


        public Command InventoryActionChangedCommand { get; private set; }

        /// <summary>
        /// Swaps the shown panel to match SelectedInventoryAction. The old panel is captured before
        /// SelectedInventoryActionControl is overwritten, because after that its DataContext can no
        /// longer be reached. Panels are notified only when the page is on screen and only when the
        /// panel really changes.
        /// </summary>
        private void OnInventoryActionChangedCommand(SelectionChangedEventArgs e)
        {
            INavigationAware oldNavigationAware = null;
            if (_onScreen)
            {
                var oldControl = SelectedInventoryActionControl;
                if (oldControl != null)
                {
                    var dataContextNavigationAware =
                        oldControl.DataContext as INavigationAware;
                    // Excluding this stops the host from being handed its own navigation calls.
                    if (dataContextNavigationAware != null && dataContextNavigationAware != this)
                    {
                        oldNavigationAware = dataContextNavigationAware;
                    }
                }
            }

            var action = SelectedInventoryAction;
            if (action != null)
            {
                // If the view controller returns no control, an empty one is used instead. This
                // method leaves the DataContext unset for any action the switch below does not
                // list.
                var selectedActionControl = _inventoryViewController.GetInventoryControl(action.Action) ?? new UserControl();

                if (selectedActionControl != null)
                {
                    // Example: for InventoryActionType.OutgoingStock the control is bound to
                    // OutgoingStockViewModel, which then becomes newNavigationAware further down.
                    switch (action.Action)
                    {
                        case InventoryActionType.IncomingStock:
                            selectedActionControl.DataContext = IncomingStockViewModel;
                            break;
                        case InventoryActionType.IncomingTransportTasks:
                            selectedActionControl.DataContext =
                                IncomingTransportTasksViewModel;
                            break;
                        case InventoryActionType.OutgoingStock:
                            selectedActionControl.DataContext = OutgoingStockViewModel;
                            break;
                        case InventoryActionType.AddTransportTask:
                            selectedActionControl.DataContext = AddTransportTaskViewModel;
                            break;
                        case InventoryActionType.PlannedIncomingTasks:
                            selectedActionControl.DataContext = PlannedIncomingTasksViewModel;
                            break;
                        case InventoryActionType.UnplannedOutgoingStock:
                            selectedActionControl.DataContext = UnplannedOutgoingStockViewModel;
                            break;
                        case InventoryActionType.UnplannedIncomingStock:
                            selectedActionControl.DataContext = UnplannedIncomingStockViewModel;
                            break;
                    }
                }

                SelectedInventoryActionControl = selectedActionControl;

                // Raised before the panel navigation calls. Handlers see the new control, but the
                // new panel has not yet received OnNavigatedTo.
                if (!_supressActionSelectedEvent && ActionSelected != null)
                {
                    ActionSelected(this, EventArgs.Empty);
                }

                if (_onScreen)
                {
                    var newNavigationAware = SelectedInventoryActionControl.DataContext as INavigationAware;
                    // Example: switching from IncomingStock to OutgoingStock sends OnNavigatedFrom
                    // to the incoming panel with its stored dictionary, then OnNavigatedTo to the
                    // outgoing panel. Choosing an action bound to the same view model sends
                    // neither call.
                    if (newNavigationAware != null && newNavigationAware != this && oldNavigationAware != newNavigationAware)
                    {
                        if (oldNavigationAware != null)
                        {
                            oldNavigationAware.OnNavigatedFrom(_navigationEventArgs,
                                GetState(oldNavigationAware));
                        }

                        // A panel reached by switching gets its stored dictionary, the same one
                        // it saved into when last left.
                        newNavigationAware.OnNavigatedTo(_navigationEventArgs,
                            GetState(newNavigationAware));
                    }
                }
            }
            else
            {
                // With no action selected, an empty control clears the display. The previous panel
                // gets no OnNavigatedFrom on this path.
                SelectedInventoryActionControl = new UserControl();
            }
        }

        /// <summary>
        /// Creates and stores the dictionary the first time a type is asked for, so later calls for
        /// the same type return that same instance. Two panels of one type would share an entry.
        /// </summary>
        private Dictionary<string, object> GetState(object viewModel)
        {
            var key = viewModel == null ? string.Empty : viewModel.GetType().FullName;
            Dictionary<string, object> dictionary;
            if (!_state.TryGetValue(key, out dictionary))
            {
                dictionary = new Dictionary<string, object>();
                _state[key] = dictionary;
            }

            return dictionary;
        }

        /// <summary>
        /// Returns true for a null argument. Otherwise it returns _navigationEnabled, which its
        /// readonly initializer fixes at true, so every call returns true.
        /// </summary>
        private bool CanSwitchStockMoveAction(object action)
        {
            if (action == null)
            {
                return true;
            }

            return _navigationEnabled;
        }

        /// <summary>
        /// _navigationEventArgs and _onScreen are set before the command runs, so the switch can
        /// forward OnNavigatedTo to the chosen panel.
        /// </summary>
        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            _navParam = NavigationParameter<InventoryNavParam>.FromNavigationParameter(e.Parameter);

            _navigationEventArgs = e;

            // Copies the controller's actions into a new list.
            var inventoryActions =
                new List<StockMoveActionFeature>(_appFeatureController.GetInventoryActions());
            InventoryActions = inventoryActions;

            _onScreen = true;
            // A panel still bound from an earlier visit gets OnNavigatedTo here. The later command
            // run then sees it as both old and new panel and does not notify it again.
            if (SelectedInventoryActionControl != null)
            {
                var dataContextNavigationAware = SelectedInventoryActionControl.DataContext as INavigationAware;
                if (dataContextNavigationAware != null && dataContextNavigationAware != this)
                {
                    dataContextNavigationAware.OnNavigatedTo(_navigationEventArgs,
                        GetState(dataContextNavigationAware));
                }
            }

            // When a parameter is passed, the command runs here and again below. The second run
            // finds the same panel as old and new, so it only rebinds the control and raises
            // ActionSelected a second time.
            if (e.Parameter != null)
            {
                _navParam = NavigationParameter<InventoryNavParam>.FromNavigationParameter(e.Parameter);
                if (SelectedInventoryAction == null)
                {
                    SelectedInventoryAction = InventoryActions.FirstOrDefault();
                }

                InventoryActionChangedCommand.Execute(null);
            }

            // Falls back to the first action. With an empty list the selection stays null, and the
            // command shows an empty control.
            if (SelectedInventoryAction == null)
            {
                SelectedInventoryAction = InventoryActions.FirstOrDefault();
            }

            InventoryActionChangedCommand.Execute(null);
        }

        /// <summary>
        /// Clears _onScreen first, then passes the caller's arguments to the panel on show. After
        /// this, switches only rebind the control until the next OnNavigatedTo.
        /// </summary>
        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            _onScreen = false;
            if (SelectedInventoryActionControl != null)
            {
                var dataContextNavigationAware = SelectedInventoryActionControl.DataContext as INavigationAware;
                if (dataContextNavigationAware != null && dataContextNavigationAware != this)
                {
                    // Forwards the panel's dictionary from GetState, the same one OnNavigatedTo
                    // later hands back.
                    dataContextNavigationAware.OnNavigatedFrom(e, GetState(dataContextNavigationAware));
                }
            }
        }
    }
}
