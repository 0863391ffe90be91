/*
 * Provides a tab for entering a new measurement and for launching the meter setup and meter
 * rollover wizards. OnCreate runs dependency injection, and injection calls Initialize, which
 * builds FormData, keeps the summary keys from the fragment arguments and starts LoadData without
 * awaiting it. LoadData loads the form, fetches and filters the equipment object's measurements,
 * and then runs SetupChangeMeter. SetupChangeMeter picks the current meter and shows or hides the
 * meter buttons. Because SetupChangeMeter also runs from SetupUI and checks for null buttons and
 * null measurements, whichever of view creation or loading finishes last reveals the buttons.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens.Dialogs;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;

namespace Weltador.Mobile.MWorkOrder.Screens.Measurements
{
    /// <summary>
    /// Fragment used in the Measurements TabActivity. This is the place where measurements are input and saved.
    /// </summary>
    public class NewMeasurementTab : FormTab<MeasurementFormData>
    {
        #region fields

        private IDataHandler _dataHandler;
        private IUiController _uiController;
        private IUpdateHandler _updateHandler;
        private IMeasurementsHandler _measurementHandler;
        private IUser _user;
        private IMeasurementNotePopup _popup;
        private IAppPermissions _permissions;
        private IDialogService _dialogService;
        private IAppNavigationService _navigation;
        private IToastService _toast;
        private IEventAggregator _eventAggregator;
        private IWizardDialogService _wizardDialogService;

        private Button _changeMeterButton;
        private Button _meterRolloverButton;

        /// <summary>
        /// The currently selected Meter.
        /// </summary>
        public MobileObjectMeasurementRow ParameterMeter { get; private set; }

        /// <summary>
        /// Button text changes only when the value differs. The setter writes to _changeMeterButton
        /// without a null check, so it must only be set once the button exists, as SetupChangeMeter
        /// ensures.
        /// </summary>
        public string MeterTitle
        {
            get { return _meterTitle; }
            set
            {
                if (_meterTitle != value)
                {
                    _meterTitle = value;
                    _changeMeterButton.Text = value;
                }
            }
        }

        /// <summary>
        /// A changed id is pushed into FormData, while an equal assignment does nothing. For this
        /// reason ShowMeterSetup also calls SetOnMeterSetupMeterId directly.
        /// </summary>
        public string ParameterMeterId
        {
            get
            {
                return _parameterMeterId;
            }
            set
            {
                if (_parameterMeterId != value)
                {
                    _parameterMeterId = value;
                    FormData.SetOnMeterSetupMeterId(value);
                }
            }
        }

        #endregion

        #region override Drawer methods


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // BuildUp injects the services and invokes the [InjectionMethod] Initialize, so
            // FormData is created and loading begins here.
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var result = inflater.Inflate(Resource.Layout.MeasurementForm, container, false);
            // If the layout has no formContent group, the buttons are never created, and the null
            // checks in SetupChangeMeter leave them alone.
            var formContent = result.FindViewById(Resource.Id.formContent) as ViewGroup;
            if (formContent != null)
            {
                SetupUI(formContent);
            }

            return result;
        }

        private void SetupUI(ViewGroup parent)
        {
            // MeterTitle may still be null at this point; SetupChangeMeter assigns the real title
            // later.
            _changeMeterButton = new Button(Context)
            {
                Text = MeterTitle
            };

            _changeMeterButton.Click += (object sender, System.EventArgs e) =>
            {
                ShowMeterSetup();
            };

            _meterRolloverButton = new Button(Context)
            {
                Text = Localisation.Properties.Resources.ChangeMeterRollover
            };

            _meterRolloverButton.Click += (object sender, System.EventArgs e) =>
            {
                ShowChangeMeterRoller();
            };

            // Both buttons start hidden, and only SetupChangeMeter can reveal them once the
            // measurements have been loaded.
            _changeMeterButton.Visibility = ViewStates.Gone;
            _meterRolloverButton.Visibility = ViewStates.Gone;
            parent.AddView(_changeMeterButton);
            parent.AddView(_meterRolloverButton);

            SetupChangeMeter();
        }



        #endregion

        [InjectionMethod]
        public void Initialize(
            IDataHandler data,
            IUiController uiController,
            IUpdateHandler update,
            IUser user,
            IMeasurementNotePopup popup,
            IMeasurementsHandler measurementHandler,
            IAppPermissions permissions,
            IDialogService dialog,
            IToastService toast,
            IAppNavigationService navigation,
            IEventAggregator eventAggregator,
            IWizardDialogService wizardDialogService)
        {
            _dataHandler = data;
            _uiController = uiController;
            _updateHandler = update;
            _measurementHandler = measurementHandler;
            _user = user;
            _popup = popup;
            _permissions = permissions;
            _dialogService = dialog;
            _navigation = navigation;
            _toast = toast;
            _eventAggregator = eventAggregator;
            _wizardDialogService = wizardDialogService;

            // FormData is constructed here with the injected services instead of being resolved,
            // and ReloadOnSave is set before any data is loaded.
            FormData = new MeasurementFormData(_dataHandler, _uiController, _navigation, _toast, _updateHandler, _user, _popup, _permissions, _eventAggregator);
            FormData.ReloadOnSave = true;

            // The parameter comes from the fragment Arguments, not from an activity Intent.
            var param = NavigationHelper.GetNavigationParameter<MeasurementNavParam>(Arguments);

            // The summary keys are kept apart from the load keys because
            // LoadDataForMeterSetupAsync builds its new row from them.
            _summaryParameterCode = param.SummaryParameterCode;
            _summaryTestPntSeq = param.SummaryTestPntSeq;
            _summaryMeterFlipValue = param.SummaryMeterFlipValue;

            // The call is fire-and-forget, so Initialize returns before any data has been loaded.
            StartLoadingData(param.ParameterCode, param.TestPntSeq, param.ValueSeq, param.MeterId);
        }

        private async void ShowMeterSetup()
        {
            // Meter setup is refused while the previous measurement is preliminary; the user only
            // sees an alert.
            if (FormData.IsPreviousMeasurementPreliminary())
            {
                await _dialogService.Alert(string.Empty, Localisation.Properties.Resources.PleaseProcessPreliminaryReadingFirst, false);
                return;
            }

            var latestMeasurement = GetLatestMeasurement();

            var dialogParam = new DialogParam
            {
                StepType = WizardStepType.MeasurementMeterSetup,
                CantStepBack = true,
            };

            var meterSetupDialogArgs = await LoadDataForMeterSetupAsync(latestMeasurement, ParameterMeter);

            dialogParam.Parameter = meterSetupDialogArgs;

            // The subscription lives only while the wizard is open. If a step reports
            // MeasurementMeterSetupChangeFormData, its new meter id becomes the tab's meter id.
            var subscribeToken = _eventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(
            (args) =>
            {
                if (args.AdditionalData is MeasurementMeterSetupChangeFormData data)
                {
                    FormData.SetOnMeterSetupMeterId(data.NewMeterId);
                    ParameterMeterId = data.NewMeterId;
                }
            });

            var opened = await _wizardDialogService.OpenDialog(new List<DialogParam> { dialogParam });

            // Unsubscribing after the dialog closes keeps later wizard events from changing this
            // tab.
            _eventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(subscribeToken);

            if (opened)
            {
                // A full reload with the stored keys and the possibly new meter id refreshes the
                // measurements and the meter buttons. This happens only when OpenDialog returns
                // true.
                await LoadData(_parameterCode, _testPntSeq, _valueSeq, ParameterMeterId);
            }
        }

        private async void ShowChangeMeterRoller()
        {
            // The parameter is null when there is no latest measurement or no data for it.
            var latestMeasurement = GetLatestMeasurement();
            var dialogParam = new DialogParam
            {
                StepType = WizardStepType.MeasurementChangeMeterRollover,
                CantStepBack = true,
                Parameter = await LoadDataForMeterChangeRolloverAsync(latestMeasurement)
            };

            var opened = await _wizardDialogService.OpenDialog(new List<DialogParam> { dialogParam });

            if (opened)
            {
                // Only FormData is reloaded here, so _filteredMeasurements and the button states
                // keep their earlier values.
                await FormData.ReloadAsync();
            }
        }

        /// <summary>
        /// Gets the latest measurement that has the most recent registration date
        /// </summary>
        /// <returns>The latest measurement summary with the most recent registration date</returns>
        public MeasurementSummary GetLatestMeasurement()
        {
            // Returns null when no filtered measurement exists; when RegDates are equal, the first
            // in the existing order wins.
            return _filteredMeasurements.OrderByDescending(x => x.Measurement.RegDate).FirstOrDefault();
        }

        private void SetupChangeMeter()
        {
            // Does nothing until SetupMeasurements has produced _filteredMeasurements.
            if (_filteredMeasurements != null)
            {
                var measurementTypes = new MeasurementType?[]{
                    MeasurementType.MeterSetup,
                    MeasurementType.MeterChange
                };

                // The current meter is the newest row of type MeterSetup or MeterChange that has a
                // MeterId. When there is none, ParameterMeter and ParameterMeterId become null.
                ParameterMeter = _filteredMeasurements
                    .Where(x => x.Measurement.MeterId != null && measurementTypes.Contains(x.Measurement.MeasurementType))
                    .OrderByDescending(x => x.Measurement.RegDate)
                    .Select(x => x.Measurement)
                    .FirstOrDefault();

                ParameterMeterId = ParameterMeter?.MeterId;

                if (_changeMeterButton != null && FormData.CanSetupEditMeter)
                {
                    _changeMeterButton.Visibility = ViewStates.Visible;

                    // The title is Meter Setup only when no row is a MeterSetup and no row carries
                    // a MeterId. For example, plain readings whose MeterId is null give Meter
                    // Setup, while any row with MeterId "M1" gives Meter Change.
                    if (_filteredMeasurements.FirstOrDefault(x => x.Measurement.MeasurementType == MeasurementType.MeterSetup || x.Measurement.MeterId != null) == null)
                    {
                        MeterTitle = Localisation.Properties.Resources.MeterSetup;
                    }
                    else
                    {
                        MeterTitle = Localisation.Properties.Resources.MeterChange;
                    }
                }
                if (_meterRolloverButton != null)
                {
                    // Rollover visibility depends only on FormData, independently of
                    // CanSetupEditMeter.
                    _meterRolloverButton.Visibility = FormData.CanChangeMeterRollover ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// This async void wrapper lets the synchronous Initialize start the awaited load.
        /// </summary>
        private async void StartLoadingData(string parameterCode, long testPntSeq, long valueSeq, string meterId)
        {
            await LoadData(parameterCode, testPntSeq, valueSeq, meterId);
        }

        /// <summary>
        /// Load data for the widgets on the New Measurement Tab
        /// </summary>
        /// <returns>A <see cref="Task"/> that completes when the data has been loaded.</returns>
        public async Task LoadData(string parameterCode, long testPntSeq, long valueSeq, string meterId)
        {
          // The keys are stored so that ShowMeterSetup can reload with the same parameter code,
          // test point and value sequence.
          _parameterCode = parameterCode;
          _testPntSeq = testPntSeq;
          _valueSeq = valueSeq;
          _meterId = meterId;

          // The form is loaded first because SetupMeasurements reads FormData.EquipmentObj, and
          // SetupChangeMeter needs the measurements that step produces.
          await FormData.LoadNewMeasurementAsync(parameterCode, testPntSeq, valueSeq, meterId);
          await SetupMeasurements();
          SetupChangeMeter();

          FormData.SetCurrentMeasurementData(_measurements);
      }

        #region fields

        private IEnumerable<MeasurementSummary> _filteredMeasurements;
        private IEnumerable<MeasurementSummary> _measurements;

        private string _summaryParameterCode;
        private long _summaryTestPntSeq;
        private double? _summaryMeterFlipValue;

        private string _parameterCode;
        private long _testPntSeq;
        private long _valueSeq;
        private string _meterId;
        private string _meterTitle;
        private string _parameterMeterId;

        /// <summary>
        /// Populate the measurements
        /// </summary>
        private async Task SetupMeasurements()
        {
            // EquipmentObj is available only after LoadNewMeasurementAsync, which LoadData awaits
            // first.
            var obj = FormData.EquipmentObj;

            var result = await _dataHandler.GetMobileObjectMeasurementsAsync(obj.Contract, obj.MchCode);

            // On a null result, the previous lists are kept, or left null on the first load.
            if (result != null)
            {
                // Rows whose Remark is "MC" are dropped; this is the same marker
                // LoadDataForMeterSetupAsync gives new rows when a meter already exists. The query
                // is deferred, so new MeasurementSummary objects are built on every enumeration.
                _measurements = result
                    .Where(x => x.Remark != "MC")
                    .Select(x => new MeasurementSummary(x, obj));

                // Keeps only rows for the current parameter code and test point, oldest first.
                _filteredMeasurements = _measurements
                    .Where(x => x.Measurement.ParameterCode == _parameterCode && x.Measurement.TestPntSeq == _testPntSeq)
                    .OrderBy(x => x.Measurement.RegDate);
            }
        }

        /// <summary>
        /// Returns the ObjParameter of the latest measurement's stored data. It returns null if
        /// there is no latest measurement, the latest measurement has no parameter code, or no data
        /// is found.
        /// </summary>
        private async Task<EquipmentObjectParamRow> LoadDataForMeterChangeRolloverAsync(MeasurementSummary lastMeasurement)
        {
            EquipmentObjectParamRow meterChangeAttribute = null;
            if (lastMeasurement != null)
            {
                var parameterCode = lastMeasurement.Measurement.ParameterCode;
                var testPointSeq = lastMeasurement.Measurement.TestPntSeq;
                var valueSeq = lastMeasurement.Measurement.ValuesSeq;

                var previousMeasurementData = parameterCode == null ? null : await _dataHandler.GetMeasurementData(parameterCode, testPointSeq, valueSeq);
                if (previousMeasurementData != null)
                {
                    meterChangeAttribute = previousMeasurementData.ObjParameter;
                }
            }

            return meterChangeAttribute;
        }

        /// <summary>
        /// Defines the data to be used in Meter Setup dialog
        /// </summary>
        public class MeterSetupDialogArgs
        {

            /// <summary>
            /// Null when no measurement data was found for the summary keys.
            /// </summary>
            public MobileObjectMeasurementRow MeasurementRow { get; set; }
            public MeasurementSummary LatestMeasurement { get; set; }
            /// <summary>
            /// The meter current when the dialog opened; whether it has a MeterId chose the row's
            /// Remark.
            /// </summary>
            public MobileObjectMeasurementRow OldMeter { get; set; }
        }

        /// <summary>
        /// Gets the data required for meter setup. Returns an object with all the required data
        /// </summary>
        /// <param name="lastestMeasurement">The latest measurement summary</param>
        /// <param name="oldMeter">The current meter</param>
        /// <returns>An object with the required data to set up the meter</returns>
        private async Task<MeterSetupDialogArgs> LoadDataForMeterSetupAsync(MeasurementSummary lastestMeasurement, MobileObjectMeasurementRow oldMeter)
        {
            MobileObjectMeasurementRow measurementRow = null;

            // The summary keys from navigation are used here, not the keys of the last LoadData.
            var parameterCode = _summaryParameterCode;
            var parameterTestPntSeq = _summaryTestPntSeq;
            // Falls back to value sequence 0 when no measurement exists yet.
            var valueSeq = lastestMeasurement != null ? lastestMeasurement.Measurement.ValuesSeq : 0;

            // With no summary parameter code the lookup is skipped, and MeasurementRow stays null.
            var currentMeasurementData = parameterCode == null ? null : await _dataHandler.GetMeasurementData(parameterCode, parameterTestPntSeq, valueSeq);

            if (currentMeasurementData != null)
            {
                // The new row is prefilled for the dialog. TestPointId falls back to "*" when
                // there is no test point, TestSequenceId is always "*", and RegDate is the local
                // time now.
                measurementRow = new MobileObjectMeasurementRow()
                {
                    Contract = currentMeasurementData.Object.Contract,
                    MchCode = currentMeasurementData.Object.MchCode,
                    ParameterCode = parameterCode,
                    MeterFlipValue = _summaryMeterFlipValue,
                    TestPointId = currentMeasurementData.ObjTestPoint == null ? "*" : currentMeasurementData.ObjTestPoint.TestPointId,
                    TestSequenceId = "*",
                    TestPntSeq = parameterTestPntSeq,
                    RegDate = DateTime.Now,
                };

                // The row gets "MS" when there is no old meter or its MeterId is null or empty,
                // and "MC" otherwise. For example, an old meter with MeterId "" still gives "MS".
                if (oldMeter == null || string.IsNullOrEmpty(oldMeter.MeterId))
                {
                    measurementRow.Remark = "MS";
                }
                else
                {
                    measurementRow.Remark = "MC";
                }
            }

            return new MeterSetupDialogArgs { MeasurementRow = measurementRow, LatestMeasurement = lastestMeasurement, OldMeter = oldMeter };
        }
        #endregion
    }
}
