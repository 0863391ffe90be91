/*
 * Runs the object detail screen's action picker: it loads the actions available for an object,
 * keeps one selected, and shows a panel control whose DataContext is the matching child view model
 * injected through the constructor. Page navigation reaches OnNavigatedTo, which reads the object
 * parameter and calls UpdateActionsAsync to refresh the list and restore or force a selection.
 * Selection changes then run OnObjectActionChangedCommand, which swaps the panel. The page's
 * navigation calls are forwarded to the shown panel's view model, and switching panels while on
 * screen sends the old one OnNavigatedFrom and the new one OnNavigatedTo, using per-type state
 * dictionaries kept in _state.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;
using WelriVio.Framework.UI.Observables;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    /// <summary>
    /// Exposes the selectable actions and the shown panel as bindable properties; the child view
    /// models are fixed at construction and reused each time their action is chosen.
    /// </summary>
    public class ObjectDetailActionSelectionViewModel : EditingViewModel, IObjectDetailActionSelectionViewModel
    {
        private readonly IAppNavigationService _appNavigationService;
        private readonly IAppFeatureController _appFeatureController;
        private readonly IObjectViewController _objectViewController;
        /// <summary>
        /// True from OnNavigatedTo until OnNavigatedFrom; panel view models are only told about a
        /// switch while this is set, so changes made off screen send no navigation calls.
        /// </summary>
        private bool _onScreen = false;

        /// <summary>
        /// Set while UpdateActionsAsync refreshes the list without a forced action, so any action
        /// change handled during that refresh does not raise ActionSelected; a forced action leaves
        /// it false.
        /// </summary>
        private bool _supressActionSelectedEvent = false;

        /// <summary>
        /// Last object parameter received on navigation; its contract and code feed the action
        /// lookup and the new work order navigation, so both need an earlier navigation with a
        /// non-null parameter.
        /// </summary>
        ObjectNavParam _view;

        public IObjectSparesViewModel ObjectSparesUserControlViewModel
        {
            get => _objectSparesUserControlViewModel;
            set
            {
                if (_objectSparesUserControlViewModel != value)
                {
                    _objectSparesUserControlViewModel = value;
                    SetProperty(ref _objectSparesUserControlViewModel, value);
                }
            }
        }

        public IObjectTypeDesignationViewModel ObjectTypeDesignationUserControlViewModel
        {
            get => _objectTypeDesignationUserControlViewModel;
            set
            {
                if (_objectTypeDesignationUserControlViewModel != value)
                {
                    _objectTypeDesignationUserControlViewModel = value;
                    SetProperty(ref _objectTypeDesignationUserControlViewModel, value);
                }
            }
        }

        public IObjectTechnicalDataViewModel TechnicalDataUserControlViewModel
        {
            get => _technicalDataUserControlViewModel;
            set
            {
                if (_technicalDataUserControlViewModel != value)
                {
                    _technicalDataUserControlViewModel = value;
                    SetProperty(ref _technicalDataUserControlViewModel, value);
                }
            }
        }


        public IMeasurementViewModel MeasurementViewModel
        {
            get => _measurementViewModel;
            set
            {
                if (_measurementViewModel != value)
                {
                    _measurementViewModel = value;
                    SetProperty(ref _measurementViewModel, value);
                }
            }
        }

        public IObjectStructureViewModel ObjectStructureViewModel
        {
            get => _objectStructureViewModel;
            set
            {
                if (_objectStructureViewModel != value)
                {
                    _objectStructureViewModel = value;
                    SetProperty(ref _objectStructureViewModel, value);
                }
            }
        }

		private IObjectQuestionnaireViewModel _objectQuestionnaireViewModel;

        public IObjectQuestionnaireViewModel ObjectQuestionnaireViewModel
        {
            get => _objectQuestionnaireViewModel;
            set
            {
                SetProperty(ref _objectQuestionnaireViewModel, value);
            }
        }

        /// <summary>
        /// The panel shown for the selected action; its DataContext decides which child view model
        /// receives forwarded navigation calls.
        /// </summary>
        private UserControl _selectedObjectActionControl;

        public UserControl SelectedObjectActionControl
        {
            get => _selectedObjectActionControl;
            set { SetProperty(ref _selectedObjectActionControl, value); }
        }

        private IList<ObjectActionFeature> _objectActions;
        private IObjectSparesViewModel _objectSparesUserControlViewModel;
        private IObjectTypeDesignationViewModel _objectTypeDesignationUserControlViewModel;
        private IObjectTechnicalDataViewModel _technicalDataUserControlViewModel;
        private IMeasurementViewModel _measurementViewModel;
        private IObjectStructureViewModel _objectStructureViewModel;

        private ObjectActionFeature _selectedObjectAction;
	    private readonly List<INavigationAware> _navigationListeners = new List<INavigationAware>();
        private readonly bool _navigationEnabled = true;

        /// <summary>
        /// Event args of the latest OnNavigatedTo, reused when a panel is switched in later or the
        /// page is left.
        /// </summary>
        private NavigationEventArgs _navigationEventArgs;
        /// <summary>
        /// Per view-model state, keyed by the type's full name and filled by GetState.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _state = new Dictionary<string, Dictionary<string, object>>();

        public IList<ObjectActionFeature> ObjectActions
        {
            get => _objectActions;
            set { SetProperty(ref _objectActions, value); }
        }

        public ObjectActionFeature SelectedObjectAction
        {
            get => _selectedObjectAction;
            set { SetProperty(ref _selectedObjectAction, value); }
        }

        public Command ObjectActionChangedCommand { get; private set; }

        /// <summary>
        /// Raised after a new panel is set, unless suppressed during a list refresh; not raised for
        /// NewWorkOrder or a cleared selection.
        /// </summary>
        public event EventHandler ActionSelected;

        public ObjectDetailActionSelectionViewModel(IAppFeatureController appFeatureController,
            IObjectSparesViewModel objectSparesUserControlViewModel,
            IObjectTypeDesignationViewModel objectTypeDesignationUserControlViewModel,
            IObjectTechnicalDataViewModel technicalDataUserControlViewModel,
            IMeasurementViewModel measurementViewModel,
            IObjectViewController objectViewController,
            IObjectStructureViewModel objectStructureViewModel,
            IObjectQuestionnaireViewModel objectQuestionnaireViewModel,
            IAppNavigationService appNavigationService,
            IEventAggregator eventAggregator)
            : base(eventAggregator)
        {

            EditingGroup = "WorkTask";
            ObjectActions = new List<ObjectActionFeature>();
            // Switching is gated by CanSwitchObjectAction, which allows a null argument, or any
            // argument while navigation is enabled.
            ObjectActionChangedCommand = Command.FromMethod<SelectionChangedEventArgs>(OnObjectActionChangedCommand, CanSwitchObjectAction);

            _appFeatureController = appFeatureController;
            _appNavigationService = appNavigationService;
            _objectSparesUserControlViewModel = objectSparesUserControlViewModel;
            _navigationListeners.Add(ObjectSparesUserControlViewModel);
            _objectTypeDesignationUserControlViewModel = objectTypeDesignationUserControlViewModel;
            _navigationListeners.Add(ObjectTypeDesignationUserControlViewModel);
            _technicalDataUserControlViewModel = technicalDataUserControlViewModel;
            _navigationListeners.Add(TechnicalDataUserControlViewModel);
            _measurementViewModel = measurementViewModel;
            _navigationListeners.Add(MeasurementViewModel);
            _objectStructureViewModel = objectStructureViewModel;
            _navigationListeners.Add(ObjectStructureViewModel);
            _objectQuestionnaireViewModel = objectQuestionnaireViewModel;
            _navigationListeners.Add(ObjectQuestionnaireViewModel);

            _objectViewController = objectViewController;
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            _onScreen = true;
            _navigationEventArgs = e;

            // A panel chosen before leaving the page is shown again, so its view model must hear
            // about it; the host itself is skipped, since calling its own OnNavigatedTo here would
            // recurse.
            if (SelectedObjectActionControl != null)
            {
                var dataContext = SelectedObjectActionControl.DataContext as INavigationAware;
                if (dataContext != null && dataContext != this)
                {
                    // On return to the page the current panel is told it is shown again. It gets
                    // the page's event args and its own cached state, not the page state.
                    dataContext.OnNavigatedTo(e, GetState(dataContext));
                }
            }

            // Without a parameter the existing list and selection stay as they are. A parameter
            // with a MeasurementValueSeq forces the Measurements action; otherwise the previous
            // choice is restored.
            if (e.Parameter != null)
            {
                _view = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);
                await UpdateActionsAsync(_view.MeasurementValueSeq != null ? ObjectActionType.Measurements : (ObjectActionType?)null);
            }
        }

        /// <summary>
        /// Forwards leaving to the shown panel with the args saved on arrival and the page's own
        /// state dictionary, not the cached per-type state used on arrival and on switching.
        /// </summary>
        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            _onScreen = false;
            if (SelectedObjectActionControl != null)
            {
                var dataContext = SelectedObjectActionControl.DataContext as INavigationAware;
                if (dataContext != null && dataContext != this)
                {
                    dataContext.OnNavigatedFrom(_navigationEventArgs, state);
                }
            }
        }

        private void OnObjectActionChangedCommand(SelectionChangedEventArgs e)
        {
            // Captured before the control is replaced, because afterwards
            // SelectedObjectActionControl points at the new panel and the old view model can no
            // longer be reached.
            INavigationAware oldDataContext = null;
            if (_onScreen && SelectedObjectActionControl != null)
            {
                var target = SelectedObjectActionControl.DataContext as INavigationAware;
                if (target != null && target != this)
                {
                    oldDataContext = target;
                }
            }
            var obj = SelectedObjectAction;
            if (obj != null)
            {
                // The controller supplies the view for the action; a new empty UserControl is used
                // when it returns null, and the switch then attaches the matching child view model
                // as DataContext.
                var control = _objectViewController.GetObjectControl(obj.Action) ?? new UserControl();
                if (control != null)
                {
                    switch (obj.Action)
                    {
                        case ObjectActionType.Measurements:
                            control.DataContext = MeasurementViewModel;
                            break;
                        case ObjectActionType.Spares:
                            control.DataContext = ObjectSparesUserControlViewModel;
                            break;
                        case ObjectActionType.TypeDesignation:
                            control.DataContext = ObjectTypeDesignationUserControlViewModel;
                            break;
                        case ObjectActionType.TechnicalData:
                            control.DataContext = TechnicalDataUserControlViewModel;
                            break;
                        case ObjectActionType.Structure:
                            control.DataContext = ObjectStructureViewModel;
                            break;
                        case ObjectActionType.Questionnaires:
                            control.DataContext = ObjectQuestionnaireViewModel;
                            break;
                        // NewWorkOrder opens a separate page instead of a panel, so it returns
                        // before the shown control, ActionSelected or any panel navigation call
                        // changes.
                        case ObjectActionType.NewWorkOrder:
                            _appNavigationService.NavigateToNewWork(ObjectNavParam.FromObject(_view.MchContract, _view.MchCode));
                            return;
                    }
                }
                SelectedObjectActionControl = control;
                if (!_supressActionSelectedEvent)
                {
                    if (ActionSelected != null)
                    {
                        ActionSelected(this, EventArgs.Empty);
                    }
                }

                // Only a real change of view model triggers calls: choosing Spares while
                // Measurements is shown sends MeasurementViewModel OnNavigatedFrom with its cached
                // state, then ObjectSparesUserControlViewModel OnNavigatedTo with the saved args
                // and no state; picking the same view model again sends neither.
                if (_onScreen)
                {
                    var target = SelectedObjectActionControl.DataContext as INavigationAware;

                    if (target != null && target != this && oldDataContext != target)
                    {
                        if (oldDataContext != null)
                        {
                            oldDataContext.OnNavigatedFrom(_navigationEventArgs, GetState(oldDataContext));
                        }
                        target.OnNavigatedTo(_navigationEventArgs, null);
                    }
                }
            }
            else
            {
                // A cleared selection shows an empty control and sends no navigation calls.
                SelectedObjectActionControl = new UserControl();
            }
        }

        /// <summary>
        /// Returns the dictionary kept for the argument's runtime type, creating and storing an
        /// empty one on first use; two instances of the same type share one dictionary, and later
        /// calls return that same dictionary.
        /// </summary>
        private Dictionary<string, object> GetState(object viewModel)
        {
            var key = viewModel == null ? string.Empty : viewModel.GetType().FullName;
            Dictionary<string, object> state;
            if (!_state.TryGetValue(key, out state))
            {
                state = new Dictionary<string, object>();
                _state[key] = state;
            }
            return state;
        }

        private bool CanSwitchObjectAction(object action)
        {
	        // A null argument is allowed outright; otherwise the result follows
	        // _navigationEnabled.
	        return action == null || _navigationEnabled;
        }

        /// <summary>
        /// Refreshes the action list for the current object and reselects by Action value rather
        /// than by instance. With Spares selected and nothing forced, the new list's Spares entry
        /// is selected, or null if the list has none; with nothing selected the first entry is
        /// taken; a forced Measurements wins over the previous choice.
        /// </summary>
        private async Task UpdateActionsAsync(ObjectActionType? forceActionSelection)
        {
            _supressActionSelectedEvent = forceActionSelection == null;
            var previousSelection = SelectedObjectAction != null
                                        ? (ObjectActionType?)SelectedObjectAction.Action
                                        : null;
            if (forceActionSelection != null)
            {
                previousSelection = forceActionSelection;
            }

            // The controller's result is copied into a new list, so ObjectActions always receives
            // a fresh reference.
            var list = new List<ObjectActionFeature>(await _appFeatureController.GetObjectActionsAsync(_view.MchContract, _view.MchCode));
            ObjectActions = list;

            SelectedObjectAction = !previousSelection.HasValue ? ObjectActions.FirstOrDefault() : ObjectActions.FirstOrDefault(x => x.Action == previousSelection.Value);
            // Cleared only after the selection is assigned, so the suppression covers that
            // assignment.
            _supressActionSelectedEvent = false;
        }
    }
}
