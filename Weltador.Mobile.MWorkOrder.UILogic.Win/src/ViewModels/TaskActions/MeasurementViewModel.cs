/*
 * Drives a measurement-entry page for one equipment object, with a parameter list (ListData), a
 * list of that parameter's recorded measurements (ListData2) and an entry form (FormData).
 * Navigation, a task-step selection or a work-task change resolves an ObjectNavParam into _view,
 * and LoadData turns it into an equipment object. LoadData then loads all of the object's
 * measurements into ListData2 and builds the test-point filters. Selecting a test point rebuilds
 * the parameter list, selecting a parameter refills ListData2.Items for it, and OnNewCommand
 * either loads a blank measurement into the form or clears the measurement selection. User-caused
 * measurement changes published through DataChangedEvent reload the measurements while the page is
 * subscribed, which is between OnNavigatedTo and OnNavigatedFrom.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Forms;
using WelriVio.UI;
using WelriVio.UI.Charts;
using WelriVio.Utility;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Popups;
using Windows.UI.Xaml.Navigation;
using NavigationMode = Windows.UI.Xaml.Navigation.NavigationMode;
using WelriVio.UI.Lists;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    /// <summary>
    /// The first list type pair is the parameter list (ListData of ObjectParameterSummary) and the
    /// second is the measurement list (ListData2 of MeasurementSummary); FormData is the
    /// MeasurementFormData that loads, edits and saves one measurement.
    /// </summary>
    public class MeasurementViewModel
        : FormWithTwoListViewModel<MeasurementFormData, ParameterMeasurementListData, ObjectParameterSummary, MeasurementListData, MeasurementSummary>,
            IMeasurementViewModel, INavigationAware, IActionNavigationAware
    {
        #region Private Fields

        private readonly IDataHandler _data;
        private readonly IMeasurementsHandler _measurementHandler;
        private readonly IMeasurementPopup _measurementPopup;
        /// <summary>
        /// Equipment object resolved by LoadData; it stays null when both lookups fail, and then no
        /// test points or parameters are loaded.
        /// </summary>
        private EquipmentObjectRow _equipmentObject;
        /// <summary>
        /// Current navigation target; it keeps its previous value whenever a new navigation, task
        /// change or task step supplies no replacement.
        /// </summary>
        private ObjectNavParam _view;
        /// <summary>
        /// Set by task-step navigation and cleared in OnActionNavigatedFrom.
        /// </summary>
        private JtTaskStepRow _selectedTaskStepRow;

        /// <summary>
        /// Test-point choices hold a test point id, "*" for parameters without a test point, or
        /// null for the show-all entry.
        /// </summary>
        private ObservableCollection<SelectableItem<string>> _testPointFilters;
        private SelectableItem<string> _selectedTestPointFilter;
        private ObservableCollection<SelectableItem<MeasurementFilter>> _filters;
        private SelectableItem<MeasurementFilter> _selectedFilter;

        private string _parameterMeterId;
        private bool _canSelectTestPoint;
        /// <summary>
        /// Newest recorded or calculated reading that has a meter id for the selected parameter; it
        /// is handed to the meter setup popup.
        /// </summary>
        private MobileObjectMeasurementRow _parameterMeter;
        private bool _disableMeterOperation;
        private LineChartModel _chartModel;

        /// <summary>
        /// The three toolbar actions are kept in fields so that their labels and visibility can
        /// change after they are added to Actions.
        /// </summary>
        private FormDataAction _markAsIncorrectButton;
        private FormDataAction _meterSetupEditButton;
        private FormDataAction _changeMeterRolloverButton;

        #endregion Private Fields

        #region Properties

        public ObservableCollection<SelectableItem<string>> TestPointFilters
        {
            get => _testPointFilters;
            set
            {
                if (_testPointFilters != value)
                {
                    _testPointFilters = value;
                    OnPropertyChanged(() => TestPointFilters);
                }
            }
        }

        /// <summary>
        /// Every change of value immediately rebuilds the parameter list. The handler is async
        /// void, so the setter returns before the rebuild has finished.
        /// </summary>
        public SelectableItem<string> SelectedTestPointFilter
        {
            get => _selectedTestPointFilter;
            set
            {
                if (_selectedTestPointFilter != value)
                {
                    _selectedTestPointFilter = value;
                    OnPropertyChanged(() => SelectedTestPointFilter);
                    OnMeasurementTestPointSelectionChangedCommand();
                }
            }
        }

        public ObservableCollection<SelectableItem<MeasurementFilter>> Filters
        {
            get => _filters;
            set
            {
                if (_filters != value)
                {
                    _filters = value;
                    OnPropertyChanged(() => Filters);
                }
            }
        }

        /// <summary>
        /// Setting this only changes the selection; the list filter predicate is applied by
        /// MeasurementFilterSelectionChangedCommand.
        /// </summary>
        public SelectableItem<MeasurementFilter> SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                if (_selectedFilter != value)
                {
                    _selectedFilter = value;
                    OnPropertyChanged(() => SelectedFilter);
                }
            }
        }

        /// <summary>
        /// Forwards the id to the form's meter setup when a form exists. No PropertyChanged is
        /// raised, so bindings do not see the change.
        /// </summary>
        public string ParameterMeterId
        {
            get => _parameterMeterId;
            set
            {
                if (_parameterMeterId != value)
                {
                    _parameterMeterId = value;
                    if (FormData != null)
                    {
                        FormData.SetOnMeterSetupMeterId(_parameterMeterId);
                    }
                }
            }
        }

        public bool CanSelectTestPoint
        {
            get => _canSelectTestPoint;
            set
            {
                if (_canSelectTestPoint != value)
                {
                    _canSelectTestPoint = value;
                    OnPropertyChanged(() => CanSelectTestPoint);
                }
            }
        }

        public MobileObjectMeasurementRow ParameterMeter
        {
            get => _parameterMeter;
            set
            {
                if (_parameterMeter != value)
                {
                    _parameterMeter = value;
                }
            }
        }

        public bool DisableMeterOperation
        {
            get => _disableMeterOperation;
            set
            {
                if (_disableMeterOperation != value)
                {
                    _disableMeterOperation = value;
                    OnPropertyChanged(() => DisableMeterOperation);
                }
            }
        }

        public LineChartModel ChartModel
        {
            get => _chartModel;
            set
            {
                if (_chartModel != value)
                {
                    _chartModel = value;
                    OnPropertyChanged(() => ChartModel);
                }
            }
        }

        /// <summary>
        /// The selection-changed commands are synchronous wrappers; the meter commands run async
        /// handlers.
        /// </summary>
        public ICommand MeasurementTestPointSelectionChangedCommand { get; private set; }
        public ICommand MeasurementFilterSelectionChangedCommand { get; private set; }
        public Command MeterSetupEditCommand { get; private set; }
        public Command ChangeMeterRolloverCommand { get; private set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// The base class receives the form, both lists, the task context and the event aggregator;
        /// the three handlers are kept for data lookups, preliminary-reading updates and popups.
        /// </summary>
        public MeasurementViewModel(
           MeasurementFormData formData,
           ParameterMeasurementListData parameterMeasurementListData,
           MeasurementListData listData,
           IWorkTaskContext workTaskContext,
           IEventAggregator eventAggregator,
           IDataHandler dataHandler,
           IMeasurementsHandler measurementHandler,
           IMeasurementPopup measurementPopup) : base(
               formData,
               parameterMeasurementListData,
               listData,
               workTaskContext,
               eventAggregator)
        {
            _data = dataHandler;
            _measurementHandler = measurementHandler;
            _measurementPopup = measurementPopup;

            // Gives the measurement list access to the form it feeds.
            ListData2.RelatedFormData = FormData;
            MeasurementTestPointSelectionChangedCommand = Command.FromMethod(OnMeasurementTestPointSelectionChangedCommand);
            MeasurementFilterSelectionChangedCommand = Command.FromMethod(OnMeasurementFilterSelectionChangedCommand);
            MeterSetupEditCommand = Command.FromAsyncMethod(OnMeterSetupEditCommand);
            ChangeMeterRolloverCommand = Command.FromAsyncMethod(OnChangeMeterRolloverCommand);

            _markAsIncorrectButton = new FormDataAction(Localisation.Properties.Resources.MarkAsIncorrect, Windows.UI.Xaml.Controls.Symbol.Edit, FormData.MarkAsIncorrectCommand);
            _meterSetupEditButton = new FormDataAction(Localisation.Properties.Resources.MeterChange, Windows.UI.Xaml.Controls.Symbol.SwitchApps, MeterSetupEditCommand);
            _changeMeterRolloverButton = new FormDataAction(Localisation.Properties.Resources.ChangeMeterRollover, Windows.UI.Xaml.Controls.Symbol.Rename, ChangeMeterRolloverCommand);

            // Added in this order, so the toolbar shows mark-as-incorrect, then meter setup or
            // change, then rollover; visibility is set later by UpdateActionButtonStates.
            Actions.Add(_markAsIncorrectButton);
            Actions.Add(_meterSetupEditButton);
            Actions.Add(_changeMeterRolloverButton);
        }

        #endregion Constructor

        #region Command Methods

        /// <summary>
        /// Rebuilds the parameter list for the selected test point with one summary per object
        /// parameter, each carrying that parameter's latest measurement. Afterwards it selects a
        /// parameter, either the first one or the one that owns the measurement named in the
        /// navigation target.
        /// </summary>
        private async void OnMeasurementTestPointSelectionChangedCommand()
        {
            // The deferral spans the awaited lookups, so the view refreshes once after all
            // summaries are added.
            using (ListData.Items.DeferRefresh())
            {
                ListData.Items.Clear();

                // With no equipment object or no test point selected, the list is left empty.
                if (_equipmentObject != null && SelectedTestPointFilter != null)
                {
                    string equipmentObjectTestPointId = SelectedTestPointFilter.Value;
                    foreach (ObjParameter objParam in await _data.GetObjectsParametersAsync(_equipmentObject.Contract, _equipmentObject.MchCode, equipmentObjectTestPointId))
                    {
                        // Measurements with a negative ValuesSeq that belong to this parameter and
                        // test point; a parameter without a test point matches the "*" test point
                        // id. They are sorted newest first, with ties broken by ascending
                        // ValuesSeq.
                        List<MobileObjectMeasurementRow> measurementsWithoutMeterId = ListData2.Measurements
                            .Where(x => x.Measurement.TestPointId == (objParam.TestPoint == null ? "*" : objParam.TestPoint.TestPointId)
                                  && x.Measurement.ParameterCode == objParam.ObjParam.ParameterCode
                                  && x.Measurement.ValuesSeq < 0)
                            .OrderByDescending(x => x.Measurement.RegDate)
                            .ThenBy(x => x.Measurement.ValuesSeq)
                            .Select(x => x.Measurement)
                            .ToList();
                        // Same match for a positive ValuesSeq, with ties broken by descending
                        // ValuesSeq; a ValuesSeq of 0 falls into neither list.
                        List<MobileObjectMeasurementRow> measurementsWithMeterId = ListData2.Measurements
                            .Where(x => x.Measurement.TestPointId == (objParam.TestPoint == null ? "*" : objParam.TestPoint.TestPointId)
                                  && x.Measurement.ParameterCode == objParam.ObjParam.ParameterCode
                                  && x.Measurement.ValuesSeq > 0)
                            .OrderByDescending(x => x.Measurement.RegDate)
                            .ThenByDescending(x => x.Measurement.ValuesSeq)
                            .Select(x => x.Measurement)
                            .ToList();

                        // The positive list comes first, so the summary gets the newest
                        // positive-sequence measurement when one exists. For example, with
                        // sequences 4 and 7 and -2, it gets the newest of 4 and 7; with only -2
                        // and -5, it gets the newest of those.
                        var firstMeasurement = measurementsWithMeterId.Union(measurementsWithoutMeterId).FirstOrDefault();
                        ListData.Items.Add(new ObjectParameterSummary(objParam.TestPoint, objParam.ObjParam, objParam.Param, firstMeasurement));
                    }
                }
            }

            // Without a requested measurement sequence, the first parameter is selected and
            // nothing else is preselected.
            if (_view.MeasurementValueSeq == null)
            {
                ListData.SelectedItem = ListData.Items.FirstOrDefault();
                return;
            }

            // For each loaded measurement whose ValuesSeq equals the requested one, it selects a
            // parameter with the same code and that measurement. When several parameters match,
            // the last one visited stays selected.
            foreach (MeasurementSummary measurement in ListData2.Measurements)
            {
                if (_view.MeasurementValueSeq == measurement.Measurement.ValuesSeq)
                {
                    foreach (ObjectParameterSummary @in in ListData.Items.Where(param => measurement.Measurement.ParameterCode == param.Parameter.ParameterCode))
                    {
                        ListData.SelectedItem = @in;
                        ListData2.SelectedItem = measurement;
                    }
                }
            }
        }

        /// <summary>
        /// Refills ListData2.Items with the selected parameter's measurements, updates the form and
        /// the meter state, and finally runs OnNewCommand.
        /// </summary>
        private void OnParameterSelectionChangedCommand()
        {
            if (ListData.SelectedItem != null)
            {
                // Logic to change selected parameter, also reloads meter setup data based on selected one, incase there are changes happened in meter setup form.
                var parameterCode = ListData.SelectedItem.Parameter?.ParameterCode ?? ListData.SelectedItem.ObjParameter.ParameterCode;
                // Here measurements are matched by TestPntSeq, falling back to the object
                // parameter's value when the summary has no test point.
                var testPntSeq = ListData.SelectedItem.TestPoint?.TestPntSeq ?? ListData.SelectedItem.ObjParameter.TestPntSeq;
                List<MeasurementSummary> measurements = ListData2.Measurements
                    .Where(m => m.Measurement.ParameterCode == parameterCode
                                && m.Measurement.TestPntSeq == testPntSeq
                                && m.Measurement.ValuesSeq < 0)
                    .OrderByDescending(m => m.Measurement.RegDate)
                    .ThenBy(m => m.Measurement.ValuesSeq)
                    .ToList();

                List<MeasurementSummary> measurements1 = ListData2.Measurements
                    .Where(m => m.Measurement.ParameterCode == parameterCode
                                && m.Measurement.TestPntSeq == testPntSeq
                                && m.Measurement.ValuesSeq > 0)
                    .OrderByDescending(m => m.Measurement.RegDate)
                    .ThenByDescending(m => m.Measurement.ValuesSeq)
                    .ToList();

                // In this list the negative-sequence measurements come before the positive ones,
                // which is the reverse of the order used for the summary's latest measurement.
                var union = measurements.Union(measurements1).ToArray();

                using (ListData2.Items.DeferRefresh())
                {
                    ListData2.Items.Clear();
                    foreach (MeasurementSummary measurement in union)
                    {
                        ListData2.Items.Add(measurement);
                    }
                }
                // The form receives the full measurement set, not only the filtered items,
                // together with the selected parameter.
                FormData.SetCurrentMeasurementData(ListData2.Measurements, ListData.SelectedItem.Parameter);
                SetupParamerterChangeMeter(union, ListData.SelectedItem.Parameter);
            }
            else
            {
                // With no parameter selected, only the button visibility is refreshed; the meter
                // id and label keep their previous values.
                UpdateActionButtonStates();
            }

            // Runs in both branches, so the form is reset or reloaded after every parameter
            // change.
            OnNewCommand();
        }


        /// <summary>
        /// Works out the current meter for the selected parameter and the label of the meter
        /// action. The second argument is not read.
        /// </summary>
        private void SetupParamerterChangeMeter(IEnumerable<MeasurementSummary> measurements, MeasurementParameterRow selectedMeasurementParameter)
        {
            // The newest recorded or calculated reading with a meter id becomes ParameterMeter;
            // when there is none, both ParameterMeter and ParameterMeterId become null.
            var measurement = measurements.Where(x => x.Measurement.MeterId != null && (x.Measurement.MeasurementType == MeasurementType.RecordedReading || x.Measurement.MeasurementType == MeasurementType.Calculated)).OrderByDescending(x => x.Measurement.RegDate).Select(x => x.Measurement).FirstOrDefault();
            ParameterMeter = measurement;
            ParameterMeterId = measurement?.MeterId;

            // Looks for any recorded reading or any measurement with a meter id; finding none
            // means no meter has been set up yet.
            MeasurementSummary firstMeasurement = measurements.FirstOrDefault(x => x.Measurement.MeasurementType == MeasurementType.RecordedReading || x.Measurement.MeterId != null);
            if (FormData.CanSetupEditMeter)
            {
                _meterSetupEditButton.Label = Localisation.Properties.Resources.MeterChange;
            }

            // This check runs after the MeterChange check, so an empty history always shows
            // MeterSetup. When CanSetupEditMeter is false and a history exists, the label keeps
            // whatever it had before.
            if (firstMeasurement == null)
            {
                _meterSetupEditButton.Label = Localisation.Properties.Resources.MeterSetup;
            }

            UpdateActionButtonStates();
        }

        /// <summary>
        /// Visibility comes entirely from the form's current flags, so this has to run again after
        /// the form loads or saves.
        /// </summary>
        private void UpdateActionButtonStates()
        {
            _changeMeterRolloverButton.IsVisible = FormData.CanChangeMeterRollover;
            _meterSetupEditButton.IsVisible = FormData.CanSetupEditMeter;
            _markAsIncorrectButton.IsVisible = FormData.ShowMarkAsIncorrect;
        }

        /// <summary>
        /// Replaces the parameter list's filter predicate. A null selection or an unknown value
        /// shows every parameter.
        /// </summary>
        private void OnMeasurementFilterSelectionChangedCommand()
        {
            if (SelectedFilter == null) 
            {
                ListData.Items.Filter = FilterAll;
                return;
            }

            switch (SelectedFilter.Value)
            {
                case MeasurementFilter.Today:
                    ListData.Items.Filter = FilterTodayOnly;
                    break;

                case MeasurementFilter.NotToday:
                    ListData.Items.Filter = FilterNotToday;
                    break;

                case MeasurementFilter.All:
                default:
                    ListData.Items.Filter = FilterAll;
                    break;
            }
        }

        /// <summary>
        /// Blocks meter setup while the previous measurement is preliminary. Otherwise it opens the
        /// setup popup for the selected parameter and then reloads the form.
        /// </summary>
        private async Task OnMeterSetupEditCommand()
        {
            if (FormData.IsPreviousMeasurementPreliminary())
            {
                await ShowDialog(Localisation.Properties.Resources.PleaseProcessPreliminaryReadingFirst);
            }
            else if (ListData.Items != null && ListData.SelectedItem != null)
            {
                // Picks the newest measurement of the selected parameter code that has a measured
                // value, across all test points.
                MeasurementSummary measurement = ListData2.Measurements
                                    .Where(x => x.Measurement.ParameterCode == ListData.SelectedItem.Parameter.ParameterCode && x.Measurement.MeasuredValue.HasValue)
                                    .OrderByDescending(x => x.Measurement.RegDate)
                                    .FirstOrDefault();

                string meterId = await _measurementPopup.ShowMeterSetupEdit(ListData.SelectedItem, measurement, ParameterMeter);

                // An empty or null result from the popup keeps the current meter id.
                if (!string.IsNullOrEmpty(meterId))
                {
                    ParameterMeterId = meterId;
                }

                // The form is reloaded even when the popup returned no meter id.
                await LoadSelectedMeasurementAsync();
            }
        }

        /// <summary>
        /// Opens the rollover popup with the newest measurement of the selected parameter code and
        /// reloads the form afterwards.
        /// </summary>
        private async Task OnChangeMeterRolloverCommand()
        {
            if (ListData.Items != null && ListData.SelectedItem != null)
            {
                MeasurementSummary measurement = ListData2.Measurements.Where(x => x.Measurement.ParameterCode == ListData.SelectedItem.Parameter.ParameterCode)
                                    .OrderByDescending(x => x.Measurement.RegDate)
                                    .FirstOrDefault();

                // Both outcomes reload the form in the same way.
                if (await _measurementPopup.ShowChangeMeterRollover(measurement, ListData.SelectedItem.ObjParameter))
                {
                    await LoadSelectedMeasurementAsync();
                }
                else
                {
                    await LoadSelectedMeasurementAsync();
                }
            }
        }

        /// <summary>
        /// True only when the parameter's latest measurement has a registration date that falls on
        /// today.
        /// </summary>
        private bool FilterTodayOnly(ObjectParameterSummary parameter)
        {
            return parameter.LastMeasurement != null && parameter.LastMeasurement.RegDate.HasValue && parameter.LastMeasurement.RegDate.Value.Date == DateTime.Today;
        }

        /// <summary>
        /// The exact complement of FilterTodayOnly: parameters without a latest measurement or
        /// without a date count as not entered today.
        /// </summary>
        private bool FilterNotToday(ObjectParameterSummary parameter)
        {
            if (parameter.LastMeasurement != null && parameter.LastMeasurement.RegDate.HasValue)
            {
                return parameter.LastMeasurement.RegDate.Value.Date != DateTime.Today;
            }

            return true;
        }

        private bool FilterAll(ObjectParameterSummary parameter)
        {
            return true;
        }

        /// <summary>
        /// Shows a message with an empty title and returns true once the user closes it.
        /// </summary>
        private async Task<bool> ShowDialog(string warning)
        {
            bool warned = false;
            MessageDialog dialog = new MessageDialog(warning, string.Empty);
            await dialog.ShowAsync();
            warned = true;
            return warned;
        }

        #endregion Command Methods

        #region Override Methods

        /// <summary>
        /// The base handling runs first, then the measurement list is rebuilt for the new
        /// parameter.
        /// </summary>
        protected override void ListData_OnItemSelected(ObjectParameterSummary item)
        {
            base.ListData_OnItemSelected(item);
            OnParameterSelectionChangedCommand();
        }

        /// <summary>
        /// The base handling runs first, then the form loads the selected measurement.
        /// </summary>
        protected override void ListData2_OnItemSelected(MeasurementSummary item)
        {
            base.ListData2_OnItemSelected(item);
            OnMeasurementSelectionChanged();
        }

        private async void OnMeasurementSelectionChanged()
        {
            await LoadSelectedMeasurementAsync();

            UpdateActionButtonStates();
        }

        /// <summary>
        /// Resolves the navigation target and loads the page, then subscribes to data changes.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            // A navigation parameter is only read when the page was reached from the object detail
            // page, which is recognised by its full type name.
            if (e.Parameter != null && e.SourcePageType.ToString().Equals("Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails.ObjectDetailPage"))
            {
                _view = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);
            }
            // Falls back to the work task's actual connected object when no target is known, and
            // links the task to the form.
            if (_view == null )
            {
                if (WorkTaskContext?.WorkTask != null)
                {
                    _view = ObjectNavParam.FromTask(WorkTaskContext.WorkTask.JtTask.ActualObjConnLuName, WorkTaskContext.WorkTask.JtTask.ActualObjConnRowkey);
                    FormData.RelatedWorkTask = WorkTaskContext.WorkTask;
                }
            }            

            await LoadData(_view);

            // Subscribes to data changes on every navigation to the page. OnNavigatedFrom unsubscribes.
            // Handlers run on the UI thread because they touch bound lists.
            EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
            // The Unsubscribe just above keeps a single subscription when the page is navigated to
            // again before OnNavigatedFrom has run. The subscription starts only after LoadData
            // has finished.
            EventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged, ThreadOption.UIThread);
        }

        /// <summary>
        /// Re-targets the page at the new work task's connected object and reloads. Without a task,
        /// the previous target is reloaded and the form's task link becomes null.
        /// </summary>
        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);

            if(WorkTaskContext?.WorkTask != null)
            {
                _view = ObjectNavParam.FromTask(WorkTaskContext.WorkTask.JtTask.ActualObjConnLuName, WorkTaskContext.WorkTask.JtTask.ActualObjConnRowkey);
            }

            FormData.RelatedWorkTask = WorkTaskContext?.WorkTask;

            await LoadData(_view);
        }

        /// <summary>
        /// Used when a task step opens the page; only steps connected to an equipment object change
        /// the target. This path does not subscribe to DataChangedEvent.
        /// </summary>
        private async Task LoadFromTaskStepsSelection(JtTaskStepRow selectedTaskStepRow)
        {
            _selectedTaskStepRow = selectedTaskStepRow;
            if (selectedTaskStepRow?.ObjectConnectionLuName == JtConnectedObject.EquipmentObject.ToString())
            {
                _view = ObjectNavParam.FromTask(JtConnectedObject.EquipmentObject.ToString(), selectedTaskStepRow.ObjectConnectionRowkey);
            }
            FormData.RelatedWorkTask = WorkTaskContext?.WorkTask;

            await LoadData(_view);
        }

        #endregion Override Methods

        #region Private Methods

        /// <summary>
        /// Does nothing for a null target. Otherwise it resolves the equipment object, loads its
        /// measurements, rebuilds the filters, selects the first parameter and resets the form.
        /// </summary>
        private async Task LoadData(ObjectNavParam objectNavParam)
        {
            if (objectNavParam != null)
            {
                string sourceConnectionLuName = objectNavParam.SourceConnectionLuName;
                string sourceObjConnRowkey = objectNavParam.SourceObjConnRowkey;
                string testPointId = objectNavParam.TestPointId;
                // Cleared first so that an object from an earlier load cannot survive failed
                // lookups.
                _equipmentObject = null;

                // If the MchCode is not empty, we can show the data quicker
                if (!string.IsNullOrEmpty(objectNavParam.MchContract) && !string.IsNullOrEmpty(objectNavParam.MchCode))
                {
                    _equipmentObject = await _data.GetObjectAsync(objectNavParam.MchContract, objectNavParam.MchCode);
                }

                if (_equipmentObject == null)
                {
                    // Fallback lookup through the source connection's LU name and row key, used
                    // when the contract and code are missing or found nothing.
                    _equipmentObject = await _data.GetObjectViaLuRowKeyAsync(sourceConnectionLuName, sourceObjConnRowkey);
                }

                // Measurements load before the filters. Setting the test-point filter in
                // LoadFilters rebuilds the parameter list from ListData2.Measurements.
                await SetupMeasurements();
                await LoadFilters(testPointId);

                // The test-point setter inside LoadFilters starts an async rebuild without
                // awaiting it, so this check sees whatever the list holds at this moment.
                if (ListData.Items?.Count > 0)
                {
                    ListData.SelectedItem = ListData.Items.FirstOrDefault();
                }

                OnNewCommand();
            }
        }

        /// <summary>
        /// Reacts only to user-caused changes of measurement rows while a target is loaded. It
        /// reloads the measurements and rebuilds the current parameter's measurement list.
        /// </summary>
        private async void OnDataChanged(DataChangedEventArgs args)
        {
            if (args.ChangeSet.HasChanges<MobileObjectMeasurementRow>() && _view != null && args.Cause == "User")
            {
                await SetupMeasurements();

                OnParameterSelectionChangedCommand();
            }
        }

        private async Task SetupMeasurements()
        {
            await ListData2.SetupMeasurements(_equipmentObject);
        }

        /// <summary>
        /// Rebuilds both filter sets on every load and resets the date filter selection to its
        /// first entry, All.
        /// </summary>
        private async Task LoadFilters(string defaultTestPointId)
        {
            Filters = new ObservableCollection<SelectableItem<MeasurementFilter>>
            {
                new SelectableItem<MeasurementFilter>(Localisation.Properties.Resources.ShowAllDates, MeasurementFilter.All),
                new SelectableItem<MeasurementFilter>(Localisation.Properties.Resources.ShowEnteredToday, MeasurementFilter.Today),
                new SelectableItem<MeasurementFilter>(Localisation.Properties.Resources.ShowNotEnteredToday, MeasurementFilter.NotToday),
            };
            SelectedFilter = Filters.FirstOrDefault();

            var testPointFilters = new ObservableCollection<SelectableItem<string>>();

            if (_equipmentObject != null)
            {
                bool hasNoTestPointParams = await _data.CheckObjectHasNoTestPointParamsAsync(_equipmentObject.Contract, _equipmentObject.MchCode);
                if (hasNoTestPointParams)
                {
                    // The "*" entry matches measurements whose parameter has no test point.
                    testPointFilters.Add(new SelectableItem<string>(Localisation.Properties.Resources.NoTestPoint, "*"));
                }

                foreach (EquipmentObjectTestPntRow tp in await _data.GetObjectsTestPointsAsync(_equipmentObject.Contract, _equipmentObject.MchCode))
                {
                    testPointFilters.Add(new SelectableItem<string>(tp.Description, tp.TestPointId));
                }

                // The show-all entry (null value) is added only when there is more than one
                // choice. For example, no-test-point parameters plus two test points give 3
                // entries plus show-all, 4 in total; a single test point gives 1 entry and no
                // show-all.
                if (testPointFilters.Count > 1)
                {
                    testPointFilters.Insert(0, new SelectableItem<string>(Localisation.Properties.Resources.ShowAllTestPoints, null));
                }
            }

            TestPointFilters = testPointFilters;
            // Prefers the entry for the requested test point. A null request matches the show-all
            // entry when it exists, and any other miss falls back to the first entry.
            SelectedTestPointFilter = TestPointFilters.FirstOrDefault(x => x.Value == defaultTestPointId);
            if(SelectedTestPointFilter == null)
            {
                SelectedTestPointFilter = TestPointFilters.FirstOrDefault();
            }
            // A single choice, or none, disables test-point selection.
            CanSelectTestPoint = TestPointFilters.Count > 1;
        }

        /// <summary>
        /// With no measurement selected, a new blank measurement is loaded into the form right
        /// away; otherwise only the measurement selection is cleared.
        /// </summary>
        private void OnNewCommand()
        {
            if (ListData2.SelectedItem == null)
            {
                LoadSelectedMeasurement();
            }
            else
            {
                ListData2.SelectedItem = null;
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper so that synchronous callers can start the form load.
        /// </summary>
        private async void LoadSelectedMeasurement()
        {
            await LoadSelectedMeasurementAsync();
        }

        /// <summary>
        /// Loads the form from the selected measurement or, when none is selected, prepares a new
        /// one for the selected parameter. The chart is redrawn in every case.
        /// </summary>
        private async Task LoadSelectedMeasurementAsync()
        {
            if (ListData2.SelectedItem != null)
            {
                // An existing measurement is loaded by its sequence, its test point sequence and
                // the current meter id.
                await FormData.LoadExistingMeasurementAsync(
                            ListData2.SelectedItem.Measurement.ValuesSeq,
                            ListData2.SelectedItem.Measurement.TestPntSeq,
                            ParameterMeterId);
            }
            else if (ListData.SelectedItem != null)
            {
                EquipmentObjectParamRow selectedObjectParameter = ListData.SelectedItem.ObjParameter;
                // Measurements of the selected parameter and test point that carry the current
                // meter id, sorted by ascending ValuesSeq.
                var measurements = ListData2.Measurements
                            .Where(x => x.Measurement.ParameterCode == selectedObjectParameter.ParameterCode
                                        && x.Measurement.TestPntSeq == selectedObjectParameter.TestPntSeq
                                        && x.Measurement.MeterId == ParameterMeterId)
                            .OrderBy(x => x.Measurement.ValuesSeq);

                // Starts at 0 for an empty history; otherwise it takes the smallest sequence, or
                // the largest when the smallest is positive. For example, sequences -3 and -1 give
                // -3, sequences 2, 5 and 9 give 9, and sequences -2 and 4 give -2.
                long valueSeq = 0;
                if (measurements != null && measurements.Any())
                {
                    var firstMeasurement = measurements.FirstOrDefault();
                    var lastMeasurement = measurements.LastOrDefault();

                    if (firstMeasurement != null && firstMeasurement.Measurement != null)
                    {
                        valueSeq = firstMeasurement.Measurement.ValuesSeq;

                        // the first measurement has a positive valuesSeq. (meterId mapped).
                        if (valueSeq > 0 && lastMeasurement != null && lastMeasurement.Measurement != null)
                        {
                            valueSeq = lastMeasurement.Measurement.ValuesSeq;

                        }
                    }
                }

                await FormData.LoadNewMeasurementAsync(selectedObjectParameter.ParameterCode, selectedObjectParameter.TestPntSeq, valueSeq, ParameterMeterId);
            }
            else
            {
                // With no parameter selected, the form is prepared without a parameter code and
                // with test point sequence and value sequence 0.
                await FormData.LoadNewMeasurementAsync(null, 0, 0, ParameterMeterId);
            }

            UpdateChartModel();
        }

        /// <summary>
        /// Adding a new measurement uses the same path as a parameter change.
        /// </summary>
        protected override void OnAddNew()
        {
            OnNewCommand();
        }

        /// <summary>
        /// After a successful save, it updates the selected parameter's summary, handles
        /// preliminary readings, and refreshes the chart and buttons. A failed save changes
        /// nothing.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            if (await FormData.SaveChangesAsync())
            {
                // Storing the saved measurement as the latest one is what the Today and NotToday
                // filters read.
                ListData.SelectedItem.LastMeasurement = FormData.Measurement;
                if (ListData.SelectedItem.LastMeasurement.MeasurementType == MeasurementType.PreliminaryReading)
                {
                    // A preliminary reading also updates the client-side preliminary value, and
                    // the form reloads when that update succeeds.
                    if (await _measurementHandler.UpdateClientPreliminaryReading(FormData.Measurement, FormData.PreliminaryMeasuredValue))
                    {
                        await FormData.ReloadAsync();
                    }
                }
                // Copies a changed object parameter back into the summary.
                if (FormData.ObjParameter != null)
                {
                    ListData.SelectedItem.ObjParameter = FormData.ObjParameter;
                }

                UpdateChartModel();
                UpdateActionButtonStates();
            }
        }

        /// <summary>
        /// Rebuilds the line chart from the displayed measurements. It needs more than two items,
        /// otherwise the chart is cleared.
        /// </summary>
        private void UpdateChartModel()
        {
            LineChartModel chart = new LineChartModel();

            List<LineChartLinePoint> dataPoints = new List<LineChartLinePoint>();

            LineChartSeries series = new LineChartSeries
            {
                Data = dataPoints,
                Name = "Test",
                Color = UmaColor.FromArgb(255, 236, 103, 6)
            };

            // The count is taken before points without a date or value are skipped, so a chart can
            // end up with fewer than three points.
            if (ListData2.Items != null && ListData2.Items.Count > 2)
            {
                // Points are plotted with positive sequences ascending, then negative sequences
                // descending; for example, sequences 3, 1, -1 and -4 are plotted in the order 1,
                // 3, -1, -4, and sequence 0 is left out.
                List<MeasurementSummary> measurementsWithoutMeterId = ListData2.Items.Where(x => x.Measurement.ValuesSeq > 0)
                                                                                    .OrderBy(x => x.Measurement.ValuesSeq).ToList();

                List<MeasurementSummary> measurementsWithMeterId = ListData2.Items.Where(x => x.Measurement.ValuesSeq < 0)
                                                                                    .OrderByDescending(x => x.Measurement.ValuesSeq).ToList();


                var union = measurementsWithoutMeterId.Union(measurementsWithMeterId);
                foreach (var measurement in union)
                {
                    // Only measurements that have both a registration date and a recorded value
                    // become points.
                    if (measurement.Measurement.RegDate != null && measurement.Measurement.RecordedValue != null)
                    {
                        var point = new LineChartLinePoint
                        {
                            X = measurement.Measurement.RegDate.Value,
                            Y = measurement.Measurement.RecordedValue.Value,
                        };

                        dataPoints.Add(point);
                    }
                }

                chart.Series.Add(series);
                ChartModel = chart;
            }
            else
            {
                ChartModel = null;
            }
        }

        /// <summary>
        /// Stops reacting to data changes while the page is not shown.
        /// </summary>
        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
        }

        #endregion Private Methods

        #region IActionNavigationAware Methods

        /// <summary>
        /// Clears the task-step context before the normal navigate-away handling.
        /// </summary>
        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            _selectedTaskStepRow = null;
            OnNavigatedFrom(e, state);
        }

        /// <summary>
        /// Forces the equipment object to be looked up again. It loads from the task step when the
        /// page was opened from the task-step view, and otherwise runs normal navigation.
        /// </summary>
        public async void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            _equipmentObject = null;

            if (ae?.SourcePageType == typeof(TaskStepViewModel))
            {
                var summary = ae.ActionParameter as TaskStepSummary;
                await LoadFromTaskStepsSelection(summary?.TaskStep);
            }
            else
            {
                OnNavigatedTo(e, state);
            }
        }
        #endregion

        #region Enums

        /// <summary>
        /// Choices of the date filter for the parameter list.
        /// </summary>
        public enum MeasurementFilter
        {
            All,
            Today,
            NotToday,
        }

        #endregion
    }
}
